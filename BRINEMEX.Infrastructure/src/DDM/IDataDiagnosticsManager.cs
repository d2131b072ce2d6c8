/*
 * Acts as the main entry point for data diagnostics. Rules are parsed from XML into a builder,
 * compiled against a compilation context, and can be serialized back to XML. A request assembled
 * through RequestBuilder is evaluated into a diagnostic bag, and report builders format those
 * results for a report context. Descriptors and single diagnostics also round-trip through XML
 * readers and writers.
 */
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Provides the interface for accessing important data diagnostic functinoality.
    /// </summary>
    public interface IDataDiagnosticsManager
    {
        IDataRules BuildDefaultRules(ITaxContext context);

        string GetDefaultDescriptor(ValType valType, ValueValidationType validationType);

        IDataRulesBuilder ParseRules(XmlReader reader, IDDMCompilationContext context);

        IDataRules CompileRules(IDataRulesBuilder builder, IDDMCompilationContext context);

        void SerializeRules(XmlWriter writer, IDataRules rules);

        IDDMCompilationContextBuilder CompilationContextBuilder { get; }

        IDDMRequestBuilder RequestBuilder { get; }

        /// <summary>
        /// Reads the descriptors from the given Xml reader.
        /// </summary>
        IEnumerable<IDiagnosticDescriptor> ReadDescriptors(XmlReader reader);

        /// <summary>
        /// Serializes the specified collection of descriptors to the specified XmlWriter.
        /// </summary>
        void SerializeDescriptors(XmlWriter writer, IEnumerable<IDiagnosticDescriptor> descriptors);

        void SerializeDiagnostic(XmlWriter writer, IDiagnostic diagnostic);

        IDiagnostic DeserializeDiagnostic(XmlReader reader);

        IDiagnosticDescriptor NullDescriptor { get; }

        /// <summary>
        /// The cancellation token lets the caller stop a long evaluation.
        /// </summary>
        IDiagnosticBag Evaluate(IDDMRequest request, CancellationToken cancellationToken);

        IDDMReportBuilder GetReportBuilder(DDMReportType reportType, IDDMReportContext ddmContext);
    }

    public interface IDataRulesBuilder
    {
        /// <summary>
        /// Append takes another builder and returns a builder, so rules parsed from several readers
        /// can be chained before a single CompileRules call.
        /// </summary>
        IDataRulesBuilder Append(IDataRulesBuilder other);

        IDataRules CompileRules(IDDMCompilationContext context);
    }
}
