using System;
using System.Collections.Generic;
using System.Threading;

namespace BRINEMEX.Infrastructure.Interfaces
{
    /// <summary>
    /// Applicant with its plans; plan access is guarded by LockPlans.
    /// </summary>
    public interface IApplicant
    {
        /// <summary>
        /// Key which uniquely identifes this Applicant in the application.
        /// </summary>
        Guid GlobalID { get; }

        /// <summary>
        /// The primary key in the database.  (Is not synced from UF).
        /// </summary>
        short ApplicantID { get; }

        string Name { get; }

        string Ident { get; }

        /// <summary>
        /// Returns the period of the Applicant (<b>V003, V004</b>) as a <c>string</c>, which is typically contained within a <i>Name</i>
        /// variable, e.g. "Apr/18-Mar/24".  (<i>Seriously</i>, how do you say that being a <see cref="DateTime"/>...)
        /// </summary>
        string Date { get; }
        bool IsRemoved { get; set; }
        DateTime DateCreated { get; }
        DateTime DateModified { get; set; }

        DateTime LastSync { get; }

        DateTime LastSyncCheck { get; set; }

        /// <summary>
        /// Applies applicant data and refreshed plans and returns a time, presumably kept as
        /// LastSync.
        /// </summary>
        DateTime Sync(IApplicantData data, IEnumerable<IPlanData> refresh);

        // Check this directly and you're purposefully breaking encapsulation
        IEnumerable<IPlan> Plans { get; }
        /// <summary>
        /// Hold this lock when reading or changing Plans from several threads.
        /// </summary>
        ReaderWriterLockSlim LockPlans { get; }

        bool HasPlans();
        bool HasPlan(int planID);

        /// <summary>
        /// Ensures that only a single plan will be added by the specified ApplicantID.
        /// </summary>
        bool AddPlan(IPlan plan);

        bool RemovePlan(int planID);

        void UpdateIdentifiers(string name, string identifier, string date);

        /// <summary>
        /// Releases what the applicant holds; call it when the applicant is done.
        /// </summary>
        void Cleanup();
    }
}
