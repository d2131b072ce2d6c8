using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Help object.
    /// </summary>
    public interface IHelpObject {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The get identifier.</value>
        string ID { get; }

        /// <summary>
        /// Gets the link.
        /// </summary>
        /// <value>The link.</value>
        string Link { get; }

        /// <summary>
        /// Gets the types.
        /// </summary>
        /// <value>The types.</value>
        string Types { get; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        string Title { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; }
    }
}
