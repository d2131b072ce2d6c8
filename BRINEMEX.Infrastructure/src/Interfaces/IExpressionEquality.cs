using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Equality
    /// </summary>
    /// <remarks>
    /// Not certain these are needed, since an expression should
    /// guarantee to evalutate to an appropriate control (the getters
    /// and setters)
    /// </remarks>
    public interface IExpressionEquality : IExpressionPart {
        /// <summary>
        /// Gets the first component of the equation
        /// </summary>
        /// <value>Get part1.</value>
        IExpressionPart GetPart1 { get; }

        /// <summary>
        /// Gets the operator type.
        /// </summary>
        /// <value>The operation.</value>
        ExpressionOperator Operation { get; }

        /// <summary>
        /// Gets the second component of the equation
        /// </summary>
        /// <value>Get part2.</value>
        IExpressionPart GetPart2 { get; }
    }
}
