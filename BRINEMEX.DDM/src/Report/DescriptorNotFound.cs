/*
 * Stands in for a descriptor that a lookup could not find. Titles are resolved once for every
 * language and shared by all instances, while each instance formats its own summaries with the
 * missing descriptor id.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.DDM.Report
{
    class DescriptorNotFound : IDiagnosticDescriptor
    {
        private static readonly IDictionary<LanguageEnum, string> _Titles = new Dictionary<LanguageEnum, string>();
        static DescriptorNotFound()
        {
            // Adds one entry per language except none, each resolved from the same resource key.
            foreach (var lang in System.Enum.GetValues(typeof(LanguageEnum)).OfType<LanguageEnum>().Where(x => x != LanguageEnum.none))
                _Titles[lang] = Resolver.Get("DDMStrings.ExceptionTitle");
        }

        private readonly IDictionary<LanguageEnum, string> _Summaries = new Dictionary<LanguageEnum, string>();

        internal DescriptorNotFound(DescriptorNotFoundException ex)
        {
            // Iterating the title keys makes the summaries cover exactly the same languages as the
            // titles.
            foreach (var lang in _Titles.Keys)
                _Summaries[lang] = string.Format(Resolver.Get("DDMStrings.DescriptorNotFoundSummary"), ex.DescriptorId);
        }

        public string ID { get { return "DS002"; } }

        public DiagnosticType Type { get { return DiagnosticType.None; } }

        public IEnumerable<string> Tags { get { yield return "system"; yield return "debug"; } }

        public IDictionary<LanguageEnum, string> Titles { get { return _Titles; } }
        public IDictionary<LanguageEnum, string> Summaries { get { return _Summaries; } }
        /// <summary>
        /// Reuses DescriptorNull's shared empty dictionary.
        /// </summary>
        public IDictionary<LanguageEnum, string> Details { get { return DescriptorNull.Null.Details; } }
    }
}
