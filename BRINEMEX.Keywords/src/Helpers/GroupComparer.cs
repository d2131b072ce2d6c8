/*
 * Decides equality for group definitions and group data. Two items are equal when both GroupID and
 * type match and their headers match under KeywordComparer. Two nulls are equal, and a single null
 * is unequal. Hash codes are just the GroupID, so equal items hash alike.
 */
#region Using Directives
using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
#endregion
namespace BRINEMEX.Keywords.Helpers {
	internal class GroupComparer : IGroupComparer {
		public static bool Equal(IGroupDefinition x, IGroupDefinition y) { return new GroupComparer().Equals(x, y); }
		public static bool Equal(IGroupData x, IGroupData y) { return new GroupComparer().Equals(x, y); }
		public static bool Equal(IGroupDefinition x, IGroupData y) { return new GroupComparer().Equals(x, y); }

		/// <summary>
		/// Matches only when x is an IGroupDefinitionBuilder whose header keyword ID equals the
		/// data header's ID; a plain definition falls through to false. If the builder's enum value
		/// is positive and a header field is typed Enum, that field must parse to the same number.
		/// For example, enum value 3 with TypeField1 Enum matches Field1 "3", while "abc" fails to
		/// parse and returns false.
		/// </summary>
		public virtual bool Equals(IGroupDefinition x, IGroupData y) {
			if (!(x is null) && !(y is null) && (x.GroupID == y.GroupID) && (x.GroupType == y.Type) && !(x.GroupHeader is null) && !(y.GroupHeader is null) && KeywordComparer.Equal(x.GroupHeader, y.GroupHeader)) {
				if (x is IGroupDefinitionBuilder builder && builder.GroupHeaderKeywordID == y.GroupHeader.KeywordID) {
					// check for field types
					if (builder.GroupHeaderKeywordEnumValue > 0) {
						int index = 0;
						if (x.GroupHeader.TypeField1 == KeywordDataType.Enum)
							index = 1;
						else if (x.GroupHeader.TypeField2.HasValue) {
							if (x.GroupHeader.TypeField2.Value == KeywordDataType.Enum)
								index = 2;
						}
						if (index > 0) {
							if (int.TryParse((index == 1) ? y.GroupHeader.Field1 : y.GroupHeader.Field2, out int value))
								return value == builder.GroupHeaderKeywordEnumValue;
						}
						else
							return true;
					}
					else
						return true;
				}
			}
			// Reached on any mismatch: true only when both are null.
			return (x is null && y is null);
		}
		public bool Equals(IGroupDefinition x, IGroupDefinition y) {
			if (!(x is null) && !(y is null) && (x.GroupID == y.GroupID) && (x.GroupType == y.GroupType)) {
				return KeywordComparer.Equal(x.GroupHeader, y.GroupHeader);
			}
			return (x is null && y is null);
		}
		public int GetHashCode(IGroupDefinition obj) {
			if (obj is null)
				return 0;
			else
				return obj.GroupID;
		}
		public bool Equals(IGroupData x, IGroupData y) {
			if (!(x is null) && !(y is null) && (x.GroupID == y.GroupID) && (x.Type == y.Type)) {
				return KeywordComparer.Equal(x.GroupHeader, y.GroupHeader);
			}
			return (x is null && y is null);
		}
		public int GetHashCode(IGroupData obj) {
			if (obj is null)
				return 0;
			else
				return obj.GroupID;
		}
	}
}
