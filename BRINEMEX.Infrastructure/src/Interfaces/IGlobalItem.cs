using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Global item.
    /// </summary>
    public interface IGlobalItem {
        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        string Key { get; }

        /// <summary>
        /// Gets the value - may be blank because of expression.
        /// </summary>
        /// <value>The fixed value.</value>
        string Val { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:BRINEMEX.Infrastructure.Interfaces.IGlobalItem"/> shared.
        /// </summary>
        /// <value><c>true</c> if shared; otherwise, <c>false</c>.</value>
        bool Shared { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        ValType Type { get; }

        /// <summary>
        /// Gets the expression.
        /// </summary>
        /// <value>The expression.</value>
        IExpression Expression { get; }
    }
}
