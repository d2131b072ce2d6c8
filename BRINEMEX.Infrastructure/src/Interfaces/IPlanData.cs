/*
 * Stored form of a plan: applicant and plan IDs, a removal flag, the modification date, and its
 * structure data and events.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    using System;
    using System.Collections.Generic;
    using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>
    /// Serializable Plan
    /// </summary>
    public interface IPlanData {
        short ApplicantID { get; }
        short PlanID { get; }

        bool IsRemoved { get; }

        DateTime DateModified { get; set; }

        IEnumerable<IStructureData> GetData { get; } // keywords
        IEnumerable<IEventData> GetEvents { get; }
    }
}
