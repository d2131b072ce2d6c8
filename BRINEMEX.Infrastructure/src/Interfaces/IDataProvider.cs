namespace BRINEMEX.Infrastructure.Interfaces {
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// Data service provider interface.
    /// </summary>
    /// <remarks>
    /// Clients implement this interface to provide
    /// certain functionality unique to their 
    /// environment.
    /// </remarks>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface IDataProvider {
        /// <summary>
        /// Gets the filing.
        /// </summary>
        /// <returns>The filing.</returns>
        /// <param name="request">Request.</param>
        IFilingData GetFiling(IDataRequest request);

        /// <summary>
        /// Adds the filing.
        /// </summary>
        /// <returns>The filing.</returns>
        /// <param name="request">Request.</param>
        bool AddFiling(IDataRequest request);

        /// <summary>
        /// Updates the filing.
        /// </summary>
        /// <returns>The filing.</returns>
        /// <param name="request">Request.</param>
        /// <param name="data">Data.</param>
        bool UpdateFiling(IDataRequest request, IFilingData data);

        /// <summary>
        /// Deletes the filing.
        /// </summary>
        /// <returns>The filing.</returns>
        /// <param name="request">Request.</param>
        bool DeleteFiling(IDataRequest request);

        /// <summary>
        /// Gets the applicants from a filing.
        /// </summary>
        /// <returns>The applicants.</returns>
        /// <param name="request">Request.</param>
        IEnumerable<IApplicantData> GetApplicants(IDataRequest request);

        /// <summary>
        /// Gets the applicant from a filing.
        /// </summary>
        /// <returns>The applicant.</returns>
        /// <param name="request">Request.</param>
        IApplicantData GetApplicant(IDataRequest request);

        /// <summary>
        /// Adds the applicant to a filing.
        /// </summary>
        /// <returns>The applicant.</returns>
        /// <param name="request">Request.</param>
        bool AddApplicant(IDataRequest request);

        /// <summary>
        /// Updates the applicant on a filing.
        /// </summary>
        /// <returns>The applicant.</returns>
        /// <param name="request">Request.</param>
        /// <param name="data">Data.</param>
        bool UpdateApplicant(IDataRequest request, IApplicantData data);

        /// <summary>
        /// Deletes the applicant from a filing.
        /// </summary>
        /// <returns>The applicant.</returns>
        /// <param name="request">Request.</param>
        bool DeleteApplicant(IDataRequest request);

        /// <summary>
        /// Gets the plans for an applicant in a filing.
        /// </summary>
        /// <returns>The plans.</returns>
        /// <param name="request">Request.</param>
        IEnumerable<IPlanData> GetPlans(IDataRequest request);

        /// <summary>
        /// Gets the plan for an applicant in a filing.
        /// </summary>
        /// <returns>The plan.</returns>
        /// <param name="request">Request.</param>
        IPlanData GetPlan(IDataRequest request);

        /// <summary>
        /// Adds the plan to an applicant in a filing.
        /// </summary>
        /// <returns>The plan.</returns>
        /// <param name="request">Request.</param>
        bool AddPlan(IDataRequest request);

        /// <summary>
        /// Updates the plan for an applicant in a filing.
        /// </summary>
        /// <returns>The plan.</returns>
        /// <param name="request">Request.</param>
        /// <param name="data">Data.</param>
        bool UpdatePlan(IDataRequest request, IPlanData data);

        /// <summary>
        /// Deletes the plan for an applicant in a filing.
        /// </summary>
        /// <returns>The plan.</returns>
        /// <param name="request">Request.</param>
        bool DeletePlan(IDataRequest request);

        /// <summary>
        /// Gets the plan data.
        /// </summary>
        /// <returns>The plan data.</returns>
        /// <param name="request">Request.</param>
        IEnumerable<IStructureData> GetPlanData(IDataRequest request);

        /// <summary>
        /// Updates the plan's structure.
        /// </summary>
        /// <returns>The plan.</returns>
        /// <param name="request">Request.</param>
        /// <param name="data">Data.</param>
        bool UpdateData(IDataRequest request, IEnumerable<IStructureItem> data);

        /// <summary>
        /// Get the applicant's events.
        /// </summary>
        /// <returns>The applicant events.</returns>
        /// <param name="request">Request.</param>
        IEnumerable<IEventData> GetEvents(IDataRequest request);

        /// <summary>
        /// Adds the applicant event.
        /// </summary>
        /// <returns>The applicant event.</returns>
        /// <param name="request">Request.</param>
        /// <param name="data">Data.</param>
        bool AddEvent(IDataRequest request, IEventData data);

        /// <summary>
        /// Gets the snapshots.
        /// </summary>
        /// <returns>The snapshots.</returns>
        /// <param name="request">Request.</param>
        IEnumerable<ISnapshotData> GetSnapshots(IDataRequest request);

        /// <summary>
        /// Gets the snapshot.
        /// </summary>
        /// <returns>The snapshot.</returns>
        /// <param name="request">Request.</param>
        /// <param name="snapshotID">Snapshot identifier.</param>
        ISnapshotData GetSnapshot(IDataRequest request, Guid snapshotID);

        /// <summary>
        /// Adds the snapshot.
        /// </summary>
        /// <returns>The snapshot.</returns>
        /// <param name="request">Request.</param>
        /// <param name="snapshot">Snapshot.</param>
        bool AddSnapShot(IDataRequest request, ISnapshotData snapshot);

        /// <summary>
        /// Deletes the snapshot.
        /// </summary>
        /// <returns>The snapshot.</returns>
        /// <param name="request">Request.</param>
        /// <param name="snapshotID">Snapshot identifier.</param>
        bool DeleteSnapShot(IDataRequest request, Guid snapshotID);

        /// <summary>
        /// Returns only the display name of the filing that the request addresses. Every provider
        /// call receives the whole IDataRequest rather than separate IDs, so an implementation
        /// reads the user, filing, applicant, plan and tax type from that one object. The Add,
        /// Update and Delete members report success as a bool instead of throwing. The Get members
        /// return provider data objects such as IFilingData and IPlanData, not the live IFiling and
        /// IPlan objects.
        /// </summary>
        string GetFilingName(IDataRequest request);
    }
}
