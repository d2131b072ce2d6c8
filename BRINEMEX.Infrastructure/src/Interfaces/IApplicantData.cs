/*
 * Read-only view of an applicant record: Guid and short IDs, name and descriptive strings, a
 * removal flag, timestamps and the applicant's plans.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    using System.Collections;
    using System.Collections.Generic;
    using BRINEMEX.Infrastructure.Interfaces;

    public interface IApplicantData {
        System.Guid GlobalID { get; }
        short ApplicantID { get; }
        string Name { get; }

        string Ident { get; }
        string Date { get; }

        bool IsRemoved { get; }
        System.DateTime DateCreated { get; }
        /// <summary>
        /// DateModified is the only settable member here.
        /// </summary>
        System.DateTime DateModified { get; set; }

        IEnumerable<IPlanData> GetPlans { get; }
    }
}
