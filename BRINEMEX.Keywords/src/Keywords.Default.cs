/*
 * Provides string field formatters, a mutable tree of tax data items, and a plain-text dump of a
 * keyword dictionary's structure. The formatters stand alone: one returns values unchanged, and
 * the other wraps a formatter and swaps its two directions. TaxDataBuilder keeps an ordered child
 * list. Its nested G, S, K and J classes each report a one-letter Type, which the static Copy uses
 * to pick a per-kind copier; the extract methods move matching children out of the list.
 * TXTStructureWriter wraps the target TextWriter in an IndentedTextWriter and writes a dictionary
 * header line, then the top-level keywords, then each group with its keywords indented one level.
 */
namespace BRINEMEX.Keywords
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Keywords;
    using BRINEMEX.Keywords.TXT;

    public sealed class DefaultTaxFieldFormatter : ITaxDataFieldFormatter
    {
        public string Format(string value, KeywordDataType type)
        {
            return value;
        }

        public string FormatBack(string value, KeywordDataType type)
        {
            return value;
        }
    }

    /// <summary>
    /// Decorator that runs another formatter backwards. Wrapping a formatter twice gives back its
    /// original direction.
    /// </summary>
    public class ReverseTaxFieldFormatter : ITaxDataFieldFormatter
    {
        protected readonly ITaxDataFieldFormatter _Inner;

        private ReverseTaxFieldFormatter() { }

        /// <summary>
        /// Rejects null so that Format and FormatBack never have to check _Inner.
        /// </summary>
        public ReverseTaxFieldFormatter(ITaxDataFieldFormatter formatter)
        {
            if (formatter == null)
                throw new ArgumentNullException("formatter");

            _Inner = formatter;
        }

        public static ReverseTaxFieldFormatter Reverse(ITaxDataFieldFormatter formatter)
        {
            return new ReverseTaxFieldFormatter(formatter);
        }

        public string Format(string value, KeywordDataType type)
        {
            return _Inner.FormatBack(value, type);
        }

        public string FormatBack(string value, KeywordDataType type)
        {
            return _Inner.Format(value, type);
        }
    }

    /// <summary>
    /// Base tree node whose own Type is 'X'. Subclasses override Type, and TaxDataBuilder.Copy
    /// relies on that letter.
    /// </summary>
    public class TaxDataBuilder : ITaxDataItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected IList<ITaxDataItem> _Children = new List<ITaxDataItem>();

        public TaxDataBuilder() { }

        public TaxDataBuilder(params ITaxDataItem[] data)
        {
            AddRange(data);
        }

        public TaxDataBuilder(IEnumerable<ITaxDataItem> data)
        {
            AddRange(data);
        }

        /// <summary>
        /// Chooses the copier from the Type letter and casts the item to the matching interface.
        /// Any other letter, including 'J' from the J class, throws NotImplementedException.
        /// </summary>
        public static TaxDataBuilder Copy(ITaxDataItem data)
        {
            switch (data.Type)
            {
                case 'G': return TaxDataBuilder.G.Copy(data as IGroupData);
                case 'S': return TaxDataBuilder.S.Copy(data as ISubGroupData);
                case 'K': return TaxDataBuilder.K.Copy(data as IKeywordData);
                default:
                    throw new NotImplementedException();
            }
        }

        public virtual char Type
        {
            get { return 'X'; }
        }

        public int? Instance
        {
            get;
            set;
        }

        public IEnumerable<ITaxDataItem> Children
        {
            get { return _Children; }
        }

        /// <summary>
        /// Null children are dropped silently, so the params and enumerable constructors can take
        /// arrays with gaps.
        /// </summary>
        public void Add(ITaxDataItem child)
        {
            if (child != null)
                _Children.Add(child);
        }

        public void AddRange(IEnumerable<ITaxDataItem> children)
        {
            if (children != null)
                foreach (var data in children)
                    Add(data);
        }

        /// <summary>
        /// Finds the first child of type TChild that matches the selector, removes it from this
        /// node and returns it. If nothing matches, it returns default(TChild) and leaves the list
        /// unchanged.
        /// </summary>
        public virtual TChild ExtractChildFirstOrDefault<TChild>(Func<TChild, bool> selector)
            where TChild : ITaxDataItem
        {
            var child = _Children.OfType<TChild>().FirstOrDefault(selector);

            if (child != null)
                _Children.Remove(child);

            return child;
        }

        /// <summary>
        /// The matches are put into a list first, so _Children is not changed while it is being
        /// enumerated. If the same instance appears twice, it is matched twice, and each Remove
        /// call deletes one occurrence, so both are removed.
        /// </summary>
        public virtual IEnumerable<TChild> ExtractAllChildren<TChild>(Func<TChild, bool> selector)
            where TChild : ITaxDataItem
        {
            var children = _Children.OfType<TChild>().Where(selector).ToList();

            foreach (var child in children)
                _Children.Remove(child);

            return children;
        }

        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        public class G : TaxDataBuilder, IGroupData
        {
            public G(int groupID, params ITaxDataItem[] data)
                : base(data)
            {
                GroupID = groupID;
            }

            /// <summary>
            /// The new list holds the same child references as the source. Adding or removing
            /// children on the copy leaves the source's list alone, but the child objects are
            /// shared. GroupHeaderID is taken from the header the source actually resolves, so a
            /// source with no explicit ID pins its first keyword child's ID in the copy.
            /// </summary>
            public static G Copy(IGroupData source)
            {
                return new G(source.GroupID)
                {
                    EnumID = source.EnumID,
                    GroupHeaderID = source.GroupHeader?.KeywordID,
                    Instance = source.Instance,
                    _Children = new List<ITaxDataItem>(source.Children)
                };
            }

            public static G CopyOrDefault(IGroupData source)
            {
                if (source == null)
                    return null;

                return Copy(source);
            }

            public override char Type { get { return 'G'; } }

            public int GroupID { get; private set; }
            public int? EnumID { get; set; }

            /// <summary>
            /// With no GroupHeaderID, this returns the first keyword child. With an ID, it returns
            /// the first keyword child with that KeywordID. If nothing matches, or there are no
            /// keyword children, it returns null.
            /// </summary>
            public IKeywordData GroupHeader
            {
                get
                {
                    return Children.OfType<IKeywordData>().FirstOrDefault(x =>
                    {
                        if (!GroupHeaderID.HasValue)
                            return true; // no GrpHd specified so assume it is the first child

                        return x.KeywordID == GroupHeaderID.Value;
                    });
                }
            }

            public int? GroupHeaderID { get; set; }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            protected string _DebuggerDisplay
            {
                get
                {
                    // For example, GroupID 12 with Instance 2 shows as "G12, [2]". A null Instance
                    // shows as "G12, []".
                    return string.Format("{0}{1}", Type, GroupID)
                        + ", " + string.Format("[{0}]", Instance);
                }
            }
        }

        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        public class S : TaxDataBuilder, ISubGroupData
        {
            public override char Type { get; } = 'S';

            public S(int subgroupID, params ITaxDataItem[] data)
                : base(data)
            {
                GroupID = subgroupID;
            }

            /// <summary>
            /// Unlike G.Copy and K.Copy, the children go through the constructor and so through
            /// Add. Null entries are therefore dropped, while non-null items are kept as the same
            /// references.
            /// </summary>
            public static S Copy(ISubGroupData source)
            {
                return new S(source.GroupID, source.Children.ToArray())
                {
                    BranchKeyword = source.BranchKeyword,
                    EnumID = source.EnumID,
                    GroupHeaderID = source.GroupHeader?.KeywordID,
                    Instance = source.Instance,
                };
            }

            public static S CopyOrDefault(ISubGroupData source)
            {
                if (source == null)
                    return null;

                return Copy(source);
            }

            public IKeywordData BranchKeyword { get; set; }
            public int? EnumID { get; set; }

            /// <summary>
            /// Resolved the same way as G.GroupHeader. There is no GroupHeaderID, the first keyword
            /// child is the header.
            /// </summary>
            public IKeywordData GroupHeader
            {
                get
                {
                    return Children.OfType<IKeywordData>().FirstOrDefault(x =>
                    {
                        if (!GroupHeaderID.HasValue)
                            return true; // no GrpHd specified so assume it is the first child

                        return x.KeywordID == GroupHeaderID.Value;
                    });
                }
            }

            public int GroupID { get; private set; }
            public int? GroupHeaderID { get; set; }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            protected string _DebuggerDisplay
            {
                get
                {
                    return string.Format("{0}{1}", Type, GroupID)
                        + ", " + string.Format("[{0}]", Instance);
                }
            }
        }

        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        public class K : TaxDataBuilder, IKeywordData
        {
            public K(int keywordID)
            {
                KeywordID = keywordID;
            }

            /// <summary>
            /// The child items are added through AddRange, so nulls are skipped.
            /// </summary>
            public K(int keywordID, params ITaxDataItem[] altJs)
                : base(altJs)
            {
                KeywordID = keywordID;
            }

            /// <summary>
            /// Copies the scalar fields and makes a new list holding the source's child references,
            /// so the children themselves are not duplicated.
            /// </summary>
            public static K Copy(IKeywordData source)
            {
                return new K(source.KeywordID)
                {
                    Field1 = source.Field1,
                    Field2 = source.Field2,
                    Instance = source.Instance,
                    OtherText = source.OtherText,
                    _Children = new List<ITaxDataItem>(source.Children)
                };
            }


            public static K CopyOrDefault(IKeywordData source)
            {
                if (source == null)
                    return null;

                return Copy(source);
            }

            public override char Type { get { return 'K'; } }

            public int KeywordID { get; private set; }
            public string Field1 { get; set; }
            public string Field2 { get; set; }
            public string OtherText { get; set; }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            protected string _DebuggerDisplay
            {
                get
                {
                    return string.Format("K{0}, '{1}', '{2}', '{3}",
                        KeywordID, Field1, Field2, OtherText);
                }
            }
        }

        /// <summary>
        /// Leaf item for a jurisdiction-specific value. TaxDataBuilder.Copy has no case for its 'J'
        /// type.
        /// </summary>
        public class J : TaxDataBuilder, IAltJData
        {
            public int EnumID { get; set; }
            public TaxJurisdiction Jurisdiction { get; set; }
            public string Value { get; set; }
            public override char Type { get; } = 'J';
        }
    }
}

