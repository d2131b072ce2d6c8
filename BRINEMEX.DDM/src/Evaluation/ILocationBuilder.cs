/*
 * Fluent builder for an ILocation: each setter returns the builder, so the applicant, plan, paths
 * and items can be chained before BuildLocation produces the location.
 */
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.DDM.Evaluation
{
    internal interface ILocationBuilder
    {
        ILocationBuilder SetApplicantID(short applicantID);
        ILocationBuilder SetPlanID(short planID);
        ILocationBuilder SetTocPath(IdentifierPath tocPath);
        ILocationBuilder SetStructureItem(IStructureItem item);
        ILocationBuilder SetValueItem(IValueItem item);
        ILocationBuilder SetFixLink(IdentifierPath fixLink);

        ILocation BuildLocation();
    }
}
