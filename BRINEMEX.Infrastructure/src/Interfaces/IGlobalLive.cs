using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Global live.
    /// </summary>
    public interface IGlobalLive : IGlobalItem {
        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        new string Key { get; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        new string Val { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:BRINEMEX.Infrastructure.Interfaces.IGlobalLive"/> shared.
        /// </summary>
        /// <value><c>true</c> if shared; otherwise, <c>false</c>.</value>
        new bool Shared { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        new ValType Type { get; }

        /// <summary>
        /// Gets the expression.
        /// </summary>
        /// <value>The expression.</value>
        new IExpression Expression { get; }

        /// <summary>
        /// Gets the link.
        /// </summary>
        /// <value>The link.</value>
        IGlobalHelper Link { get; set; }

        /// <summary>
        /// Cleans up.
        /// </summary>
        void CleanUp();
    }
}
