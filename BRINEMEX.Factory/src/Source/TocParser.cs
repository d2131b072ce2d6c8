/*
 * Reads a table-of-contents XML skeleton into two results at once. One is a tree of TocLive nodes
 * returned by BuildToc. The other is a set of entries in the caller's tocIndex dictionary, keyed
 * by item id, where each builder collects page links, labels and tooltips. BuildToc checks the
 * root name and creates a holding root, and RecurseTocXml handles the root's direct Item children.
 * Each item's expressions are built and, for some type attributes, wrapped into IF/ELSE scripts
 * that set state flags. Any unexpected element name throws FormatException.
 */
namespace BRINEMEX.Factory.Source
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using BRINEMEX.Factory.Builders;
    using BRINEMEX.Factory.Objects;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Utilities;

    public static class TocParser
    {
        private const string xmlRoot = "Root";
        private const string xmlItem = "Item";
        private const string xmlLabel = "Label";
        private const string xmlTooltip = "Tooltip";
        private const string xmlPages = "Pages";
        private const string xmlPage = "Page";
        private const string xmlExpressions = "Expressions";
        private const string xmlExpression = "Expression";
        private const string attType = "type";
        private const string attSubscribe = "subscribe";
        private const string attID = "id";
        private const string attOccurs = "maxoccurs";
        private const string attLang = "lang";
        private const string attPath = "path";
        private const string attInclude = "include";
        private const string attExclude = "exclude";

        // Translate the collection of ITocItems to TocIndexBuilders
        // ready for pairing

        #region Global Delcarations

        public static IEnumerable<ITocItem> BuildToc(IDictionary<string, ITocIndexBuilder> tocIndex, XElement xml)
        {
            // A holding root with no identifier; only its Children are returned, so it never
            // appears in the result.
            TocLive root = new TocLive(null, TocType.Headings, 0, null, null, null);

            // The comparison uses XName, so a Root element in an XML namespace also fails this
            // check.
            if (xml.Name != xmlRoot) throw new FormatException("Root element expected:");

            // No context is passed here, so ResourceParser receives null for labels and tooltips
            // reached through BuildToc.
            RecurseTocXml(tocIndex, root, xml);

            // Return first level toc children
            return root.Children;
        }

        public static void RecurseTocXml(IDictionary<string, ITocIndexBuilder> tocIndex, ITocLive parent, XElement xml, IFactoryContext context = null)
        {
            foreach (var c in xml.Elements())
            {
                // Every child of the container must be an Item element; text nodes are not
                // returned by Elements, so they are not affected.
                if (c.Name != xmlItem) throw new FormatException("Unknown tocSkeleton element: " + c.Name);

                string id = XmlFormatter.StringValue(c.Attribute(attID));
                // An Item without an id is skipped entirely: no node, no pages, labels or tooltips
                // are recorded.
                if (id != null)
                {
                    TocType type = EnumFormatter.TocEnum(XmlFormatter.StringValue(c.Attribute(attType)));
                    short? occurs = XmlFormatter.ShortValue(c.Attribute(attOccurs));

                    // Occurs is kept only for Article and Heading; for example, maxoccurs="5" on
                    // any other type becomes null in both the identifier and the node.
                    if (type != TocType.Article && type != TocType.Heading) occurs = null;

                    TocLive toc = new TocLive(
                        IDT.FromSingle(IdentifierType.Hypercube, PartType.TocItem, PartKey.Undefined, id, occurs),
                        type, 0, occurs, null, BuildExpressions(c.Element(xmlExpressions)));

                    ITocIndexBuilder titem;
                    // Builders are shared per id, so a repeated id, or a dictionary reused across
                    // calls, accumulates pages, labels and tooltips in one builder, while each
                    // occurrence still gets its own TocLive node.
                    if (tocIndex.ContainsKey(id))
                        titem = tocIndex[id];
                    else
                    {
                        titem = new TocIndexBuilder(id);
                        tocIndex.Add(id, titem);
                    }

                    var pages = c.Element(xmlPages);

                    // A Pages element is required even if it is empty; without one the item throws
                    // before its node is added, although its builder has already been put in the
                    // dictionary.
                    if (pages == null) throw new FormatException();

                    foreach (var cp in pages.Elements())
                    {
                        // Every child of Pages must be a Page element.
                        if (cp.Name != xmlPage) throw new FormatException();

                        string path = XmlFormatter.StringValue(cp.Attribute(attPath));
                        IRelevance relevance = XmlFormatter.RelevanceValue(cp.Attribute(attInclude), cp.Attribute(attExclude));
                        titem.AddPage(new PageLink(path, relevance));
                    }

                    // The node is attached only after all its pages have been registered.
                    parent.AddChild(toc);

                    # region Labels

                    foreach (var ctl in c.Elements(xmlLabel))
                    {
                        // The lang attribute is required and must be a LanguageEnum name; a
                        // missing or unknown value throws.
                        Infrastructure.Enums.LanguageEnum lang = (Infrastructure.Enums.LanguageEnum)Enum.Parse(typeof(Infrastructure.Enums.LanguageEnum), ctl.Attribute(attLang).Value);
                        // Label text goes through ResourceParser.ProcessString with the supplied
                        // context before it is stored for that language.
                        titem.AddLabel(lang, ResourceParser.ProcessString(ctl.Value, context));
                    }

                    #endregion Labels

                    #region Tooltips

                    foreach (var ctt in c.Elements(xmlTooltip))
                    {
                        Infrastructure.Enums.LanguageEnum lang = (Infrastructure.Enums.LanguageEnum)Enum.Parse(typeof(Infrastructure.Enums.LanguageEnum), ctt.Attribute(attLang).Value);
                        titem.AddTooltip(lang, ResourceParser.ProcessString(ctt.Value, context));
                    }

                    #endregion Tooltips
                }
            }
        }

        #endregion

        #region Expressions

        private static IEnumerable<IExpression> BuildExpressions(XElement container)
        {
            // A missing Expressions element gives an empty expression list.
            if (container == null) return Enumerable.Empty<IExpression>();
            return BuildExpressions(container.Elements());
        }

        private static IEnumerable<IExpression> BuildExpressions(IEnumerable<XElement> collection)
        {
            if (!collection.Any())
            {
                return Enumerable.Empty<IExpression>();
            }

            List<IExpression> Collection = new List<IExpression>();

            foreach (var e in collection)
            {
                // Every child of Expressions must be an Expression element.
                if (e.Name != xmlExpression) throw new FormatException();

                string expression = e.Value;

                // The type attribute selects a case-sensitive wrapper; only one value can match.
                // For example, type="visibility" with text "A > 1" becomes "IF(A > 1) {
                // SET(@.IsVisible, true); } ELSE { SET(@.IsVisible, false); }", while "relevance"
                // sets IsRelevant, IsVisible and IsEnabled together. Any other type, or none,
                // leaves the text unchanged.
                if (e.Attribute(attType) != null && e.Attribute(attType).Value == "relevance")
                {
                    expression = "IF(" + expression + ") { SET(@.IsRelevant, true); SET(@.IsVisible, true); SET(@.IsEnabled, true); } ELSE { SET(@.IsRelevant, false); SET(@.IsVisible, false); SET(@.IsEnabled, false); }";
                }

                if (e.Attribute(attType) != null && e.Attribute(attType).Value == "visibility")
                {
                    expression = "IF(" + expression + ") { SET(@.IsVisible, true); } ELSE { SET(@.IsVisible, false);  }";
                }

                if (e.Attribute(attType) != null && e.Attribute(attType).Value == "removed")
                {
                    expression = "IF(" + expression + ") { SET(@.IsRemoved, true); } ELSE { SET(@.IsRemoved, false);  }";
                }

                if (e.Attribute(attType) != null && e.Attribute(attType).Value == "enabled")
                {
                    expression = "IF(" + expression + ") { SET(@.IsEnabled, true); } ELSE { SET(@.IsEnabled, false);  }";
                }

                // The id comes from "id" and the subscribe flag from "subscribe", unlike the "ss"
                // attribute StructureParser reads.
                Collection.Add(ExpressionFactory.CreateExpression
                               (
                                   XmlFormatter.StringValue(e.Attribute(attID)),
                                   expression, XmlFormatter.BooleanTrueValue(e.Attribute(attSubscribe))
                               )
                              );
            }

            return Collection;
        }

        #endregion
    }
}
