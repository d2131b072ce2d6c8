/*
 * Parses one GROUP subtree into a group item whose identity comes from the keyword dictionary.
 * Read steps onto the GROUP element, resolves its id attribute through SetProperty and collects
 * the KW children as keyword items. It returns the group only when a group ID and a matching
 * header keyword were both found, and otherwise returns null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.SDK
{
    internal class SDKGroupData : SDKBaseReader, IGroupData
    {
        #region Instance Constructor(s)

        protected SDKGroupData(IKeywordDictionary keywordDictionary,
                               XmlReader reader) :
            base(keywordDictionary, reader)
        {
        }

        public static ITaxDataItem Create(IKeywordDictionary keywordDictionary,
                                               XmlReader reader)
        {
            return new SDKGroupData(keywordDictionary, reader).Read();
        }
        #endregion Instance Constructor(s)

        #region Instance Member(s)

        private IKeywordData _GroupHeader;

        public override char Type { get { return TaxItemType.Group; } }

        #region SDKBaseReader Abstract Members Implementation
        protected override void SetProperty(string name,
                                            string value)
        {
            // The id names a keyword, not the group. For example, id 12, whose dictionary keyword
            // belongs to group 3, gives GroupID 3 and GroupHeaderID 12. An unparsable id, an
            // unknown keyword or a keyword without a group leaves both at 0.
            if (name == SDKName.id)
                if (int.TryParse(value, out var isid) == true)
                    if (KeywordDictionary.GetKeyword(isid) is IKeywordDefinition kw &&
                        kw.Group is IGroupDefinition grp)
                    {
                        GroupID = grp.GroupID;
                        GroupHeaderID = isid;
                    }
        }

        /// <summary>
        /// Keeps keywords and subgroups; ReadChildren here produces only keyword items, and null
        /// results from rejected KW elements are dropped.
        /// </summary>
        protected override void Add(ITaxDataItem item)
        {
            if (item != null)
                switch (item.Type)
                {
                    case TaxItemType.Keyword:
                    case TaxItemType.SubGroup:
                        _Children.Add(item);
                        break;
                }
        }

        public override ITaxDataItem Read()
        {
            ITaxDataItem result = null;
            // The first Read moves the new subtree reader onto the GROUP element itself, so that
            // its attributes can be read.
            if (Reader.Read())
            {
                SetProperties(ReadAttributes());
                AddRange(ReadChildren());
                // The header keyword named by id must also be among the group's own valid KW
                // children; otherwise the caller gets null and the group is discarded together
                // with its children.
                if ((GroupID > 0) &&
                    (GroupHeader != null))
                    result = this;
            }

            return result;
        }

        protected override IEnumerable<ITaxDataItem> ReadChildren()
        {
            if (Reader != null)
                while (Reader.Read())
                    if (Reader.NodeType == XmlNodeType.Element &&
                        Reader.LocalName == SDKName.KW)
                        yield return SDKKeywordData.Create(KeywordDictionary, Reader.ReadSubtree());

        }

        #endregion SDKBaseReader Abstract Member Implementations

        #region IGroupData Interface Implementation

        public int GroupID { get; private set; }

        public int? EnumID { get; private set; }

        public IKeywordData GroupHeader
        {
            get
            {
                // Searched for on first use among the collected children; a miss is not cached, so
                // each later call searches again.
                if ((_GroupHeader == null) &&
                    (GroupHeaderID > 0))
                    _GroupHeader = (_Children.OfType<IKeywordData>()).FirstOrDefault(x => (x.KeywordID == GroupHeaderID));
                return _GroupHeader;
            }
        }

        protected int GroupHeaderID { get; private set; }

        #endregion IGroupData Interface Implementation

        #endregion Instance Member(s)
    }
}
