/*
 * Declares a read-only diagnostic report and a fluent builder for it. The builder gathers
 * diagnostics from several sources, applies language, applicant and descriptor selectors and three
 * formatting flags, then produces the report with Build.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Calc;

namespace BRINEMEX.Infrastructure.DDM
{
    public interface IDDMReport : IStructureLive, IStructureItem
    {
        bool CanCalc { get; }

        bool CanFile { get; }

        IEnumerable<IDisplayableDiagnostic> Diagnostics { get; }
    }

    public interface IDDMReportBuilder
    {
        IDDMReportBuilder SetLanguage(LanguageEnum lang);

        /// <summary>
        /// The selector maps a short applicant number to a string. Each setter returns an
        /// IDDMReportBuilder, so calls can be chained before Build.
        /// </summary>
        IDDMReportBuilder SetApplicantSelector(System.Func<short, string> applicantSelector);

        IDDMReportBuilder SetDescriptorSelector(System.Func<IDiagnostic, IDiagnosticDescriptor> descriptorSelector);

        IDDMReportBuilder AddDiagnostics(IEnumerable<IDiagnostic> diagnostics);

        IDDMReportBuilder AddDiagnostics(IEnumerable<IDisplayableDiagnostic> diagnostics);

        IDDMReportBuilder AddDiagnostics(IDDMReport diagnostics);

        IDDMReportBuilder AddDiagnostics(ICalcData calcData);

        /// <summary>
        /// Marked obsolete with no message or error flag, so callers of this overload get a
        /// compiler warning, not an error.
        /// </summary>
        [System.Obsolete]
        IDDMReportBuilder AddDiagnostics(IStructureItem item);

        IDDMReportBuilder AddDiagnostics(IEnumerable<ISimpleDiagnostic> diagnostics);

        bool MustIncludeMessageIdentifier { get; set; }

        bool MustIncludeDefaultSummary { get; set; }

        bool MustExpandFixLink { get; set; }

        IDDMReport Build();
    }
}
