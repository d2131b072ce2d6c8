/*
 * Compares keyword definitions and data by KeywordID, with Field1 also compared for data. Two
 * nulls are equal, and a single null is unequal. Hash codes are the KeywordID, which stays
 * consistent with both kinds of equality.
 */
#region Using Directives
using System;
using BRINEMEX.Infrastructure.Keywords;
#endregion
namespace BRINEMEX.Keywords.Helpers {
	internal class KeywordComparer : IKeywordComparer {
		public static bool Equal(IKeywordDefinition x, IKeywordDefinition y) { return new KeywordComparer().Equals(x, y); }
		public static bool Equal(IKeywordData x, IKeywordData y) { return new KeywordComparer().Equals(x, y); }
		public static bool Equal(IKeywordDefinition x, IKeywordData y) { return new KeywordComparer().Equals(x, y); }

		public bool Equals(IKeywordDefinition x, IKeywordData y) {
			if (!(x is null) && !(y is null) && (x.KeywordID == y.KeywordID))
				return true;
			else
				return (x is null && y is null);
		}
		public bool Equals(IKeywordDefinition x, IKeywordDefinition y) {
			if (!(x is null) && !(y is null) && (x.KeywordID == y.KeywordID))
				return true;
			else
				return (x is null && y is null);
		}
		public int GetHashCode(IKeywordDefinition obj) {
			if (obj is null)
				return 0;
			else
				return obj.KeywordID;
		}

		/// <summary>
		/// Field1 uses ordinal string equality and Field2 is ignored. For example, two items with
		/// ID 5 and Field1 values "A" and "a" are unequal.
		/// </summary>
		public bool Equals(IKeywordData x, IKeywordData y) {
			if (!(x is null) && !(y is null) && (x.KeywordID == y.KeywordID) && (x.Field1 == y.Field1))
				return true;
			else
				return (x is null && y is null);
		}
		public int GetHashCode(IKeywordData obj) {
			if (obj is null)
				return 0;
			else
				return obj.KeywordID;
		}
	}
}
