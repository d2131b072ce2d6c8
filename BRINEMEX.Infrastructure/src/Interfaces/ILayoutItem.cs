using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Layout item.
    /// </summary>
    public interface ILayoutItem {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        byte? ID { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        InputType Type { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:BRINEMEX.Infrastructure.Interfaces.ILayoutItem"/> is an input.
        /// </summary>
        /// <value><c>true</c> if is input; otherwise, <c>false</c>.</value>
        bool IsInput { get; }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The content.</value>
        string Content { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        double? Width { get; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        double? Height { get; }
    }
}
