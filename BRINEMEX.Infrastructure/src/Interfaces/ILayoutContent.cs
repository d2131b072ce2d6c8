namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Layout content.
    /// </summary>
    public interface ILayoutContent : ILayoutArea {
        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The content.</value>
        string Content { get; }
    }
}
