/*
 * Builds carry-forward copies of tax data trees, keeping only the parts that the keyword
 * dictionary marks as persistent. ExtractPermanentData branches on the item's Type: 'G' goes to
 * the group overload, 'K' to the keyword overload, and anything else is copied as a generic
 * container. The container and group constructors walk the children and send each one back into
 * the overloads, leaving out children that yield null. A keyword copy takes only its IAltJData
 * children. GetCalculated decodes an item from a byte array through BinaryBaseReader, and Merge
 * hands both items to MergeHelper.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.Binary;
#endregion
namespace BRINEMEX.Keywords.Helpers {
	public class CarryForwardHelper {
		public static ITaxDataItem Merge(IKeywordDictionary dictionary, ITaxDataItem data1, ITaxDataItem data2) {
			return MergeHelper.Merge(dictionary, data1, data2);
		}
		/// <summary>
		/// Gives EmptyTaxDataItem.Empty when either argument is null; otherwise the result is
		/// whatever ReadCF decodes from the whole byte array.
		/// </summary>
		public static ITaxDataItem GetCalculated(byte[] data, IKeywordDictionary dictionary) {
			ITaxDataItem result = EmptyTaxDataItem.Empty;
			if (!(data is null) & !(dictionary is null)) {
				using (var m = new MemoryStream(data)) {
					// Strings are decoded with BinaryHelper.LegacyDataEncoding instead of the
					// BinaryReader default of UTF-8.
					using (var r = new BinaryReader(m, BinaryHelper.LegacyDataEncoding)) {
						result = BinaryBaseReader.ReadCF(dictionary, r);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Null input gives Empty, but a 'G' or 'K' item that is not carried forward gives null.
		/// For example, a 'K' item whose keyword has a persistence other than CarryForward or
		/// MasterFile returns null.
		/// </summary>
		public static ITaxDataItem ExtractPermanentData(ITaxDataItem data, IKeywordDictionary dictionary) {
			ITaxDataItem result = EmptyTaxDataItem.Empty;
			if (!(data is null) & !(dictionary is null)) {
				switch (data.Type) {
					case 'G': {
							result = ExtractPermanentData(data as IGroupData, dictionary);
							break;
						}
					case 'K': {
							result = ExtractPermanentData(data as IKeywordData, dictionary);
							break;
						}
					// Items of any other type are always kept, and only their children are
					// filtered.
					default: {
							result = new CFTaxDataItem(data, dictionary);
							break;
						}
				}
			}
			return result;
		}
		internal static ITaxDataItem ExtractPermanentData(IGroupData data, IKeywordDictionary dictionary) {
			ITaxDataItem result = null;
			if (!(data is null) & !(dictionary is null)) {
				IGroupDefinition groupDefinition = dictionary.GetGroup(data.GroupID);
				// A group is kept only if its definition exists and its header keyword definition
				// is persistent. Its children are then filtered one by one by the CFTaxDataItem
				// constructor.
				if (!(groupDefinition is null) && CanCarryForward(groupDefinition.GroupHeader))
					result = new CFGroupData(data, dictionary);
			}
			return result;
		}
		internal static ITaxDataItem ExtractPermanentData(IKeywordData data, IKeywordDictionary dictionary) {
			ITaxDataItem result = null;
			if (!(data is null) & !(dictionary is null)) {
				// GetKeyword may return null, and CanCarryForward treats that as not persistent.
				// In GST mode, one fixed keyword ID is kept regardless of its persistence.
				if (CanCarryForward(dictionary.GetKeyword(data.KeywordID)))
					result = new CFKeywordData(data);
				else if ((dictionary.TaxMode == TaxTypeEnum.GST) && (data.KeywordID == 28431))
					result = new CFKeywordData(data);
			}
			return result;
		}
		/// <summary>
		/// Only CarryForward and MasterFile count as persistent, and a null definition counts as
		/// not persistent.
		/// </summary>
		static bool CanCarryForward(IKeywordDefinition definition) {
			bool result = false;
			if (!(definition is null)) {
				switch (definition.Persistence) {
					case KeywordPersistence.CarryForward:
					case KeywordPersistence.MasterFile: {
							result = true;
							break;
						}
					default: {
							result = false;
							break;
						}
				}
			}
			return result;
		}
		[DebuggerDisplay("{" + nameof(_DebuggerDisplay) + ",nq}")]
		internal class CFTaxDataItem : ITaxDataItem {
			protected readonly List<ITaxDataItem> _Children = new List<ITaxDataItem>();
			/// <summary>
			/// Copies only Type and Instance, with no children. The keyword and alt-J copies use
			/// this constructor and then add their own children.
			/// </summary>
			protected CFTaxDataItem(ITaxDataItem other) {
				if (other is null)
					throw new ArgumentNullException();
				Type = other.Type;
				Instance = CarryForwardInstance(other.Instance);
			}
			internal CFTaxDataItem(ITaxDataItem other, IKeywordDictionary dictionary) : this(other) {
				foreach (ITaxDataItem otherDataItem in other.Children) {
					// The dynamic cast picks the overload from the child's runtime interface,
					// IGroupData or IKeywordData, and falls back to the ITaxDataItem overload.
					// This is how the recursion reaches nested groups.
					ITaxDataItem dataItem = ExtractPermanentData((dynamic)otherDataItem, dictionary);
					if (!(dataItem is null))
						_Children.Add(dataItem);
				}
			}
			public char Type { get; private set; }
			public int? Instance { get; private set; }
			public IEnumerable<ITaxDataItem> Children { get { return _Children; } }
			static int? CarryForwardInstance(int? instance) {
				return instance;
			}
			protected virtual string _DebuggerDisplay { get { return string.Format("I{0}, Count = {1}", Instance, Children.Count()); } }
			/// <summary>
			/// Every copy reports a null pkID and an IsRemoved of false.
			/// </summary>
			public long? pkID { get { return null; } }
			public bool? IsRemoved { get { return false; } }
		}
		[DebuggerDisplay("{" + nameof(_DebuggerDisplay) + ",nq}")]
		internal class CFGroupData : CFTaxDataItem, IGroupData {
			readonly int _GroupHeaderID;
			internal CFGroupData(IGroupData other, IKeywordDictionary dictionary) : base(other, dictionary) {
				GroupID = other.GroupID;
				EnumID = other.EnumID;
				// Holds 0 when the source has no header. GroupHeader then finds no match unless a
				// copied child keyword has ID 0.
				_GroupHeaderID = (!(other.GroupHeader is null)) ? other.GroupHeader.KeywordID : 0;
			}
			public int GroupID { get; private set; }
			public int? EnumID { get; private set; }
			/// <summary>
			/// Searched on each access among the copied children, so it returns null if the header
			/// keyword was filtered out.
			/// </summary>
			public IKeywordData GroupHeader { get { return Children.OfType<IKeywordData>().FirstOrDefault(x => x.KeywordID == _GroupHeaderID); } }
			protected override string _DebuggerDisplay { get { return string.Format("{0}{1}", Type, GroupID) + ", " + base._DebuggerDisplay; } }
		}
		[DebuggerDisplay("{" + nameof(_DebuggerDisplay) + ",nq}")]
		internal class CFKeywordData : CFTaxDataItem, IKeywordData {
			internal CFKeywordData(IKeywordData other) : base(other) {
				KeywordID = other.KeywordID;
				Field1 = other.Field1;
				Field2 = other.Field2;
				OtherText = other.OtherText;
				// Only IAltJData children are copied, and any other child kinds are dropped.
				foreach (IAltJData otherAltJData in other.Children.OfType<IAltJData>())
					_Children.Add(new CFAltJData(otherAltJData));
			}
			public int KeywordID { get; private set; }
			public string Field1 { get; private set; }
			public string Field2 { get; private set; }
			public string OtherText { get; private set; }
			public string Note { get; private set; }
			protected override string _DebuggerDisplay { get { return string.Format("K{0}, '{1}', '{2}', '{3}", KeywordID, Field1, Field2, OtherText) + ", " + base._DebuggerDisplay; } }
		}
		internal class CFAltJData : CFTaxDataItem, IAltJData {
			internal CFAltJData(IAltJData other) : base(other) {
				Jurisdiction = other.Jurisdiction;
				EnumID = other.EnumID;
				Value = other.Value;
			}
			public int EnumID { get; private set; }
			public TaxJurisdiction Jurisdiction { get; private set; }
			public string Value { get; private set; }
			protected override string _DebuggerDisplay { get { return string.Format("J{0}, '{1}'", EnumID, Value); } }
		}
	}
}
