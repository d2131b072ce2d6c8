/*
 * Holds a keyword record that is built from a keyword definition rather than read from input; it
 * has no other text and no children. The Create factories return null for a null definition and
 * otherwise a new item carrying the definition's KeywordID. When an enumeration value is given, it
 * goes into whichever field the definition types as Enumeration, and the other field takes its
 * type's default value.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
	[DebuggerDisplay("{_DebuggerDisplay,nq}")]
	internal class BinaryDefaultKeywordData : IKeywordData, IInstantiableTaxDataItem
	{
		protected BinaryDefaultKeywordData(IKeywordDefinition definition, Func<int> instanceGenerator)
			: this(definition, null, instanceGenerator)
		{
		}

		protected BinaryDefaultKeywordData(IKeywordDefinition definition, int? enumValue, Func<int> instanceGenerator)
		{
			if (definition == null)
			{
				throw new ArgumentNullException();
			}

			KeywordID = definition.KeywordID;
			// With no enumValue, or when neither field is typed Enumeration, Field1 and Field2
			// both stay null.
			if (enumValue.HasValue)
			{
				// Field1 is checked first, so a definition with both fields typed Enumeration puts
				// the value into Field1 only.
				if (definition.TypeField1 == KeywordDataType.Enumeration)
				{
					Field1 = enumValue.Value.ToString();
					Field2 = definition.TypeField2.TypeToDefaultValue();
				}
				else if (definition.TypeField2 == KeywordDataType.Enumeration)
				{
					Field1 = BinaryHelper.TypeToDefaultValue(definition.TypeField1);
					Field2 = enumValue.Value.ToString();
				}
			}
		}

		/// <summary>
		/// Explicit implementation: an Instance set through IInstantiableTaxDataItem, as
		/// BinaryBaseReader.AddItem does, is stored here and not in the public read-only Instance
		/// below.
		/// </summary>
		int? IInstantiableTaxDataItem.Instance { get; set; }

		internal static IKeywordData Create(IKeywordDefinition definition, int? enumValue, Func<int> instanceGenerator)
		{
			IKeywordData item = null;

			if (definition != null)
			{
				item = new BinaryDefaultKeywordData(definition, enumValue, instanceGenerator);
			}

			return item;
		}

		internal static IKeywordData Create(IKeywordDefinition definition, Func<int> instanceGenerator)
		{
			IKeywordData item = null;

			if (definition != null)
			{
				item = new BinaryDefaultKeywordData(definition, instanceGenerator);
			}

			return item;
		}

		#region IKeywordData

		public int KeywordID { get; private set; }
		public string Field1 { get; private set; }
		public string Field2 { get; private set; }
		public string OtherText => null;

		#endregion IKeywordData

		#region ITaxDataItem

		public char Type => 'K';
		public int? Instance { get; private set; }

		public IEnumerable<ITaxDataItem> Children
			=> Enumerable.Empty<ITaxDataItem>();

		protected string _DebuggerDisplay
			=> string.Format("K{0}, '{1}', '{2}', '{3}", KeywordID, Field1, Field2, OtherText) + ", " +
			   string.Format("I{0}, Count = {1}", Instance, Children.Count());

		#endregion ITaxDataItem
	}
}
