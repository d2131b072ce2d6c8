/*
 * An expression part that carries a boxed value plus the ValType describing it.
 */
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {
    /// <summary>
    /// Values
    /// </summary>
    public interface IExpressionValue : IExpressionPart {
        ValType GetValueType { get; }
        object GetValue { get; }
    }
}
