namespace BRINEMEX.Infrastructure.Interfaces {

    using System.Collections.Generic;

    /// <summary>
    /// Link item.
    /// </summary>
    public interface ILinkItem {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        string ID { get; }

        /// <summary>
        /// Gets the number.
        /// </summary>
        /// <value>The number.</value>
        int Number { get; }

        /// <summary>
        /// Gets or sets the label
        /// </summary>
        /// <value>The label</value>
        string Label { get; set; }

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        /// <value>The description</value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the tooltip
        /// </summary>
        /// <value>The tooltip</value>
        string Tooltip { get; set; }

        /// <summary>
        /// Gets the child links.
        /// </summary>
        /// <value>The items.</value>
        IEnumerable<ILinkItem> Items { get; }

        /// <summary>
        /// Gets or sets whether link is visible
        /// </summary>
        /// <value>Whether link is visible</value>
        bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets whether link is enabled
        /// </summary>
        /// <value>Whether link is enabled</value>
        bool IsEnabled { get; set; }
    }
}
