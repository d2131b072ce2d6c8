/*
 * Holds a relevance expression as text and compiled form, and judges relevance against an
 * evaluation context.
 */
namespace BRINEMEX.DDM.Language
{
    internal interface ICheckRelevance
    {
        string RelevanceExpression { get; }
        BRINEMEX.Infrastructure.DDM.IDDMExpression CompiledRelevanceExpression { get; }

        bool IsRelevant(BRINEMEX.Infrastructure.DDM.IDDMEvaluationContext context);
    }
}
