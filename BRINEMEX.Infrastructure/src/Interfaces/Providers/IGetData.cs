using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// Read access to the data in a filing, chosen by IDataRequest.
    /// </summary>
    public interface IGetData
    {
        /// <summary>
        /// Gets the FilingData from the request without the PlanData
        /// </summary>
        IFilingData GetFiling(IDataRequest request);

        /// <summary>
        /// Gets an applicant from the request
        /// </summary>
        IApplicantData GetApplicant(IDataRequest request);

        /// <summary>
        /// Gets all applicants in the file in the same order they appear in the XML
        /// </summary>
        IEnumerable<IApplicantData> GetApplicants(IDataRequest request);

        /// <summary>
        /// Gets the first plan from the request
        /// </summary>
        IPlanData GetPlan(IDataRequest request);

        /// <summary>
        /// Gets all the plans in the file in the same order they appear in the XML
        /// </summary>
        IEnumerable<IPlanData> GetPlans(IDataRequest request);


        /// <summary>
        /// Obtains the list of data that constructed for the request
        /// </summary>
        IEnumerable<IStructureData> GetPlanData(IDataRequest request);

        /// <summary>
        /// Returns information about system modifications to the return
        /// </summary>
        IEnumerable<IEventData> GetEvents(IDataRequest request);

        /// <summary>
        /// Get the data from a specific snapshost
        /// </summary>
        ISnapshotData GetSnapshot(IDataRequest request, System.Guid snapshotID);

        /// <summary>
        /// Retrieves the snapshot data available for the specified request.
        /// This data is populated only if the file has snapshots and they are requested.
        /// </summary>
        /// <param name="request">Request object</param>
        IEnumerable<ISnapshotData> GetSnapshots(IDataRequest request);
    }
}
