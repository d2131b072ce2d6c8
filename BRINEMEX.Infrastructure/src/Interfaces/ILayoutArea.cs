using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Layout area.
    /// </summary>
    public interface ILayoutArea {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The get identifier.</value>
        Identifier ID { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        LayoutType Type { get; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>The position.</value>
        IPosition Position { get; }

        /// <summary>
        /// Gets the classes.
        /// </summary>
        /// <value>The classes.</value>
        IEnumerable<LayoutStyle> Classes { get; }

        /// <summary>
        /// Gets the meta data.
        /// </summary>
        /// <value>The meta.</value>
        IEnumerable<IMeta> Meta { get; }
    }
}
