/*
 * Base of every expression node; its GetType property hides object.GetType and returns the part
 * type.
 */
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IExpressionPart
    {
        ExpressionPartType   GetType { get; }

        string GetString();
    }
}
