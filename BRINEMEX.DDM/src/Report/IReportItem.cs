using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.DDM.Report
{
    /// <summary>
    /// A line of a report: a structure item that also displays one diagnostic.
    /// </summary>
    internal interface IReportItem : IStructureLive, IDisplayableDiagnostic
    {
    }
}