namespace BRINEMEX.Keywords.TXT
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Keywords;

    /// <summary>
    /// Prefixes each line with "|--" once per indent level, so the dump shows nesting as a text
    /// tree.
    /// </summary>
    internal class IndentedTextWriter : System.IO.TextWriter
    {
        private int IndentLevel = 0;

        private const string _Fill = "|--";

        public IndentedTextWriter(System.IO.TextWriter innerWriter)
        {
            if (innerWriter == null)
                throw new ArgumentNullException();

            InnerWriter = innerWriter;
        }

        protected System.IO.TextWriter InnerWriter { get; private set; }

        public override System.Text.Encoding Encoding
        {
            get
            {
                if (InnerWriter == null) return System.Text.Encoding.Default;
                return InnerWriter.Encoding;
            }
        }

        /// <summary>
        /// Only this overload is overridden. The formatted WriteLine calls in TXTStructureWriter
        /// reach it through TextWriter's base implementation, which formats the text and then calls
        /// WriteLine(string).
        /// </summary>
        public override void WriteLine(string value)
        {
            InnerWriter.Write(Tabs);
            InnerWriter.WriteLine(value);
        }

        public void Indent()
        {
            IndentLevel++;
        }

        public void Unindent()
        {
            IndentLevel--;
        }

        /// <summary>
        /// For example, IndentLevel 2 gives "|--|--". Zero or a negative level gives no prefix, so
        /// an extra Unindent does not throw.
        /// </summary>
        private string Tabs
        {
            get
            {
                if (IndentLevel > 0)
                    return string.Join(null, Enumerable.Repeat<string>(_Fill, IndentLevel));

                return string.Empty;
            }
        }
    }

    public class TXTStructureWriter
    {
        /// <summary>
        /// A null settings argument falls back to TXTWriterSettings.Default, so Write can read
        /// Settings without checking it.
        /// </summary>
        protected TXTStructureWriter(System.IO.TextWriter writer, TXTWriterSettings settings)
        {
            if (writer == null)
                throw new ArgumentNullException();

            Writer = new IndentedTextWriter(writer);
            Settings = settings ?? TXTWriterSettings.Default;
        }

        /// <summary>
        /// Entry point. The constructor is protected, so callers build the writer and write the
        /// dictionary in one call.
        /// </summary>
        public static void Write(System.IO.TextWriter writer, IKeywordDictionary dictionary, TXTWriterSettings settings = null)
        {
            new TXTStructureWriter(writer, settings).Write(dictionary);
        }

        protected TXTWriterSettings Settings { get; private set; }

        private IndentedTextWriter Writer { get; set; }

        /// <summary>
        /// Writes "TaxMode Year Language", then every dictionary-level keyword at indent level 0,
        /// then every group. It stops at the first nested write that returns false. A null
        /// dictionary writes nothing and still returns true.
        /// </summary>
        public bool Write(IKeywordDictionary dictionary)
        {
            if (Writer != null && dictionary != null)
            {
                Writer.WriteLine("{0} {1} {2}", dictionary.TaxMode, dictionary.Year, dictionary.Language);

                foreach (var keyword in dictionary.Keywords)
                    if (!Write(keyword))
                        return false;

                foreach (var group in dictionary.Groups)
                    if (!Write(group))
                        return false;
            }

            return true;
        }

        public bool Write(IGroupDefinition group)
        {
            if (Writer != null && group != null)
            {
                // For example, GroupType 'G', GroupID 12 and MaxOccurs 3 give the header "G12 3x".
                // A MaxOccurs of 1 or less adds no suffix.
                var header = string.Format("{0}{1}", group.GroupType, group.GroupID);

                if (group.MaxOccurs > 1)
                    header += string.Format(" {0}x", group.MaxOccurs);

                Writer.WriteLine(header);

                foreach (var keyword in group.Keywords)
                {
                    // Each keyword write is wrapped in its own Indent and Unindent pair. Keywords
                    // print one level under the header, and the level returns to the group's level
                    // before the next group.
                    Writer.Indent();

                    if (!Write(keyword))
                        return false;

                    Writer.Unindent();
                }
            }

            return true;
        }

        /// <summary>
        /// Writes a single line for the keyword and returns true. For example, with ShowKeywordName
        /// off, KeywordID 105, type fields A and B, and MaxOccurs 2, the line is: K105 "A" "B" 2x.
        /// </summary>
        public bool Write(IKeywordDefinition keyword)
        {
            if (Writer != null && keyword != null)
            {
                var line = new StringBuilder();

                if (Settings.ShowKeywordName)
                    line.Append(keyword.Name);
                else
                    line.AppendFormat("K{0}", keyword.KeywordID);

                line.AppendFormat(" \"{0}\" \"{1}\"", keyword.TypeField1, keyword.TypeField2);

                if (keyword.MaxOccurs > 1)
                    line.AppendFormat(" {0}x", keyword.MaxOccurs);

                Writer.WriteLine(line.ToString());
            }

            return true;
        }
    }
}
