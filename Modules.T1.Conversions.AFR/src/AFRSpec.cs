/*
 * Maps each AFR XML namespace to the tax year it belongs to and derives the importable years from
 * that table. After ToDictionary the table is keyed by namespace, so GetYear can identify a file's
 * year from its namespace, while SupportedYears drops years below MinSupportedYear.
 */
namespace Modules.T1.Conversions.AFR
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BRINEMEX.Infrastructure.Collections;

    /// <summary>
    /// AFR specification.
    /// </summary>
    internal static class AFRSpec
    {
        internal const string PRORootName = "EFileIndividualIncomeTaxDataItem";

        internal const string RootName = "IndividualIncomeTaxDataItem";

        public const int MaxT5008Slips = 500;

        public const short MinSupportedYear = 2016;

        /// <summary>
        /// A duplicate namespace would make ToDictionary throw during type initialization.
        /// </summary>
        private static readonly IDictionary<string, short> Spec = new TupleList<short, string>
        {
            { 2015, "http://www.cra-arc.gc.ca/xmlns/tdd/2-0-0" },
            { 2016, "http://www.cra-arc.gc.ca/xmlns/tdd/2-1-0" },
            { 2017, "http://www.cra-arc.gc.ca/xmlns/tdd/2-2-0" },
            { 2018, "http://www.cra-arc.gc.ca/xmlns/tdd/2-3-0" },
            { 2019, "http://www.cra-arc.gc.ca/xmlns/tdd/2-4-0" },
            { 2020, "http://www.cra-arc.gc.ca/xmlns/tdd/2-5-0" },
            { 2021, "http://www.cra-arc.gc.ca/xmlns/tdd/2-6-0" },
            { 2022, "http://www.cra-arc.gc.ca/xmlns/tdd/2-7-0" },
            { 2023, "http://www.cra-arc.gc.ca/xmlns/tdd/2-8-0" },
            { 2024, "http://www.cra-arc.gc.ca/xmlns/tdd/2-9-2" },
            { 2025, "http://www.cra-arc.gc.ca/xmlns/tdd/2-10-1" }
        }.ToDictionary(x => x.Item2, x => x.Item1);

        /// <summary>
        /// With the table as it stands this yields 2016 through 2025 in ascending order; 2015 is
        /// reachable only through GetYear.
        /// </summary>
        public static IEnumerable<short> SupportedYears => Spec.Values.Where(y => y >= MinSupportedYear).OrderBy(x => x);

        /// <summary>
        /// An unknown namespace returns null rather than throwing.
        /// </summary>
        public static short? GetYear(string ns) => Spec.TryGetValue(ns, out short value) ? value : new Nullable<short>();
    }
}
