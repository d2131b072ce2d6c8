using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Represents a builder for evaluation environments.
    /// </summary>
    /// <remarks>
    /// Has a fully fluent interface.
    /// </remarks>
    public interface IDDMEvaluationContextBuilder
    {
        /// <summary>
        /// Sets the tax context for this evaluation context. This is optional.
        /// </summary>
        /// <param name="taxContext">The tax context to set for this evaluation context.</param>
        /// <returns>The evaluation context builder as a fluent interface.</returns>
        IDDMEvaluationContextBuilder SetTaxContext(ITaxContext taxContext);

        /// <summary>
        /// Sets the evaluation mode for the context.
        /// </summary>
        /// <param name="evaluationMode">The evaluation mode to set.</param>
        /// <returns>The evaluation context builder as a fluent interface.</returns>
        IDDMEvaluationContextBuilder SetEvaluationMode(DDMEvaluationMode evaluationMode);

        /// <summary>
        /// Sets the current applicant ID for the context.
        /// </summary>
        /// <param name="applicantID">The applicant ID to set.</param>
        /// <returns>The evaluation context builder as a fluent interface.</returns>
        IDDMEvaluationContextBuilder SetCurrentApplicant(short applicantID);

        /// <summary>
        /// Sets the relevance context for the evaluation.
        /// </summary>
        /// <param name="relevanceContext">The relevance context to set.</param>
        /// <returns>The evaluation context builder as a fluent interface.</returns>
        IDDMEvaluationContextBuilder SetRelevanceContext(IRelevanceContext relevanceContext);

        /// <summary>
        /// Adds the global items to the context.
        /// </summary>
        /// <param name="globals">A list of globals as value-pairs.</param>
        /// <returns>The evaluation context builder as a fluent interface.</returns>
        IDDMEvaluationContextBuilder AddGlobals(IEnumerable<IGlobalItem> globals);

        /// <summary>
        /// Adds settings
        /// </summary>
        /// <param name="settings">A list of settings as value-pairs.</param>
        /// <returns>The evaluation context builder as a fluent interface.</returns>
        IDDMEvaluationContextBuilder AddSettings(IEnumerable<IGlobalValue> settings);

        /// <summary>
        /// References the document for descriptor resolution.
        /// </summary>
        /// <param name="document">Document to reference.</param>
        /// <returns>The evaluation context builder as a fluent interface.</returns>
        IDDMEvaluationContextBuilder ReferenceDocument(IDDMDocument document);

        /// <summary>
        /// Builds a fully configured evaluation context.
        /// </summary>
        /// <returns>A configured evaluation context as configured by this builder.</returns>
        IDDMEvaluationContext BuildContext();
    }
}
