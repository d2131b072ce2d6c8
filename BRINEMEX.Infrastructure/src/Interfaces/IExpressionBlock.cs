/*
 * An expression part with a predicate, a then branch and an else branch, each itself an expression
 * part.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IExpressionBlock : IExpressionPart
    {
        IExpressionPart GetPredicate { get; }
        IExpressionPart GetThen { get; }
        IExpressionPart GetElse { get; }
    }
}
