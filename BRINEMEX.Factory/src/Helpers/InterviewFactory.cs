/*
 * Turns a library store's structure items into interview pages in two languages, then derives a
 * table of contents and a toc lookup from those pages, and returns a new store that holds them
 * next to the source store's other members. BuildPageIndex builds every page twice through
 * BuildPages, once with the original keyword dictionary and once with the translated one, and
 * pairs the results by position. BuildPage and AppendLayout drive an InterviewBuilder through
 * nested sections and fieldsets while the IFactoryContext tracks the open group and the page name,
 * so each open call is matched by its close in reverse order. Binding problems found by the checks
 * are reported through ExceptionReporter and the build goes on.
 */
namespace BRINEMEX.Factory.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BRINEMEX.Factory.Builders;
    using BRINEMEX.Factory.Source.Shared;
    using BRINEMEX.Factory.Objects;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Infrastructure.Keywords;
    using BRINEMEX.Utilities;

    public static class InterviewFactory
    {
        /// <summary>
        /// The three builders run in this order because the toc is numbered from the page index and
        /// the toc index looks pages up by the toc keys; every other member of the new store is
        /// assigned from the given store.
        /// </summary>
        public static ILibraryStore OverrideStore(ILibraryStore store, TaxTypeEnum type, Int16 year)
        {
            var pages = BuildPageIndex(store.AllStructure, type, year);

            var toc = BuildToc(pages);

            var tocIndex = BuildTocIndex(toc, pages);

            var answerStore = new SimpleLibraryStore(type, year)
            {
                PageIndex = pages,
                AllToc = toc,
                TocIndex = tocIndex,
                AllGlobals = store.AllGlobals,
                AllStructure = store.AllStructure,
                DataRules = store.DataRules,
                DiagnosticAnalyzer = store.DiagnosticAnalyzer,
                DiagnosticDescriptors = store.DiagnosticDescriptors,
                HelpObjects = store.HelpObjects,
                KeywordDictionary = store.KeywordDictionary,
                ReversePageLookup = store.ReversePageLookup,
                RuleSets = store.RuleSets,
                SensitiveKeywords = store.SensitiveKeywords,
                ServiceObjects = store.ServiceObjects,
                VarsIndex = store.VarsIndex
            };

            // The check runs after the new store is built, so an empty page index throws a
            // FormatException and that store is discarded.
            if (!pages.Any())
            {
                throw new FormatException();
            }

            return answerStore;
        }

        /// <summary>
        /// Both passes share one StructureLive template and read the same source, and the number of
        /// pages BuildPages yields depends only on the source, so the two lists have the same
        /// count. Keys are 1-based: i is incremented inside the ElementAt call before it becomes
        /// the key, so with three pages element 0 of each list is stored under "1" and element 2
        /// under "3".
        /// </summary>
        public static IDictionary<String, IPageIndex> BuildPageIndex(IEnumerable<IStructureItem> source, TaxTypeEnum type, Int16 year)
        {
            var template = new StructureLive();
            var context = new FactoryContext(KeywordDictionaryFactory.LoadAll(new TaxContext(type, year, LanguageEnum.Original)), template);

            var englishpages = BuildPages(source, context);

            // build translated pages
            context = new FactoryContext(KeywordDictionaryFactory.LoadAll(new TaxContext(type, year, LanguageEnum.Translated)), template);
            var translatedpages = BuildPages(source, context);

            var index = new Dictionary<String, IPageIndex>();

            var i = 0;
            foreach (var englishpage in englishpages)
            {
                var dict = new Dictionary<LanguageEnum, ILayoutSection>();

                dict.Add(LanguageEnum.Original, englishpage);
                dict.Add(LanguageEnum.Translated, translatedpages.ElementAt(i++));

                index.Add(i.ToString(), new PageIndex(null, dict, false));
            }

            return index;
        }

        public static IEnumerable<ITocItem> BuildToc(IDictionary<String, IPageIndex> source)
        {
            var lst = new List<ITocItem>();

            Int16 index = 0;

            // Items are numbered in the order the dictionary enumerates its entries, sharing one
            // counter passed by reference; CreateToc pre-increments it, so the first item gets 1
            // and the second gets 2.
            foreach (KeyValuePair<String, IPageIndex> kvp in source)
            {
                lst.Add(CreateToc(kvp.Key, kvp.Value, ref index));

            }

            return lst;
        }

        private static ITocItem CreateToc(String name, IPageIndex source, ref Int16 index)
        {
            // The page key becomes the X part of the toc ID, which AppendTocIndex later prints
            // back to find the page.
            var id = IDT.FromSingle(IdentifierType.Index, PartType.X, PartKey.X, name);
            TocType type = TocType.GroupTable;

            return new TocItem(
                id,
                type,
                ++index,
                null,
                null,
                null);
        }

        public static IDictionary<String, ITocIndex> BuildTocIndex(IEnumerable<ITocItem> source, IDictionary<String, IPageIndex> pages)
        {

            var dictionary = new Dictionary<String, ITocIndex>();
            AppendTocIndex(dictionary, source, pages);
            return dictionary;
        }

        private static void AppendTocIndex(IDictionary<string, ITocIndex> dictionary, IEnumerable<ITocItem> source, IDictionary<string, IPageIndex> pages)
        {
            // An item without an X part is skipped together with its whole subtree, because the
            // recursion into children sits inside the X-part branch.
            foreach (var item in source)
            {
                if (IDT.HasPart(item.ID, PartKey.X))
                {
                    var str = IDT.PrintVal(item.ID, PartKey.X);

                    var page = pages.ContainsKey(str) ? pages[str] : null;

                    // A key missing from the page index is reported and that item and its children
                    // are skipped instead of stopping the build.
                    if (page == null)
                    {
                        ExceptionReporter.ReportException(2, new XiglBindingException("Page " + str + " could not be found in the index while creating the toc:"), true);
                        continue;
                    }

                    var links = new List<IPageLink>();
                    links.Add(new PageLink(str, EmptyRLC.Instance));

                    var values = new Dictionary<LanguageEnum, string>();
                    values.Add(LanguageEnum.Original, str);
                    values.Add(LanguageEnum.Translated, str);

                    var keywords = new Dictionary<LanguageEnum, string>();

                    // Dictionary.Add throws ArgumentException if two toc items print to the same
                    // key, so keys must be unique across the whole tree. Both language values are
                    // the page key, and the keyword map stays empty.
                    dictionary.Add(str, new TocIndex(str, page.Identifiers, links, values, keywords));

                    if (item.Children.Any())
                    {
                        AppendTocIndex(dictionary, item.Children, pages);
                    }
                }
            }
        }

        /// <summary>
        /// The first page is a combined page named "Ident" that holds every item without a Y part;
        /// each Y-part item then gets a page of its own, in source order. For items a (no Y), b
        /// (Y), c (no Y), d (Y) the result is Ident{a, c}, b, d.
        /// </summary>
        public static IEnumerable<ILayoutSection> BuildPages(IEnumerable<IStructureItem> source, IFactoryContext context)
        {
            var pages = new List<ILayoutSection>();

            pages.Add(BuildPage("Ident", source.Where(q => !IDT.HasPart(q.ID, PartKey.Y)), context));

            foreach (var item in source.Where(q => IDT.HasPart(q.ID, PartKey.Y)))
            {
                pages.Add(BuildPage(item, context));
            }

            return pages;
        }

        public static ILayoutSection BuildPage(String name, IEnumerable<IStructureItem> source, IFactoryContext context)
        {
            var formBuilder = new InterviewBuilder();

            formBuilder.OpenSection();
            formBuilder.AddClass(LayoutStyle.Section);
            formBuilder.AddClass(LayoutStyle.Navigate);
            formBuilder.AddContent(name);
            formBuilder.AddClass(LayoutStyle.Icon);

            // PageName is set before any item is laid out, so binding reports raised inside
            // AppendLayout name this page.
            context.PageName = name;

            formBuilder.OpenSection();

            foreach (var item in source)
            {
                var section = formBuilder.Pointer;
                var group = context.Current;
                try
                {
                    AppendLayout(formBuilder, item, context);
                }
                catch (Exception)
                {
                    // The sections and groups the item left open are closed, so later items are
                    // laid out and checked where they belong.
                    while (formBuilder.Pointer != section)
                    {
                        formBuilder.CloseSection();
                    }

                    while (context.Current != group)
                    {
                        context.CloseGroup(context.Current);
                    }

                    ExceptionReporter.ReportException(2, new XiglBindingException("Item " + IDT.Print(item.ID) + " could not be create on page:" + context.PageName), true);
                }
            }

            // These two closes match the two OpenSection calls at the top, inner one first.
            formBuilder.CloseSection();

            formBuilder.CloseSection();

            return formBuilder.Complete();
        }

        /// <summary>
        /// Unlike the named overload, this opens no wrapping sections and catches nothing, so an
        /// exception from AppendLayout leaves BuildPages. The title is the help summary of the
        /// keyword found by the numeric Z part, or "na" when there is no Z part, no keyword or no
        /// help.
        /// </summary>
        public static ILayoutSection BuildPage(IStructureItem source, IFactoryContext context)
        {
            var formBuilder = new InterviewBuilder();

            var definition = IDT.HasPart(source.ID, PartKey.Z) ? context.VR.DefaultDictionary.GetKeyword((int)IDT.GetVal(source.ID, PartKey.Z)) : null;
            var name = definition != null && definition.Help != null ? definition.Help.Summary : "na";

            formBuilder.AddContent(name);

            context.PageName = name;

            AppendLayout(formBuilder, source, context);

            return formBuilder.Complete();
        }

        private static void AppendLayout(InterviewBuilder builder, IStructureItem source, IFactoryContext context)
        {
            // Inside an open group, a Z-part item that matches none of that group's children is
            // reported, then laid out anyway.
            if ((context.CurrentGroup != null) && IDT.HasPart(source.ID, PartKey.Z) && !context.CurrentGroup.Children.Any(q => IDT.CompareParts(q.ID, source.ID)))
            {
                ExceptionReporter.ReportException(2, new XiglBindingException("Group " + IDT.Print(source.ID) + " not present in " + IDT.Print(context.CurrentGroup.ID) + " on page:" + context.PageName), true);
            }

            if (source.Children.Any())
            {
                builder.OpenSection(source.ID, source.MaxOccurs);
                builder.AddClass(LayoutStyle.Section);
                builder.AddClass(LayoutStyle.Detail);
                builder.AddClass(LayoutStyle.GroupHeader);
                builder.AddClass(LayoutStyle.Row);

                // The group is opened before any child is laid out, so the recursive calls see it
                // as the open group when they run the membership check.
                context.OpenGroup(source.ID);

                // The first child goes straight into the header section and the rest go into a
                // nested FixedXs3 section, so a group with one child gets an empty nested section.
                AppendLayout(builder, source.Children.First(), context);

                builder.OpenSection();
                builder.AddClass(LayoutStyle.FixedXs3);

                foreach (var child in source.Children.Skip(1))
                {
                    AppendLayout(builder, child, context);
                }

                builder.CloseSection();

                builder.CloseSection();

                context.CloseGroup(source.ID);
            }
            else
            {
                // A leaf becomes a fieldset: the keyword, when found, gives the meta name, the
                // label and any boxes, and each value item then adds its input before the fieldset
                // closes.
                builder.OpenFieldset(source.ID, source.MaxOccurs);

                var definition = IDT.HasPart(source.ID, PartKey.Z) ? context.VR.DefaultDictionary.GetKeyword((int)IDT.GetVal(source.ID, PartKey.Z)) : null;

                if (definition != null)
                {
                    builder.AddMeta(MetaEnum.MetaName, definition.Name);

                    if ((definition.Help != null) && !String.IsNullOrEmpty(definition.Help.Summary))
                    {
                        builder.AddLabel(definition.Help.Summary);

                        // pos1 > 0, not >= 0, so a marker at the very start of the summary is
                        // ignored. For "Wages [FED12]", pos1 is 6, pos2 is 12, and the box text is
                        // Substring(10, 2), "12", everything up to the closing bracket.
                        int pos1 = definition.Help.Summary.IndexOf("[FED");
                        if (pos1 > 0)
                        {
                            int pos2 = definition.Help.Summary.IndexOf(']', pos1);
                            // A marker with no closing bracket after it adds no box.
                            if (pos2 > 0)
                            {
                                var fed = definition.Help.Summary.Substring(pos1 + 4, (pos2 - pos1) - 4);
                                builder.AddBox(fed, "BoxFED");
                            }
                        }

                        // The Q marker is searched from the start of the summary again, apart from
                        // the FED marker, so one summary can add both boxes. An empty marker such
                        // as "Tax <Q>" still adds a box, with empty text.
                        pos1 = definition.Help.Summary.IndexOf("<Q");
                        if (pos1 > 0)
                        {
                            int pos2 = definition.Help.Summary.IndexOf('>', pos1);
                            // Same rule as the bracket marker: for "Tax <Q12>", pos1 is 4 and the
                            // box text is "12".
                            if (pos2 > 0)
                            {
                                var qc = definition.Help.Summary.Substring(pos1 + 2, (pos2 - pos1) - 2);
                                builder.AddBox(qc, "BoxQC");
                            }
                        }
                    }
                }

                foreach (var val in source.Values)
                {
                    AppendInput(builder, val, context, definition);
                }

                builder.CloseFieldset();
            }

        }

        /// <summary>
        /// Type X adds nothing. The first switch picks between a display item built from
        /// ObjectString and a real input with its type and validation rules; the second adds
        /// options for the select types.
        /// </summary>
        private static void AppendInput(InterviewBuilder builder, IValueItem source, IFactoryContext context, IKeywordDefinition definition)
        {
            if (source.Input == InputType.X)
            {
                return;
            }

            switch (source.Input)
            {
                case InputType.Y:
                case InputType.Z:
                case InputType.AA:
                case InputType.BB:
                case InputType.CC:
                    builder.AddItem(source.Input, source.ObjectString, null);
                    break;
                default:
                    builder.AddInput(source.ID, source.ID);

                    builder.FieldInput.SetInputType(source.Input);

                    foreach (var v in source.Validation)
                    {
                        builder.FieldInput.SetValidation(v.Type, v.Value, v.DescriptorID, null);
                    }
                    break;
            }

            switch (source.Input)
            {
                // Case labels cannot repeat, so the select types took the default branch above and
                // AddInput has already run before FieldInput.Options is used.
                case InputType.SELECTEXCLUDING:
                case InputType.SELECT:
                case InputType.SELECTINCLUDING:

                    if (definition != null && definition.EnumSet != null)
                    {
                        foreach (var option in definition.EnumSet.EnumSetOptions)
                        {
                            // An option without text shows its value as a string; with no enum set
                            // on the keyword no options are added here.
                            builder.FieldInput.Options.Add(new EnumOption(option.Value, option.Text ?? option.Value.ToString(), null));
                        }
                    }

                    break;

                default:
                    break;
            }
        }
    }
}
