/*
 * Maps the XML namespaces of tax data documents to the tax years they cover, and names the root
 * and year-end elements that the loader searches for.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure.Collections;

namespace Modules.T2.Conversions.AFR
{
    internal static class AFRSpec
    {
        public const string RootElement = "CorporationTaxDataItem";

        public const string YearEndElement = "TaxYearEndYearMonthDay";

        /// <summary>
        /// Map from namespace to year
        /// </summary>
        static readonly ILookup<string, short> Spec =
            new TupleList<short, string>
            {
                {2018, "http://www.cra-arc.gc.ca/xmlns/tdd/2-1-0"},
                {2019, "http://www.cra-arc.gc.ca/xmlns/tdd/2-1-0"},
                {2020, "http://www.cra-arc.gc.ca/xmlns/tdd/2-1-0"},
                {2021, "http://www.cra-arc.gc.ca/xmlns/tdd/2-1-0"},
                {2022, "http://www.cra-arc.gc.ca/xmlns/tdd/2-1-0"},
                {2023, "http://www.cra-arc.gc.ca/xmlns/tdd/2-1-0"},
            }.ToLookup(x => x.Item2, x => x.Item1);

        public static IEnumerable<string> SupportedNamespaces => Spec.Select(s => s.Key);

        public static IEnumerable<short> SupportedYears =>
            Spec
                .SelectMany(s => s)
                .Distinct()
                .OrderBy(s => s);

        /// <summary>
        /// 2023 with the current table.
        /// </summary>
        public static short MaxSupportedYear => SupportedYears.Max();

        /// <summary>
        /// For 2020, picks the group holding that year with the highest maximum year and returns
        /// its key, or null when no group contains the year.
        /// </summary>
        public static string GetNamespace(short year) =>
            Spec
                .Where(g => g.Contains(year))
                .OrderByDescending(g => g.Max())
                .FirstOrDefault()
                ?.Key;

        /// <summary>
        /// Unknown namespaces give an empty group, and the cast to short? makes FirstOrDefault
        /// return null rather than 0. The known namespace gives its highest year, 2023.
        /// </summary>
        public static short? GetYear(string ns) =>
            Spec[ns]
                .OrderByDescending(s => s)
                .Cast<short?>()
                .FirstOrDefault();
    }
}
