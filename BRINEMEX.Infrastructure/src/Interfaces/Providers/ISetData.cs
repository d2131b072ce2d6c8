/*
 * Writes filing, applicant, plan, plan data, event and snapshot data for a request. Each setter
 * returns ISetData so calls can be chained, and the first three take a recurse flag that defaults
 * to false.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    public interface ISetData
    {
        ISetData SetFiling(IDataRequest request, IFilingData filing, bool recurse = false);

        ISetData SetApplicant(IDataRequest request, IApplicantData applicant, bool recurse = false);

        ISetData SetPlan(IDataRequest request, IPlanData plan, bool recurse = false);

        ISetData SetPlanData(IDataRequest request, IEnumerable<IStructureData> data);

        ISetData SetEvent(IDataRequest request, IEventData eventData);

        ISetData SetSnapshot(IDataRequest request, ISnapshotData snapshot);
    }
}
