/*
 * Pairs compiled rules, a document and an evaluation context into one request. A fluent builder
 * sets rules, globals, settings, applicants, mode, current applicant, relevance context and
 * document, then ends with BuildRequest.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.DDM
{
    public interface IDDMRequest
    {
        IDataRules Rules { get; }

        IDDMDocument Document { get; }

        IDDMEvaluationContext Context { get; }
    }

    public interface IDDMRequestBuilder
    {
        IDDMRequestBuilder SetRules(IDataRules rules);

        IDDMRequestBuilder AddGlobals(IEnumerable<IGlobalItem> globals);

        IDDMRequestBuilder AddSettings(IEnumerable<IGlobalValue> settings);

        /// <summary>
        /// The dataLoader delegate maps an applicant to the structure items that belong to it.
        /// </summary>
        IDDMRequestBuilder AddApplicants(IEnumerable<IApplicant> applicants, System.Func<IApplicant, IEnumerable<IStructureItem>> dataLoader);

        IDDMRequestBuilder SetEvaluationMode(DDMEvaluationMode evaluationMode);

        IDDMRequestBuilder SetCurrentApplicant(short applicantID);

        IDDMRequestBuilder SetRelevanceContext(IRelevanceContext relevanceContext);

        IDDMRequestBuilder ReferenceDocument(IDDMDocument document);

        IDDMRequest BuildRequest();
    }
}
