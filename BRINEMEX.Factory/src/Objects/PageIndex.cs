/*
 * Bundles a page's identifier nodes with one layout section per language and a flag named for
 * Quebec variation, keeping each as passed.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
    internal class PageIndex : IPageIndex
    {
        private readonly bool quebecVaries;
        private readonly IEnumerable<IdentifierNode> identifiers;
        private readonly IDictionary<LanguageEnum, ILayoutSection> layouts;

        /// <summary>
        /// qc defaults to false; idents and layouts are stored by reference without null checks, so
        /// later changes to the passed dictionary show through Layouts.
        /// </summary>
        public PageIndex(IEnumerable<IdentifierNode> idents, IDictionary<LanguageEnum, ILayoutSection> layouts, 
            bool qc = false)
        {
            this.quebecVaries = qc;
            this.identifiers = idents;
            this.layouts = layouts;
        }

        public bool QuebecVaries => quebecVaries;

        public IEnumerable<IdentifierNode> Identifiers => identifiers;

        public IDictionary<LanguageEnum, ILayoutSection> Layouts => layouts;
    }
}
