/*
 * Provides a single shared descriptor with no tags, type None and no text, returned by the default
 * descriptor selector.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.DDM.Report
{
    class DescriptorNull : IDiagnosticDescriptor
    {
        /// <summary>
        /// The private constructor keeps Null as the only instance.
        /// </summary>
        private DescriptorNull() { }

        internal static IDiagnosticDescriptor Null { get { return _Null; } }
        private static readonly IDiagnosticDescriptor _Null = new DescriptorNull();

        /// <summary>
        /// The three text properties, and DescriptorNotFound.Details, all return this one instance,
        /// so an entry added through any of them appears in all of them.
        /// </summary>
        private static readonly IDictionary<LanguageEnum, string> _EmptyDictionary = new Dictionary<LanguageEnum, string>();

        public string ID { get { return "Null"; } }

        public DiagnosticType Type { get { return DiagnosticType.None; } }
        public IEnumerable<string> Tags { get { return Enumerable.Empty<string>(); } }

        public IDictionary<LanguageEnum, string> Titles { get { return _EmptyDictionary; } }
        public IDictionary<LanguageEnum, string> Summaries { get { return _EmptyDictionary; } }
        public IDictionary<LanguageEnum, string> Details { get { return _EmptyDictionary; } }
    }
}
