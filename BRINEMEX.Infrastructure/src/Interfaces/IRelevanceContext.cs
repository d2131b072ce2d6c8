/*
 * The values that relevance is checked against: an applicant type, jurisdictions and structure
 * types. IRelevancePart is also declared here, a typed value used in IRelevance's include and
 * exclude lists.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    public interface IRelevanceContext {
        ApplicantType Applicant { get; }

        IEnumerable<TaxJurisdiction> Jurisdictions { get; }

        IEnumerable<StructureType> Structures { get; }
    }

    /// <summary>
    /// Relevance part.
    /// </summary>
    public interface IRelevancePart {
        RelevanceType Type { get; }
        object Value { get; }
    }
}
