using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Represents an evaluation environment.
    /// </summary>
    public interface IDDMEvaluationContext : IDDMRulesContext, ITaxContext, Interfaces.Misc.ICloneable_<IDDMEvaluationContext>
    {
        /// <summary>
        /// Gets the current evaluation mode.
        /// </summary>
        DDMEvaluationMode EvaluationMode { get; }

        /// <summary>
        /// Gets the applicant ID for which this context is effective.
        /// </summary>
        short CurrentApplicant { get; }

        /// <summary>
        /// Relevance and condition evaluator.
        /// </summary>
        IRelevanceContext RelevanceContext { get; }

        /// <summary>
        /// Evaluates an expression with this environment
        /// </summary>
        /// <param name="expression">Expression to evaluate</param>
        /// <returns>Either of #Number (decimal), #String, #Boolean (bool), </returns>
        object Evaluate(IDDMExpression expression);
    }
}
