/*
 * Pairs a page name with a relevance; a null rel is replaced by EmptyRLC.Instance, so Relevance
 * never returns null.
 */
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
    internal class PageLink : IPageLink
    {
        private readonly string page;
        private readonly IRelevance relevance;

        public PageLink(string page, IRelevance rel = null)
        {
            this.page = page;
            this.relevance = rel ?? EmptyRLC.Instance;
        }

        public string Page => this.page;

        public IRelevance Relevance => this.relevance;
    }
}
