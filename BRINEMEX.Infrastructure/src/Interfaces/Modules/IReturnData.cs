/*
 * Input bundle for ElectronicSubmission: applicant and plan IDs, a tax-return flag, globals,
 * pages, diagnostics, and a mutable dictionary of string buffers.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.Infrastructure.Interfaces.Modules
{
    public interface IReturnData
    {
        short ApplicantID { get; }
        short PlanID { get; }
        bool HasTaxReturn { get; }
        IEnumerable<IGlobalValue> GetGlobals { get; }
        IEnumerable<IPage> GetPages { get; }
        IEnumerable<IDiagnostic> GetDiags { get; }
        Dictionary<string, string> Buffers { get; }
    }
}
