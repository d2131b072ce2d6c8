/*
 * An expression part that holds a sequence of child expression parts.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces {

    public interface IExpressionContainer : IExpressionPart {
        IEnumerable<IExpressionPart> GetParts { get; }
    }
}
