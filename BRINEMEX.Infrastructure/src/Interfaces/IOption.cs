using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Option.
    /// </summary>
    public interface IOption {
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        uint? Value { get; }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        string Text { get; }

        /// <summary>
        /// Gets the contents.
        /// </summary>
        /// <value>The contents.</value>
        IEnumerable<IOption> Contents { get; }
    } //  end IOption
}
