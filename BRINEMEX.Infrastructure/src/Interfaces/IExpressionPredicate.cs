/*
 * An expression part that holds a sequence of child parts together with a sequence of delimiters.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IExpressionPredicate : IExpressionPart
    {
        IEnumerable<IExpressionPart> GetParts { get; }

        IEnumerable<ExpressionDelimiter> GetDelimiters { get; }
    }
}
