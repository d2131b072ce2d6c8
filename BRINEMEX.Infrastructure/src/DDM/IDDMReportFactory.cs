/*
 * Gives a diagnostic analyzer for a data request, chosen by evaluation mode and report type.
 */
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.DDM
{
    public interface IDDMReportFactory
    {
        IDiagnosticAnalyzer GetDiagnosticAnalyzer(IDataRequest request, DDMEvaluationMode evalMode, DDMReportType reportType);
    }
}
