namespace BRINEMEX.Infrastructure.Interfaces {

    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>
    /// Data service.
    /// </summary>
    /// <remarks>
    /// Wrapper for <see cref="IDataProvider"/> to check for filing
    /// permissions before allowing the request complete.
    /// </remarks>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface IDataService {
        /// <summary>
        /// Adds the filing.
        /// </summary>
        /// <returns>The filing.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="data">Data.</param>
        bool AddFiling(Guid userID, Guid filingID, IFilingData data);

        /// <summary>
        /// Deletes the filing.
        /// </summary>
        /// <returns>The filing.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        bool DeleteFiling(Guid userID, Guid filingID);

        /// <summary>
        /// Gets the applicants.
        /// </summary>
        /// <returns>The applicants.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        IEnumerable<IApplicantData> GetApplicants(Guid userID, Guid filingID);

        /// <summary>
        /// Gets the applicant.
        /// </summary>
        /// <returns>The applicant.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        IApplicantData GetApplicant(Guid userID, Guid filingID, int applicantID);

        /// <summary>
        /// Adds the applicant.
        /// </summary>
        /// <returns>The applicant.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        bool AddApplicant(Guid userID, Guid filingID, int applicantID);

        /// <summary>
        /// Updates the applicant.
        /// </summary>
        /// <returns>The applicant.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        /// <param name="dat">Dat.</param>
        bool UpdateApplicant(Guid userID, Guid filingID, int applicantID, IApplicantData dat);

        /// <summary>
        /// Deletes the applicant.
        /// </summary>
        /// <returns>The applicant.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        bool DeleteApplicant(Guid userID, Guid filingID, int applicantID);

        /// <summary>
        /// Gets the plans.
        /// </summary>
        /// <returns>The plans.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        IEnumerable<IPlanData> GetPlans(Guid userID, Guid filingID, int applicantID);

        /// <summary>
        /// Gets the plan.
        /// </summary>
        /// <returns>The plan.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        /// <param name="planID">Plan identifier.</param>
        IPlanData GetPlan(Guid userID, Guid filingID, int applicantID, int planID);

        /// <summary>
        /// Adds the plan.
        /// </summary>
        /// <returns>The plan.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        /// <param name="planID">Plan identifier.</param>
        bool AddPlan(Guid userID, Guid filingID, int applicantID, int planID);

        /// <summary>
        /// Updates the plan.
        /// </summary>
        /// <returns>The plan.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        /// <param name="planID">Plan identifier.</param>
        /// <param name="dat">Dat.</param>
        bool UpdatePlan(Guid userID, Guid filingID, int applicantID, int planID, IPlanData dat);

        /// <summary>
        /// Deletes the plan.
        /// </summary>
        /// <returns>The plan.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        /// <param name="planID">Plan identifier.</param>
        bool DeletePlan(Guid userID, Guid filingID, int applicantID, int planID);

        /// <summary>
        /// Gets the plan data.
        /// </summary>
        /// <returns>The plan data.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        /// <param name="planID">Plan identifier.</param>
        IEnumerable<IStructureData> GetPlanData(Guid userID, Guid filingID, int applicantID, int planID);

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <returns>The data.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        /// <param name="planID">Plan identifier.</param>
        /// <param name="data">Data.</param>
        bool UpdateData(Guid userID, Guid filingID, int applicantID, int planID, IEnumerable<IStructureData> data);

        /// <summary>
        /// Gets the snapshots.
        /// </summary>
        /// <returns>The snapshots.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        /// <param name="planID">Plan identifier.</param>
        IEnumerable<ISnapshotData> GetSnapshots(Guid userID, Guid filingID, int applicantID, int planID);

        /// <summary>
        /// Gets the snapshot.
        /// </summary>
        /// <returns>The snapshot.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        /// <param name="planID">Plan identifier.</param>
        /// <param name="snapshotID">Snapshot identifier.</param>
        ISnapshotData GetSnapshot(Guid userID, Guid filingID, int applicantID, int planID, Guid snapshotID);

        /// <summary>
        /// Adds the applicant snap shot.
        /// </summary>
        /// <returns>The applicant snap shot.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        /// <param name="planID">Plan identifier.</param>
        /// <param name="snapshot">Snapshot.</param>
        bool AddApplicantSnapShot(Guid userID, Guid filingID, int applicantID, int planID, ISnapshotData snapshot);

        /// <summary>
        /// Deletes the applicant snap shot.
        /// </summary>
        /// <returns>The applicant snap shot.</returns>
        /// <param name="userID">User identifier.</param>
        /// <param name="filingID">Filing identifier.</param>
        /// <param name="applicantID">Applicant identifier.</param>
        /// <param name="planID">Plan identifier.</param>
        /// <param name="snapshotID">Snapshot identifier.</param>
        bool DeleteApplicantSnapShot(Guid userID, Guid filingID, int applicantID, int planID, Guid snapshotID);
    }
}
