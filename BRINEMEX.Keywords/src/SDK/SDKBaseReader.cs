/*
 * Reads a keyword XML document from an XmlReader into a tree of tax data items. The static Read
 * builds a root reader. Its Read loop checks the YEAR and PRODUCT elements against the keyword
 * dictionary. On a KEYWORDS element it passes the shared reader to ReadChildren, which builds a
 * group or keyword item from each GROUP or KW subtree. Subclasses reuse the same pipeline, where
 * ReadAttributes feeds SetProperties and ReadChildren feeds AddRange and Add. They override
 * SetProperty, Add and ReadChildren to choose which attributes and child types they keep.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Xml;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.SDK
{
    public class SDKBaseReader : IInstantiableTaxDataItem, ITaxDataItem, ITaxDataReader
    {
        #region Instance XML Element/Attribute Names

        /// <summary>
        /// These names are compared case-sensitively with XmlReader.LocalName, so the input must
        /// spell the id attribute in lower case.
        /// </summary>
        protected static class SDKName
        {
            #region XML Element/Attribute Names

            public const string DESC = "DESC";
            public const string GROUP = "GROUP";
            public const string id = "id";
            public const string KEYWORDS = "KEYWORDS";
            public const string KW = "KW";
            public const string PRODUCT = "PRODUCT";
            public const string SUBGROUP = "SUBGROUP";
            public const string VALUE = "VALUE";
            public const string YEAR = "YEAR";

            #endregion XML Element/Attribute Names

            #region Regular Expressions

            /// <summary>
            /// Group 1 captures what follows the fixed prefix, for example T12 when the text is the
            /// prefix followed by T12, and Read then parses it as a TaxTypeEnum name.
            /// </summary>
            public static readonly Regex PRODUCTRegex = new Regex("^DTMax(T\\d+)$");
            /// <summary>
            /// Group 1 captures the run of upper-case letters after VALUE_; an empty run also
            /// matches, so a bare VALUE_ succeeds with an empty group.
            /// </summary>
            public static readonly Regex ALTJRegex = new Regex("^VALUE_([A-Z]*)$");

            #endregion Regular Expressions
        }

        #endregion Instance XML Element/Attribute Names

        #region Instance Constructor(s)

        /// <summary>
        /// Throws ArgumentNullException when either argument is null, before any state is set, so
        /// every instance holds a non-null Reader and KeywordDictionary.
        /// </summary>
        protected SDKBaseReader(IKeywordDictionary keywordDictionary,
                                XmlReader reader)
        {
            if ((keywordDictionary == null) ||
                (reader == null))
                throw new System.ArgumentNullException();
            KeywordDictionary = keywordDictionary;
            Reader = reader;
        }

        /// <summary>
        /// Entry point for a whole document: it builds the root reader with Instance set to 1 and
        /// returns its Read result, which is null when the PRODUCT check fails.
        /// </summary>
        public static ITaxDataItem Read(IKeywordDictionary keywordDictionary,
                                             XmlReader reader)
        {
            return new SDKBaseReader(keywordDictionary, reader) { Instance = 1 }.Read();
        }
        #endregion Instance Constructor(s)

        #region Instance Member(s)

        /// <summary>
        /// Holds the accepted child items, and Children exposes this same list; Add and its
        /// overrides decide which items get in.
        /// </summary>
        protected readonly List<ITaxDataItem> _Children = new List<ITaxDataItem>();

        /// <summary>
        /// Internal access to the <seealso cref="IKeywordDictionary"/> instance assigned to this
        /// instance.
        /// </summary>
        protected IKeywordDictionary KeywordDictionary
        {
            get;
            private set;
        }

        /// <summary>
        /// Internal access to the <seealso cref="System.Xml.XmlReader"/> instance assigned to
        /// this instance.
        /// </summary>
        protected XmlReader Reader
        {
            get;
            private set;
        }

        public int? Instance { get; set; }

        /// <summary>
        /// Determines the type of data item this specific instance will return.
        /// </summary>
        public virtual char Type { get { return 'X'; } }

        #region ITaxDataItem Interface Implementation

        public IEnumerable<ITaxDataItem> Children
        {
            get { return _Children; }
        }

        /// <summary>
        /// Items read from XML carry no pkID and always report IsRemoved as false.
        /// </summary>
        public long? pkID {  get { return null; } }

        public bool? IsRemoved { get { return false; } }

        #endregion ITaxDataItem Interface Implementation

        /// <summary>
        /// A virtual method that reads the XML elements from the
        /// <seealso cref="System.Xml.XmlReader"/> assigned to this instance
        /// into tax data items.
        /// </summary>
        public virtual ITaxDataItem Read()
        {
            ITaxDataItem result = null;
            // ReadElementContentAsString already moves the reader past the end tag onto the next
            // node, so advanced tells the next pass to skip Reader.Read(); otherwise that node
            // would be skipped.
            bool advanced = false;
            // Inside the loop result stays null, so the loop ends only at the end of input or
            // through the early return in the PRODUCT case.
            while ((result == null) &&
                   (Reader != null) &&
                   (advanced || Reader.Read()))
            {
                advanced = false;
                if (Reader.NodeType == XmlNodeType.Element)
                {
                    switch (Reader.LocalName)
                    {
                        case SDKName.KEYWORDS:
                            // ReadChildren calls Reader.Read() on the shared reader until it
                            // returns false, so it consumes the rest of the input, including
                            // elements after KEYWORDS.
                            AddRange(ReadChildren());
                            break;

                        case SDKName.YEAR:        
                            {
                                // A year that does not parse as an integer is ignored, and a
                                // parsed year that differs from the dictionary's Year is only
                                // traced; reading goes on in both cases.
                                string content = Reader.ReadElementContentAsString();
                                advanced = true;
                                if (int.TryParse(content, out int year) &&
                                    (KeywordDictionary.Year != year))
                                    Trace.WriteLine($"Mismatched years '{content}' != '{KeywordDictionary.Year}'");
                            }
                            break;

                        case SDKName.PRODUCT:
                            {
                                bool isMatch = false;
                                var content = Reader.ReadElementContentAsString();
                                advanced = true;
                                // Example: text of the prefix followed by T5 yields T5, which
                                // counts only if TaxTypeEnum has a member named T5 equal to the
                                // dictionary's TaxMode; a failed match, an unknown name or a
                                // different mode leaves isMatch false.
                                var match = SDKName.PRODUCTRegex.Match(content);
                                if (match.Success)
                                    if (System.Enum.TryParse(match.Groups[1].Value, out TaxTypeEnum taxtype))
                                        isMatch = KeywordDictionary.TaxMode == taxtype;

                                if (!isMatch)
                                {
                                    Trace.WriteLine($"Unexpected product '{content}'");
                                    // A product mismatch abandons the whole document, and nothing
                                    // read so far is returned.
                                    return null;
                                }
                            }
                            break;
                    }
                }
            }

            // Reached once the input is exhausted; the root is returned even when no KEYWORDS
            // element was seen, with an empty Children list.
            result = this;
            return result;
        }

        /// <summary>
        /// The root keeps only groups and keywords; null results from rejected child reads and
        /// every other item type are dropped without notice.
        /// </summary>
        protected virtual void Add(ITaxDataItem item)
        {
            if (item != null)
                switch (item.Type)
                {
                    case TaxItemType.Group:
                    case TaxItemType.Keyword:
                        _Children.Add(item);
                        break;
                }
        }

        protected void AddRange(IEnumerable<ITaxDataItem> collection)
        {
            if (collection != null)
                foreach (var item in collection)
                    Add(item);
        }

        /// <summary>
        /// Base hook for a single attribute that ignores everything; subclasses override it to pick
        /// out the names they need.
        /// </summary>
        protected virtual void SetProperty(string name,
                                           string value)
        {
            
        }

        /// <summary>
        /// Enumerating ReadAttributes to the end is what returns the reader to the element node
        /// before ReadChildren advances.
        /// </summary>
        protected void SetProperties(IEnumerable<KeyValuePair<string, string>> properties)
        {
            foreach (var p in properties)
                SetProperty(p.Key, p.Value);
        }

        /// <summary>
        /// Yields each attribute of the current element lazily, as a local-name and value pair.
        /// MoveToElement runs only after the last pair is taken, so callers must enumerate it fully
        /// before reading on. An element without attributes yields nothing and leaves the reader
        /// where it was.
        /// </summary>
        protected IEnumerable<KeyValuePair<string, string>> ReadAttributes()
        {
            if ((Reader != null) &&
                Reader.MoveToFirstAttribute())
            {
                do
                {
                    yield return new KeyValuePair<string, string>(Reader.LocalName, Reader.Value);
                } while (Reader.MoveToNextAttribute());
                Reader.MoveToElement();
            }
        }

        /// <summary>
        /// A virtual method that contains the logic to retrieve and return the child
        /// elements within the associated <seealso cref="System.Xml.XmlReader"/> for this
        /// instance, which the inheriting class may read differently.
        /// </summary>
        /// <returns>
        /// Returns all the child elements from the <seealso cref="System.Xml.XmlReader"/>
        /// as <seealso cref="ITaxDataItem"/> items.
        /// </returns>
        protected virtual IEnumerable<ITaxDataItem> ReadChildren()
        {
            // Each GROUP or KW element gets a subtree reader over the same underlying reader, so
            // the child parser advances the shared position. Other elements are passed over, but
            // their contents are still scanned for GROUP and KW.
            if (Reader != null)
                while (Reader.Read())
                    if (Reader.NodeType == XmlNodeType.Element)
                        switch (Reader.LocalName)
                        {
                            case SDKName.GROUP: yield return SDKGroupData.Create(KeywordDictionary, Reader.ReadSubtree()); break;
                            case SDKName.KW: yield return SDKKeywordData.Create(KeywordDictionary, Reader.ReadSubtree()); break;
                            default: break;
                        }
        }
        #endregion Instance Member(s)
    }
}
