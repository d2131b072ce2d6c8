/*
 * Points to a place in a plan: applicant and plan IDs plus a Toc path and a field path.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Location.
    /// </summary>
    public interface ILocation {
        short ApplicantID { get; }
        short PlanID { get; }

        IdentifierPath GetTocPath { get; }
        IdentifierPath GetFieldPath { get; }
    }
}
