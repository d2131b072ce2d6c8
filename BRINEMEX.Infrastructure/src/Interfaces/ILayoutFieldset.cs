using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Layout fieldset.
    /// </summary>
    public interface ILayoutFieldset : ILayoutArea {
        /// <summary>
        /// Gets the inputs.
        /// </summary>
        /// <value>The inputs.</value>
        IEnumerable<ILayoutItem> Inputs { get; }

        /// <summary>
        /// Gets the value of the enum.
        /// </summary>
        /// <value>The value of the enum.</value>
        ushort? EnumValue { get; }
    }
}
