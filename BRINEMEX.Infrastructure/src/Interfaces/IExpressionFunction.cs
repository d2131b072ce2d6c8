using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// A function is a built-in methods available to the parser
    /// they are prefixed by $ i.e. $INCLUDES
    /// </summary>
    public interface IExpressionFunction : IExpressionPart {
        /// <summary>
        /// The name of the function the parser will call
        /// </summary>
        /// <value>Get function.</value>
        ExpressionFunctions GetFunction { get; }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The get parameters.</value>
        IEnumerable<IExpressionPart> GetParameters { get; }
    }
}
