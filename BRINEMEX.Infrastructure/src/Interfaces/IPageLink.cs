namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// A page reference, with a relevance that decides when the link applies.
    /// </summary>
    public interface IPageLink {
        /// <summary>
        /// Gets the page.
        /// </summary>
        /// <value>The page.</value>
        string Page { get; }

        /// <summary>
        /// Gets the relevance.
        /// </summary>
        /// <value>The relevance.</value>
        IRelevance Relevance { get; }
    }
}
