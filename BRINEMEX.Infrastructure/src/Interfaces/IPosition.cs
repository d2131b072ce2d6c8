namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Position.
    /// </summary>
    public interface IPosition {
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

        /// <summary>
        /// Gets the left.
        /// </summary>
        /// <value>The left.</value>
        double? Left { get; }

        /// <summary>
        /// Gets the top.
        /// </summary>
        /// <value>The top.</value>
        double? Top { get; }

        /// <summary>
        /// Gets the right.
        /// </summary>
        /// <value>The right.</value>
        double? Right { get; }

        /// <summary>
        /// Gets the bottom.
        /// </summary>
        /// <value>The bottom.</value>
        double? Bottom { get; }
    }
}
