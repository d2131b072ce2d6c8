/*
 * Parses one KW subtree into a keyword item. Read steps onto the KW element and takes the numeric
 * id attribute as KeywordID. It reads VALUE text into Field1 and DESC text into Field2. The item
 * is returned only when the id is positive, a value was read and the dictionary knows that
 * keyword; otherwise Read returns null.
 */
using System.Collections.Generic;
using System.Xml;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.SDK
{
    internal class SDKKeywordData : SDKBaseReader, IKeywordData
    {
        #region Instance Constructor(s)

        protected SDKKeywordData(IKeywordDictionary keywordDictionary,
                                 XmlReader reader) :
            base(keywordDictionary, reader)
        {
        }

        public static ITaxDataItem Create(IKeywordDictionary keywordDictionary,
                                               XmlReader reader)
        {
            return new SDKKeywordData(keywordDictionary, reader).Read();
        }
        #endregion Instance Constructor(s)

        #region Instance Member(s)

        public int KeywordID { get; private set; }

        public string Field1 { get; private set; }

        public string Field2 { get; private set; }

        public string OtherText { get; private set; }

        public override char Type { get { return TaxItemType.Keyword; } }

        #region SDKBaseReader Abstract Member Implementations

        public override ITaxDataItem Read()
        {
            ITaxDataItem result = null;
            if (Reader != null && Reader.Read())
            {
                SetProperties(ReadAttributes());
                AddRange(ReadChildren());
                // Example: a KW with id 5 and VALUE abc yields an item when keyword 5 exists in
                // the dictionary; id 0, a missing or empty VALUE, or an unknown id gives null.
                if ((KeywordID > 0) &&
                    (Field1 != null) &&
                    (KeywordDictionary.GetKeyword(KeywordID) != null))
                    result = this;
            }
            return result;
        }

        protected override void SetProperty(string name,
                                  string value)
        {
            // Only the id attribute is used; a value that does not parse leaves KeywordID at 0,
            // which later makes Read return null.
            if (name == SDKName.id)
            {
                int id = 0;
                if (int.TryParse(value, out id))
                {
                    KeywordID = id;
                }
            }
        }

        /// <summary>
        /// Of all item types, only AltJ items are accepted as children.
        /// </summary>
        protected override void Add(ITaxDataItem item)
        {
            if ((item != null) &&
                (item.Type == TaxItemType.AltJ))
                _Children.Add(item);
        }

        protected override IEnumerable<ITaxDataItem> ReadChildren()
        {
            // Reader.Read() is skipped while the reader sits on a VALUE or DESC element, because
            // ReadElementContentAsString leaves the reader on the node after the end tag. That
            // node may be the next VALUE or DESC, and reading again would skip it. The loop starts
            // on the KW element, so the first pass always reads.
            if (Reader != null)
                while (((Reader.NodeType == XmlNodeType.Element) &&
                        ((Reader.LocalName == SDKName.VALUE) || (Reader.LocalName == SDKName.DESC))) ||
                       Reader.Read())
                    if (Reader.NodeType == XmlNodeType.Element)
                        switch (Reader.LocalName)
                        {
                            case SDKName.VALUE:
                                {
                                    // Empty text leaves Field1 unchanged, and when there are
                                    // several VALUE elements the last non-empty one wins; DESC
                                    // sets Field2 the same way.
                                    string value = Reader.ReadElementContentAsString();
                                    if (string.IsNullOrEmpty(value) == false)
                                        Field1 = value;

                                }
                                break;
                            case SDKName.DESC:
                                {
                                    string content = Reader.ReadElementContentAsString();
                                    if (string.IsNullOrEmpty(content) == false)
                                        Field2 = content;
                                }
                                break;
                            default:
                                var match = SDKName.ALTJRegex.Match(Reader.LocalName);
                                if (match.Success)
                                {
                                    var formId = match.Groups[1].Value;
                                }
                                break;
                        }


            yield break;
        }
        #endregion SDKBaseReader Abstract Member Implementations

        #endregion Instance Member(s)
    }
}
