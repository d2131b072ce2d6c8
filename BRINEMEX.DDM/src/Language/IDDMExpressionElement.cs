/*
 * An element holding an expression as text and compiled form, evaluated against a context to an
 * untyped object.
 */
namespace BRINEMEX.DDM.Language
{
    internal interface IDDMExpressionElement : BRINEMEX.Infrastructure.DDM.IDDMElement
    {
        string Expression { get; }
        BRINEMEX.Infrastructure.DDM.IDDMExpression CompiledExpression { get; }
        object Evaluate(BRINEMEX.Infrastructure.DDM.IDDMEvaluationContext context);
    }
}
