using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {
    /// <summary>
    /// Meta.
    /// </summary>
    public interface IMeta {
        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>The default.</value>
        MetaEnum Data { get; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        string Value { get; }
    }
}
