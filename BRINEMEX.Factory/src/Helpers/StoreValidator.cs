/*
 * Checks a library store for duplicate identifiers, missing layouts and blank labels, and reports
 * every problem to ExceptionReporter instead of throwing. ValidateStore runs five passes in a
 * fixed order: globals, structure, table-of-contents items, pages, then the toc index. Each pass
 * can also be called on its own. Duplicates are reported as errors at level 1 and missing content
 * as warnings at level 5; the two private helpers differ only in the flag they pass to
 * ExceptionReporter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities;
namespace BRINEMEX.Factory.Helpers
{
    public static class StoreValidator
    {
        /// <summary>
        /// Validates an entire data store. This method will not stop on first exception and will report all possible mistakes in the ExceptionReporter class located in BRINEMEX.Utilities.
        /// </summary>
        public static void ValidateStore(ILibraryStore store)
        {
            ValidateGlobals(store.AllGlobals);
            ValidateStructure(store.AllStructure);
            ValidateItems(store.AllToc);
            ValidatePages(store.PageIndex);
            ValidateIndex(store.TocIndex.Values);
        }
        private static void On_Exception(string message, int level)
        {
            ExceptionReporter.ReportException(level, new Exception(message), false);
        }
        private static void On_Warning(string message, int level)
        {
            ExceptionReporter.ReportException(level, new Exception(message), true);
        }
        /// <summary>
        /// Compares each global with every other by key, which is quadratic. Every item that shares
        /// a key is reported once, so two globals with the same key give two reports and three give
        /// three. The reference check keeps an item from matching itself.
        /// </summary>
        public static void ValidateGlobals(IEnumerable<IGlobalItem> globals)
        {
            foreach (var item in globals)
            {
                if (globals.Any(q => q.Key == item.Key && q != item))
                {
                    On_Exception("Duplicate global variable: " + item.Key, 1);
                }
            }
        }
        /// <summary>
        /// Duplicates are found only among siblings, because the recursion passes just the
        /// children. An ID repeated at two different depths is therefore not reported.
        /// </summary>
        public static void ValidateStructure(IEnumerable<IStructureItem> structure)
        {
            foreach (var item in structure)
            {
                if (structure.Any(q => q.ID.Compare(item.ID) && q != item))
                {
                    On_Exception("Duplicate structure identifier: " + item.ID.Print(),1);
                }
                if (item.Children.Any())
                {
                    ValidateStructure(item.Children);
                }
            }
        }
        public static void ValidateItems(IEnumerable<ITocItem> items)
        {
            foreach (var item in items)
            {
                if (items.Any(q => q.ID.Compare(item.ID) && q != item))
                {
                    On_Exception("Duplicate toc identifier: " + item.ID.Print(),1);
                }
                if (item.Children.Any())
                {
                    ValidateItems(item.Children);
                }
            }
        }
        /// <summary>
        /// Raises one warning for each non-null layout entry whose Layouts collection is empty, so
        /// one page key can be reported several times. Null entries are skipped.
        /// </summary>
        public static void ValidatePages(IEnumerable<KeyValuePair<string, IPageIndex>> pages)
        {
            foreach (var index in pages)
            {
                foreach (var layout in index.Value.Layouts.Values.Where(q => q != null))
                {
                    if (!layout.Layouts.Any())
                    {
                        On_Warning("Missing layouts on page index: " + index.Key,5);
                    }
                }
            }
        }
        public static void ValidateIndex(IEnumerable<ITocIndex> index)
        {
            foreach (var item in index)
            {
                foreach (var label in item.Labels)
                {
                    // Blank or whitespace labels count as missing, except for the _na language.
                    // Each blank label gives its own warning, so an item with two blank labels is
                    // reported twice.
                    if (String.IsNullOrWhiteSpace(label.Value) && label.Key != LanguageEnum._na)
                    {
                        On_Warning("Missing label on toc index: " + item.ID,5);
                    }
                }
            }
        }
    }
}
