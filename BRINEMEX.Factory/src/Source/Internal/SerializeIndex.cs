/*
 * Converts dictionaries of page and table-of-contents indexes into one XML tree, and reads them
 * back from an XmlReader. Serialize builds a ROOT element with one P record per page and one T
 * record per toc entry. Page records carry identifier trees and one layout tree per language. Toc
 * records carry per-language label and tooltip text, page links with relevance rules, and an
 * identifier tree. IndexReader scans a stream for P and T elements, loads each as a subtree and
 * rebuilds index objects through the Deserialize and Parse helpers, which mirror the Serialize
 * helpers element for element. Many element names are one letter and reused at different levels,
 * so a name only has meaning together with its parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

using BRINEMEX.Factory.Objects;

namespace BRINEMEX.Factory.Source.Internal
{
    /// <summary>
    /// Serializes and deserializes Index and Page XML Rules
    /// </summary>
    public static partial class SerializeIndex
    {
        // Index
        private const string xmlRoot = "ROOT", xmlPageIndex = "PageIndex", xmlTocIndex = "TocIndex";
        // Page
        private const string xmlIdentifiers = "Ids", xmlPages = "Pages", xmlOptions = "Opts", xmlStrings = "Strs";
        // Applicant
        private const string xmlApplicants = "Apps";

        // Records
        private const string xmlIdentifier = "I", xmlPage = "P", xmlToc = "T", xmlString = "S", xmlPath = "Z";
        /// <summary>
        /// The tooltip element shares the name T with the toc record element, and the label element
        /// shares L with xmlLayouts; they are told apart only by where they sit, with label and
        /// tooltip being children of a language element inside a toc record.
        /// </summary>
        private const string xmlLabel = "L", xmlTooltip = "T";

        // Layout
        private const string xmlLayouts = "L", xmlContent = "C", xmlFieldset = "F", xmlSection = "S", xmlMeta = "M", xmlItem = "I";

        // Ident
        private const string xmlInput = "I", xmlOption = "O";

        // Attributes
        private const string attText = "text", attValue = "value";
        public const string attEnum = "enum";
        private const string attIdentifier = "id";
        private const string attON = "on";
        private const string attType = "type";
        private const string attRelInclude = "inc", attRelExclude = "exc";

        /// <summary>
        /// Width and height attributes are used both by layout positions and by layout items.
        /// </summary>
        private const string attData = "d", attWidth = "w", attHeight = "h";

        private const string attContent = "c", attDescription = "d";
        private const string attInput = "inp", attAppend = "app", attQuebecvar = "qcvar";

        // Layout Position
        private const string attLeft = "t", attTop = "l", attRight = "r", attBottom = "b";
        private const string attClasses = "class";
        /// <summary>
        /// AddClasses joins style names with this character and DeserializeClasses splits on it, so
        /// a style name containing it would not read back as one style.
        /// </summary>
        private const char chrClass = '|';

        /// <summary>
        /// Serializes the page and table of contents indexes into XML
        /// </summary>
        /// <param name="pages">Pages to serialize from</param>
        /// <param name="toc">Table of contents to serialize from</param>
        /// <returns>XML</returns>
        public static XElement Serialize(IDictionary<string, IPageIndex> pages, IDictionary<string, ITocIndex> toc)
        {
            // Create a Root element
            var x = new XElement(xmlRoot);

            // Keys are enumerated and each value is looked up by key, so records follow the
            // dictionary's enumeration order, and the key becomes the record's id attribute.
            var index = new XElement(xmlPageIndex);
            foreach (var m in pages.Keys)
            {
                index.Add(SerializePageIndex(m, pages[m]));
            }
            x.Add(index);

            var tocIndex = new XElement(xmlTocIndex);
            foreach (var m in toc.Keys)
            {
                tocIndex.Add(SerializeTocIndex(m, toc[m]));
            }
            x.Add(tocIndex);

            // The resulting shape is ROOT holding PageIndex and then TocIndex; both containers are
            // written even when their dictionary is empty.
            return x;
        }

        #region "Serialize"
        /// <summary>
        /// Writes one P record: the id comes from the dictionary key, and qcvar comes from
        /// QuebecVaries, a bool written as true or false that IndexReader reads back with
        /// bool.Parse. An Ids tree and a Pages element with one child per language follow.
        /// </summary>
        private static XElement SerializePageIndex(string name, IPageIndex index)
        {
            // Contruct Page
            var p = new XElement(xmlPage);
            // Add Name
            p.Add(new XAttribute(attIdentifier, name));
            // Add Quebec Varies
            p.Add(new XAttribute(attQuebecvar, index.QuebecVaries));

            // Add Ids
            var ids = new XElement(xmlIdentifiers);
            // A null identifier list still produces an empty Ids element, which
            // DeserializeIdentifierNodes reads back as an empty list.
            if (index.Identifiers != null)
            {
                foreach (var id in index.Identifiers)
                {
                    ids.Add(serializeIdentifierNode(id));
                }
            }
            p.Add(ids);

            // Add layouts
            var pages = new XElement(xmlPages);
            foreach (LanguageEnum lang in Enum.GetValues(typeof(LanguageEnum)))
            {
                // Every language except system gets an element, so the reader can turn each child
                // name back into a LanguageEnum with Enum.Parse.
                if (lang == LanguageEnum.system) continue;
                // A language without a layout gets an empty S element. The reader takes the S
                // child of each language element and casts it to ILayoutSection, so only a top
                // layout of section type is picked up there.
                pages.Add(new XElement(lang.ToString(),
                    index.Layouts.ContainsKey(lang) ? serializeLayout(index.Layouts[lang]) : new XElement(xmlSection)));
            }
            p.Add(pages);
            return p;
        }

        /// <summary>
        /// Writes one T record: the id, then one element per non-system language holding L for the
        /// label and T for the tooltip, then Pages with one P link per page, then Ids.
        /// </summary>
        private static XElement SerializeTocIndex(string name, ITocIndex index)
        {
            // Contruct Toc
            var p = new XElement(xmlToc);
            // Add Name
            p.Add(new XAttribute(attIdentifier, name));

            // Add String
            foreach (LanguageEnum lang in Enum.GetValues(typeof(LanguageEnum)))
            {
                if (lang == LanguageEnum.system) continue;
                var strings = new XElement(lang.ToString());
                // A missing label or tooltip is written as an empty string, so every language
                // element has both children.
                strings.Add(new XElement(xmlLabel, (index.Labels.ContainsKey(lang) ? index.Labels[lang] : "")));
                strings.Add(new XElement(xmlTooltip, (index.Tooltips.ContainsKey(lang) ? index.Tooltips[lang] : "")));
                p.Add(strings);
            }

            // Add Pages
            var pages = new XElement(xmlPages);
            foreach (var pg in index.Pages)
            {
                // Each link stores its relevance split into an include string and an exclude
                // string, which ParsePages joins back through ParseRelevance.
                pages.Add(new XElement(xmlPage,
                    new XAttribute(attIdentifier, pg.Page),
                    new XAttribute(attRelInclude, RelevanceBuilder.SerializeIncludes(pg.Relevance)),
                    new XAttribute(attRelExclude, RelevanceBuilder.SerializeExcludes(pg.Relevance))));
            }
            p.Add(pages);

            var ids = new XElement(xmlIdentifiers);
            AppendIdentifiers(ids, index.Identifiers);
            p.Add(ids);

            return p;
        }

        /// <summary>
        /// This is just to export the Input list
        /// </summary>
        private static void AppendIdentifiers(XElement xml, IEnumerable<IdentifierNode> identifiers)
        {
            foreach (var id in identifiers)
            {
                var i = new XElement(xmlIdentifier,
                    new XAttribute(attIdentifier, IDT.Print(id)),
                    new XAttribute(attRelInclude, RelevanceBuilder.SerializeIncludes(id.GetRelevance)),
                    new XAttribute(attRelExclude, RelevanceBuilder.SerializeExcludes(id.GetRelevance)));

                var ids = new XElement(xmlIdentifiers);
                if (id.GetItems.Any())
                {
                    AppendIdentifiers(ids, id.GetItems);
                }
                i.Add(ids);

                foreach (var x in id.GetTargets)
                {
                    // The literal Z is the same name as xmlPath, the name
                    // DeserializeIdentifierPaths looks for.
                    i.Add(new XElement("Z", IDT.PrintPath(x)));
                }
                xml.Add(i);
            }
        }

        private static XElement serializeIdentifierNode(IdentifierNode item)
        {
            var n = new XElement(xmlIdentifier, new XAttribute(attIdentifier, IDT.Print(item.GetID)));

            foreach (var i in item.GetItems)
            {
                n.Add(serializeIdentifierNode(i));
            }

            foreach (var i in item.GetTargets)
            {
                n.Add(new XElement(xmlPath, IDT.PrintPath(i)));
            }

            return n;
        }

        /// <summary>
        /// Picks the element by layout type: C for content, with the content text as the element
        /// value; F for a fieldset and its items; S for a section, whose nested layouts are written
        /// recursively. Each gets an id attribute, empty when ID is null, and M children for its
        /// meta.
        /// </summary>
        private static XElement serializeLayout(ILayoutArea item)
        {
            XElement xml = null;
            // A type not listed here leaves xml null. AddClasses and AddPosition then return
            // early, and null is returned, which XContainer.Add ignores when the parent adds it.
            switch (item.Type)
            {
                case LayoutType.content:
                    var l0 = item as ILayoutContent;
                    xml = new XElement(xmlContent, l0.Content);
                    xml.Add(new XAttribute(attIdentifier, l0.ID != null ? IDT.Print(l0.ID) : ""));
                    if (l0.Meta != null)
                    {
                        foreach (var m in l0.Meta)
                        {
                            xml.Add(serializeMeta(m));
                        }
                    }
                    break;
                case LayoutType.fieldset:
                    var l1 = item as ILayoutFieldset;
                    xml = new XElement(xmlFieldset);
                    xml.Add(new XAttribute(attIdentifier, l1.ID != null ? IDT.Print(l1.ID) : ""));
                    // The enum attribute is written only when EnumValue has a value; the reader
                    // gets it back through UShortValue.
                    if (l1.EnumValue.HasValue)
                    {
                        xml.Add(new XAttribute(attEnum, Conversion.ConvertToString(l1.EnumValue)));
                    }
                    if (l1.Meta != null)
                    {
                        foreach (var m in l1.Meta)
                        {
                            xml.Add(serializeMeta(m));
                        }
                    }
                    foreach (var i in l1.Inputs)
                    {
                        xml.Add(serializeItem(i));
                    }
                    break;
                case LayoutType.section:
                    var l2 = item as ILayoutSection;
                    xml = new XElement(xmlSection);
                    xml.Add(new XAttribute(attIdentifier, l2.ID != null ? IDT.Print(l2.ID) : ""));
                    // The on attribute holds the expand path. It is written only when set and read
                    // back with PathValue.
                    if (l2.ExpandOn != null)
                    {
                        xml.Add(new XAttribute(attON, IDT.PrintPath(l2.ExpandOn)));
                    }
                    if (l2.Meta != null)
                    {
                        foreach (var m in l2.Meta)
                        {
                            xml.Add(serializeMeta(m));
                        }
                    }
                    foreach (var i in l2.Layouts)
                    {
                        xml.Add(serializeLayout(i));
                    }
                    break;
            }
            // Classes and position are added last, but as attributes they sit apart from the child
            // elements written above.
            AddClasses(xml, item.Classes);
            AddPosition(xml, item.Position);
            return xml;
        }

        private static XElement serializeMeta(IMeta meta)
        {
            // A null Value is stored as empty text. Data is stored by name and parsed back with
            // Enum.Parse in DeserializeMeta.
            return new XElement(xmlMeta, new XAttribute(attData, meta.Data.ToString())) { Value = (meta.Value ?? "") };
        }

        private static void AddClasses(XElement xml, IEnumerable<LayoutStyle> classes)
        {
            // No attribute is written for a null or empty list, and DeserializeClasses reads an
            // absent attribute back as null.
            if (xml == null || classes == null || !classes.Any()) return;

            StringBuilder sb = new StringBuilder();
            foreach (var cls in classes)
            {
                // The separator goes only between names: two styles named X and Y give X|Y, and a
                // single style gives just its name.
                if (sb.Length > 0) sb.Append(chrClass);
                sb.Append(cls.ToString());
            }
            xml.Add(new XAttribute(attClasses, sb.ToString()));
        }

        private static void AddPosition(XElement xml, IPosition position)
        {
            // Each of the six values is written only when it has a value, so an absent attribute
            // comes back as null through DeserializePosition.
            if (xml == null || position == null) return;
            if (position.Left.HasValue)
            {
                xml.Add(new XAttribute(attLeft, Conversion.ConvertToString(position.Left)));
            }
            if (position.Top.HasValue)
            {
                xml.Add(new XAttribute(attTop, Conversion.ConvertToString(position.Top)));
            }
            if (position.Right.HasValue)
            {
                xml.Add(new XAttribute(attRight, Conversion.ConvertToString(position.Right)));
            }
            if (position.Bottom.HasValue)
            {
                xml.Add(new XAttribute(attBottom, Conversion.ConvertToString(position.Bottom)));
            }
            if (position.Width.HasValue)
            {
                xml.Add(new XAttribute(attWidth, Conversion.ConvertToString(position.Width)));
            }
            if (position.Height.HasValue)
            {
                xml.Add(new XAttribute(attHeight, Conversion.ConvertToString(position.Height)));
            }
        }

        /// <summary>
        /// Unlike layouts, items always carry all six attributes, with an empty string written when
        /// a value is missing.
        /// </summary>
        private static XElement serializeItem(ILayoutItem item)
        {
            var xml = new XElement(xmlItem);
            xml.Add(new XAttribute(attIdentifier, item.ID.HasValue ? Conversion.ConvertToString(item.ID) : ""));
            xml.Add(new XAttribute(attContent, item.Content != null ? item.Content : ""));
            xml.Add(new XAttribute(attDescription, item.Description != null ? item.Description : ""));
            xml.Add(new XAttribute(attType, item.Type.ToString()));
            xml.Add(new XAttribute(attWidth, item.Width.HasValue ? Conversion.ConvertToString(item.Width) : ""));
            xml.Add(new XAttribute(attHeight, item.Height.HasValue ? Conversion.ConvertToString(item.Height) : ""));
            // Input items also get inp, options and validation. The presence of inp is what
            // DeserializeItems checks to build a LayoutInput instead of a LayoutItem.
            if (item.IsInput)
            {
                extendInput(xml, item as ILayoutInput);
            }
            return xml;
        }

        private static void extendInput(XElement xml, ILayoutInput input)
        {
            // The attribute is written as true, but on reading only its presence is checked.
            xml.Add(new XAttribute(attInput, true));

            // Options
            if (input.Options.Any())
            {
                // Opts is left out when there are no options. DeserializeOptions returns an empty
                // list for a missing element, so both cases read back the same.
                var opts = new XElement(xmlOptions);
                foreach (var o in input.Options)
                {
                    extendOptions(opts, o);
                }
                xml.Add(opts);
            }
            if (input.Validation != null)
            {
                foreach (var prop in input.Validation)
                {
                    // Validation properties become child elements of the item itself.
                    // DeserializeProperties later hands the whole item element back to
                    // ValidationParser.
                    xml.Add(ValidationParser.SerializeProperty(prop));
                }
            }
        }

        /// <summary>
        /// Recursive: each option becomes an O element with text and value, and its sub-options are
        /// nested O elements inside it, to any depth.
        /// </summary>
        private static void extendOptions(XElement root, IOption option)
        {
            // Create option item
            var xml = new XElement(xmlOption);
            xml.Add(new XAttribute(attText, option.Text != null ? option.Text.ToString() : ""));
            // A null value is written as an empty string.
            xml.Add(new XAttribute(attValue, option.Value.HasValue ? option.Value.ToString() : ""));

            // Deal with sub contents
            if (option.Contents.Any())
            {
                foreach (var o in option.Contents)
                {
                    extendOptions(xml, o);
                }
            }
            root.Add(xml);
        }
        #endregion
        #region "Deserialization"

        /// <summary>
        /// Reads the index
        /// </summary>
        public static bool IndexReader(
          XmlReader reader, ref Dictionary<string, IPageIndex> pageIndex,
          ref Dictionary<string, ITocIndex> tocIndex)
        {
            XElement xml = null;
            // Forward-only scan. An element named P or T at the reader's position is loaded whole
            // through ReadSubtree, which moves the reader to the end of that record, so P and T
            // elements nested inside a record are not matched again by this loop.
            while (reader.Read())
            {
                if (reader.Name == xmlPage)
                {
                    try
                    {
                        // Any exception while building a page, such as an unknown language name, a
                        // missing attribute or an id already in the dictionary, is written to the
                        // console; that page is skipped and the scan goes on.
                        xml = XElement.Load(reader.ReadSubtree());
                        var layoutList = new Dictionary<LanguageEnum, ILayoutSection>();
                        foreach (var e in xml.Element(xmlPages).Elements())
                        {
                            LanguageEnum language = (LanguageEnum)Enum.Parse(typeof(LanguageEnum), e.Name.LocalName);
                            // Only the configured language is kept unless FullDictionary is set.
                            // Other language elements still have their names parsed, but their
                            // layouts are not read.
                            if (ConfigValues.Instance.FullDictionary || language == ConfigValues.Instance.Language)
                            { layoutList.Add(language, DeserializeLayout(e.Element(xmlSection)) as ILayoutSection); }
                        }
                        // The third argument comes from qcvar; bool.Parse accepts the true or
                        // false text written by SerializePageIndex.
                        var item = new PageIndex(
                            // Identifiers
                            DeserializeIdentifierNodes(xml.Element(xmlIdentifiers)),
                            // Get Layouts
                            layoutList,
                            bool.Parse(xml.Attribute(attQuebecvar).Value));
                        pageIndex.Add(xml.Attribute(attIdentifier).Value, item);
                    }
                    catch (Exception ex) { Console.WriteLine(ex.Message); }
                }
                // Toc records are not inside a try block, so a malformed record or a repeated id
                // throws out of IndexReader.
                if (reader.Name == xmlToc)
                {
                    xml = XElement.Load(reader.ReadSubtree());

                    var labels = new Dictionary<LanguageEnum, string>();
                    var tooltip = new Dictionary<LanguageEnum, string>();

                    // Loops over every language, including system. Serialization writes no system
                    // element, so the null check skips system, along with any language missing
                    // from the record.
                    foreach (LanguageEnum language in Enum.GetValues(typeof(LanguageEnum)))
                    {
                        if (ConfigValues.Instance.FullDictionary || language == ConfigValues.Instance.Language)
                        {
                            var strs = xml.Element(language.ToString());
                            if (strs != null)
                            {
                                labels.Add(language, XmlFormatter.ElementValue(strs.Element(xmlLabel)));
                                tooltip.Add(language,
                                    XmlFormatter.ElementValue(strs.Element(xmlTooltip)));
                            }
                        }
                    }

                    var item = new TocIndex(
                        xml.Attribute(attIdentifier).Value,
                        ParseNodes(xml.Element(xmlIdentifiers)),
                        ParsePages(xml.Element(xmlPages)),
                        labels,
                        tooltip);
                    tocIndex.Add(xml.Attribute(attIdentifier).Value, item);
                }
            }
            // Returns true whenever the scan finishes. Page failures were caught one page at a
            // time, while toc failures leave as exceptions.
            return true;
        }
        /// <summary>
        /// A missing inc or exc attribute is passed on as null rather than as an empty string.
        /// </summary>
        private static IRelevance ParseRelevance(XAttribute inc, XAttribute exc)
        {
            return RelevanceBuilder.Deserialize(inc != null ? inc.Value : null, exc != null ? exc.Value : null);
        }
        /// <summary>
        /// Every child of Pages is taken as a link and must have an id attribute.
        /// </summary>
        private static IEnumerable<IPageLink> ParsePages(XElement xml)
        {
            var links = new List<IPageLink>();
            foreach (var e in xml.Elements())
            {
                links.Add(new PageLink(
                    e.Attribute(attIdentifier).Value,
                    ParseRelevance(e.Attribute(attRelInclude), e.Attribute(attRelExclude))));
            }
            return links;
        }

        /// <summary>
        /// Toc-index form: children sit under a nested Ids element, and inc and exc carry the
        /// relevance. This is the shape AppendIdentifiers writes.
        /// </summary>
        private static IdentifierNode ParseNode(XElement xml)
        {
            return new IdentNode(
                IDT.Parse(xml.Attribute(attIdentifier).Value),
                ParseNodes(xml.Element(xmlIdentifiers)),
                ParseRelevance(xml.Attribute(attRelInclude), xml.Attribute(attRelExclude)),
                DeserializeIdentifierPaths(xml)
                );
        }

        private static IEnumerable<IdentifierNode> ParseNodes(XElement xml)
        {
            // A null element, or one with a different name, gives an empty array, so a record
            // without Ids parses to no nodes.
            if (xml == null || xml.Name != xmlIdentifiers)
                return new IdentifierNode[0];

            var ids = new IdentifierNode[xml.Elements(xmlIdentifier).Count()];
            int i = 0;
            foreach (var id in xml.Elements(xmlIdentifier))
            {
                ids[i++] = ParseNode(id);
            }
            return ids;
        }

        #region "Identifiers"
        private static IEnumerable<IdentifierNode> DeserializeIdentifierNodes(XElement collection)
        {
            var nodes = new List<IdentifierNode>();
            if (collection == null) return nodes;
            foreach (var e in collection.Elements(xmlIdentifier))
            {
                nodes.Add(new IdentNode(
                    IDT.Parse(e.Attribute(attIdentifier).Value),
                    DeserializeIdentifierNodes(e),
                    null,
                    DeserializeIdentifierPaths(e)));
            }
            return nodes;
        }

        private static IEnumerable<IdentifierPath> DeserializeIdentifierPaths(XElement item)
        {
            if (item == null) return null;

            var paths = item.Elements(xmlPath);
            // Returns null, not an empty list, when there are no Z children, and the node
            // constructors receive that null.
            if (!paths.Any()) return null;

            var result = new List<IdentifierPath>();
            foreach (var e in paths)
            {
                result.Add(IDT.ParsePath(e.Value));
            }
            return result;
        }
        #endregion

        #region "Layouts"
        private static IEnumerable<ILayoutArea> DeserializeLayouts(XElement collection)
        {
            var layouts = new List<ILayoutArea>();
            // Every child except M is read as a layout; DeserializeMeta reads the meta from the
            // same element separately.
            foreach (var e in collection.Elements().Where(q => q.Name != xmlMeta))
            {
                layouts.Add(DeserializeLayout(e));
            }
            return layouts;
        }
        private static ILayoutArea DeserializeLayout(XElement xml)
        {
            var ident = XmlFormatter.IdentifierValue(xml.Attribute(attIdentifier));
            // Dispatches on the element's local name, the reverse of serializeLayout. An unknown
            // name gives null, which DeserializeLayouts adds to its list unchanged.
            switch (xml.Name.LocalName)
            {
                case xmlContent:
                    return new LayoutContent(
                        ident,
                        DeserializePosition(xml),
                        DeserializeClasses(xml.Attribute(attClasses)),
                        xml.Value,
                        DeserializeMeta(xml));
                case xmlFieldset:
                    return new LayoutFieldset(
                        ident,
                        DeserializePosition(xml),
                        DeserializeClasses(xml.Attribute(attClasses)),
                        DeserializeItems(xml),
                        XmlFormatter.UShortValue(xml.Attribute(attEnum)),
                        DeserializeMeta(xml));
                case xmlSection:
                    return new LayoutSection(
                        ident,
                        DeserializePosition(xml),
                        DeserializeClasses(xml.Attribute(attClasses)),
                        DeserializeLayouts(xml),
                        XmlFormatter.PathValue(xml.Attribute(attON)),
                        DeserializeMeta(xml));
                default: return null;
            }
        }

        private static IEnumerable<IMeta> DeserializeMeta(XElement layout)
        {
            var mg = layout.Elements(xmlMeta);
            // Returns null when there is no meta, matching the serializer, which writes nothing
            // when Meta is null or empty.
            if (!mg.Any()) return null;
            var l = new List<IMeta>();
            foreach (var m in mg)
            {
                l.Add(new Meta(
                    (MetaEnum)Enum.Parse(typeof(MetaEnum), XmlFormatter.StringValue(m.Attribute(attData))),
                    m.Value));
            }
            return l;
        }

        private static IPosition DeserializePosition(XElement xml)
        {
            if (xml == null)
                return null;
            // All six attributes are optional; DoubleValue is handed null for any that is missing.
            return new Position(
                XmlFormatter.DoubleValue(xml.Attribute(attLeft)),
                XmlFormatter.DoubleValue(xml.Attribute(attTop)),
                XmlFormatter.DoubleValue(xml.Attribute(attRight)),
                XmlFormatter.DoubleValue(xml.Attribute(attBottom)),
                XmlFormatter.DoubleValue(xml.Attribute(attWidth)),
                XmlFormatter.DoubleValue(xml.Attribute(attHeight)));
        }

        private static IEnumerable<LayoutStyle> DeserializeClasses(XAttribute xml)
        {
            // The counterpart of AddClasses: no attribute reads as no style list.
            if (xml == null || String.IsNullOrEmpty(xml.Value)) return null;
            // Splits the value and parses each part by name, so X|Y yields two styles. An unknown
            // name makes Enum.Parse throw.
            return xml.Value.Split(chrClass).Select(c => (LayoutStyle)Enum.Parse(typeof(LayoutStyle), c)).ToList();
        }
        #endregion

        #region "Items"
        private static IEnumerable<ILayoutItem> DeserializeItems(XElement collection)
        {
            var items = new List<ILayoutItem>();
            foreach (var e in collection.Elements())
            {
                if (e.Name == xmlItem)
                {
                    // The id is nullable at this point. An input item reads id.Value, so it needs
                    // an id that ByteValue turns into a value.
                    byte? id = XmlFormatter.ByteValue(e.Attribute(attIdentifier));
                    if (e.Attributes(attInput).Any())
                    {
                        items.Add(new LayoutInput(
                                id.Value,
                                (InputType)Enum.Parse(typeof(InputType), e.Attribute(attType).Value),
                                true,
                                e.Attribute(attContent).Value,
                                e.Attribute(attDescription).Value,
                                XmlFormatter.DoubleValue(e.Attribute(attWidth)),
                                XmlFormatter.DoubleValue(e.Attribute(attHeight)),
                                DeserializeOptions(e.Element(xmlOptions)),
                                DeserializeProperties(e)));
                    }
                    else
                    {
                        items.Add(new LayoutItem(
                                id,
                                (InputType)Enum.Parse(typeof(InputType), e.Attribute(attType).Value),
                                false,
                                e.Attribute(attContent).Value,
                                e.Attribute(attDescription).Value,
                                XmlFormatter.DoubleValue(e.Attribute(attWidth)),
                                XmlFormatter.DoubleValue(e.Attribute(attHeight))));
                    }
                }
            }
            return items;
        }

        private static IEnumerable<IOption> DeserializeOptions(XElement collection)
        {
            var options = new List<IOption>();
            // A missing Opts element gives an empty list, not null.
            if (collection == null) return options;
            foreach (var e in collection.Elements())
            {
                // Recurses into each O element for its nested options, mirroring extendOptions.
                // The value goes through UIntValue and the text through StringValue.
                options.Add(new EnumOption(
                    XmlFormatter.UIntValue(e.Attribute(attValue)),
                    XmlFormatter.StringValue(e.Attribute(attText)),
                    DeserializeOptions(e)));
            }
            return options;
        }

        private static IEnumerable<IValidationProperty> DeserializeProperties(XElement xml)
        {
            // Parses the type attribute again and passes its ValueEnum result along with the whole
            // item element, so validation children are read from the same element that extendInput
            // added them to.
            return ValidationParser.DeserializePropeties(
                ((InputType)Enum.Parse(typeof(InputType), xml.Attribute(attType).Value)).ValueEnum(), xml, null);
        }
        #endregion
        #endregion
    }
}
