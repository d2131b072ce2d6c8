/*
 * Turns one SUBGROUP subtree into an item that SDKGroupData.Add would accept. Create builds the
 * reader and calls Read, which moves onto the element, applies its id attribute through
 * SetProperty, then pulls KW children through SDKKeywordData.Create. GroupID and GroupHeaderID are
 * set together from the dictionary, and GroupHeader later looks up that header among the kept
 * children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.SDK
{
    /// <summary>
    /// Reads one SUBGROUP subtree with the same id-to-header rule as a group.
    /// </summary>
    internal class SDKSubGroupData : SDKBaseReader, IGroupData
    {
        #region Instance Constructor(s)

        protected SDKSubGroupData(IKeywordDictionary keywordDictionary,
                                  XmlReader reader) :
            base(keywordDictionary, reader)
        {
        }

        public static ITaxDataItem Create(IKeywordDictionary keywordDictionary,
                                               XmlReader reader)
        {
            // Never null, because Read returns this in every case.
            return new SDKSubGroupData(keywordDictionary, reader).Read();
        }
        #endregion Instance Constructor(s)

        #region Instance Member(s)

        private IKeywordData _GroupHeader;

        #region SDKBaseReader Abstract Members Implementation

        /// <summary>
        /// SubGroup is the type SDKGroupData.Add keeps alongside keywords.
        /// </summary>
        public override char Type { get { return TaxItemType.SubGroup; } }

        protected override void SetProperty(string name,
                                            string value)
        {
            if (name == SDKName.id)
                if (int.TryParse(value, out var isid) == true)
                    if (KeywordDictionary.GetKeyword(isid) is IKeywordDefinition kw &&
                        kw.Group is IGroupDefinition grp)
                    {
                        GroupID = grp.GroupID;
                        // An id whose keyword has no group leaves both values at 0, so GroupHeader
                        // stays null.
                        GroupHeaderID = isid;
                    }
        }

        protected override void Add(ITaxDataItem item)
        {
            // Rejected keywords arrive as null from Create and are dropped here, along with any
            // item that is not a keyword.
            if ((item != null) &&
                (item.Type == TaxItemType.Keyword))
                _Children.Add(item);
        }

        protected override IEnumerable<ITaxDataItem> ReadChildren()
        {
            // The loop walks the whole subtree, so a KW at any depth is read, and ReadSubtree
            // keeps each keyword reader inside its own element.
            if (Reader != null)
                while (Reader.Read())
                    if (Reader.NodeType == XmlNodeType.Element &&
                        Reader.LocalName == SDKName.KW)
                        yield return SDKKeywordData.Create(KeywordDictionary, Reader.ReadSubtree());
        }

        /// <summary>
        /// The subtree is consumed so the parent reader can move past it, and the parsed subgroup
        /// is returned so the parent can add it.
        /// </summary>
        public override ITaxDataItem Read()
        {
            // The constructor rejects a null reader, so no null check is needed here.
            if (Reader.Read())
            {
                SetProperties(ReadAttributes());
                AddRange(ReadChildren());
            }
                
            // Unlike a group, an unknown or missing id still yields the subgroup, with GroupID
            // left at 0.
            return this;
        }

        #endregion SDKBaseReader Abstract Member Implementations

        #region IGroupData Interface Implementation

        public int GroupID { get; private set; }

        public int? EnumID { get; private set; }

        public IKeywordData GroupHeader
        {
            get
            {
                // Found lazily and cached like the group header; stays null unless the header
                // keyword was kept as a child.
                if ((_GroupHeader == null) &&
                    (GroupHeaderID > 0))
                    _GroupHeader = (_Children.OfType<IKeywordData>()).FirstOrDefault(x => (x.KeywordID == GroupHeaderID));
                return _GroupHeader;
            }
        }

        protected int GroupHeaderID { get; private set; }

        #endregion IGroupData Interface Implementation

        #endregion  Instance Member(s)
    }
}
