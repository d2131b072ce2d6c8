using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// A helper subscriber
    /// </summary>
    /// <remarks>
    /// Each global or structure object can listen to changes from another object.
    /// These pending changes it has joined to watch are eventually denoted one of these
    /// enumeration fields
    /// </remarks>
    public interface IExpressionSubscribe {
        /// <summary>
        /// The property of the watched helper whose change fires this subscription.
        /// </summary>
        ExpressionProperty Property { get; }
        IBaseHelper Helper { get; }

        /// <summary>
        /// The expression to re-evaluate when that property changes.
        /// </summary>
        IExpression Expression { get; }
    }
}
