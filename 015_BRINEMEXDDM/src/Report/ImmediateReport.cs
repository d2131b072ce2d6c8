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
    /// Flat report: the displayable diagnostics in the order they were added, with no sections;
    /// CanCalc and CanFile come from the base status step.
    /// </summary>
    internal class ImmediateReport : BaseReport
    {
        private readonly List<IDisplayableDiagnostic> _Diagnostics = new List<IDisplayableDiagnostic>();

        internal ImmediateReport(IDDMReportContext ddmContext)
            : base(ddmContext?.Language ?? Enums.LanguageEnum.none)
        {
            SetApplicantSelector(null);
            SetDescriptorSelector(null);
        }

        public override IEnumerable<IDisplayableDiagnostic> Diagnostics => _Diagnostics;

        public override IEnumerable<IStructureItem> Children => Enumerable.Empty<IStructureItem>();

        public override IDDMReportBuilder AddDiagnostics(IEnumerable<IDiagnostic> diagnostics)
        {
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
            return AddDiagnostics(report?.Diagnostics);
        }

        public override IDDMReportBuilder AddDiagnostics(IStructureItem item) => throw new NotSupportedException();

        public override IDDMReportBuilder AddDiagnostics(ICalcData calcData) => throw new NotSupportedException();
    }
}
