using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Layout input.
    /// </summary>
    public interface ILayoutInput : ILayoutItem {
        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>The options.</value>
        IEnumerable<IOption> Options { get; }

        /// <summary>
        /// Gets the validation.
        /// </summary>
        /// <value>The validation.</value>
        IEnumerable<IValidationProperty> Validation { get; }
    }
}
