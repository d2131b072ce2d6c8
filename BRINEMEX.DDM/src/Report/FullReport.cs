/*
 * Gathers diagnostics into one flat list for a report without sections. Raw diagnostics are
 * wrapped as displayable ones, using the descriptor selector and the base report's language and
 * display flags, and then pass through the displayable overload, which is the only one that stores
 * anything. Another report's diagnostics are copied the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Calc;
using Enums = BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.DDM.Report
{
    /// <summary>
    /// Full (normalized) report: every displayable diagnostic in the order it was added, with no
    /// sections; CanCalc and CanFile come from the base status step.
    /// </summary>
    internal class FullReport : BaseReport
    {
        private readonly List<IDisplayableDiagnostic> _Diagnostics = new List<IDisplayableDiagnostic>();

        internal FullReport(IDDMReportContext ddmContext)
            : base(ddmContext?.Language ?? Enums.LanguageEnum.none)
        {
            SetDescriptorSelector(null);
        }

        public override IEnumerable<IDisplayableDiagnostic> Diagnostics => _Diagnostics;

        public override IEnumerable<IStructureItem> Children => Enumerable.Empty<IStructureItem>();

        public override IDDMReportBuilder AddDiagnostics(IEnumerable<IDiagnostic> diagnostics)
        {
            // A null sequence adds nothing. The Select is lazy, so each diagnostic is wrapped only
            // as AddRange enumerates it, and a null wrapper is dropped by the Where in the other
            // overload.
            if (diagnostics != null)
                AddDiagnostics(diagnostics.Select(x => DisplayableDiagnostic.Create(x, DescriptorSelector(x), Language, MustIncludeMessageIdentifier, MustIncludeDefaultSummary, MustExpandFixLink)));
            return this;
        }

        public override IDDMReportBuilder AddDiagnostics(IEnumerable<IDisplayableDiagnostic> diagnostics)
        {
            if (diagnostics != null)
                _Diagnostics.AddRange(diagnostics.Where(x => x != null));
            return this;
        }

        public override IDDMReportBuilder AddDiagnostics(IDDMReport report)
        {
            // A null report passes null on, so nothing is added and the builder is still returned.
            return AddDiagnostics(report?.Diagnostics);
        }

        /// <summary>
        /// These two overloads throw because this report has no sections to hold structure items or
        /// calculation data.
        /// </summary>
        public override IDDMReportBuilder AddDiagnostics(IStructureItem item) => throw new NotSupportedException();

        public override IDDMReportBuilder AddDiagnostics(ICalcData calcData) => throw new NotSupportedException();
    }
}
