using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {
    /// <summary>
    /// An expression is composed of a collection of
    /// objects
    /// </summary>
    public interface IExpression {

        /// <summary>
        /// Identifies the expression, for example within an IExpressionRuleSet.
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Starting point for all expression
        /// </summary>
        /// <remarks>
        /// <para>
        /// An expression consists of many individual
        /// components. While it is valid for the first
        /// element to be a value, however in an expression
        /// that evaluates to some kind of control, for example
        /// "INCLUDED_IsVisibke" the first element most likely
        /// points to a KEYWORD object
        /// </para>
        /// </remarks>
        IExpressionPart GetPart { get; }

        /// <summary>
        /// Gets whether the expression subscribes.
        /// </summary>
        /// <value>The subscribe flag.</value>
        bool Subscribe { get; }
    }
}
