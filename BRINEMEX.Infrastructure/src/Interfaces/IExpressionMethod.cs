using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    /// <summary>
    /// A method is a list of analyzer methods that may be called by the client side
    /// They are built similarly to the expression methods and are prefixed by ?
    /// </summary>
    public interface IExpressionMethod : IExpressionPart
    {
        /// <summary>
        /// The name of the function the parser will call
        /// </summary>
        /// <value>Get function.</value>
        ExpressionMethods GetMethod { get; }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The get parameters.</value>
        IEnumerable<IExpressionPart> GetParameters { get; }
    }
}
