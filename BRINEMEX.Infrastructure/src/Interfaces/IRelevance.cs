/*
 * Says when a data item applies through lists of included and excluded relevance parts and a Null
 * flag. It checks against a whole context or against a single jurisdiction, applicant type or
 * structure type. The single checks take nullable values.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    using System.Collections.Generic;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>
    /// Relevance of the data item.
    /// </summary>
    public interface IRelevance {
        IEnumerable<IRelevancePart> Includes { get; }
        IEnumerable<IRelevancePart> Excludes { get; }

        bool Null { get; }

        bool CheckContext(IRelevanceContext check);

        bool CheckJur(TaxJurisdiction? check);

        bool CheckApplicant(ApplicantType? check);

        bool CheckStructure(StructureType? check);
    }
}
