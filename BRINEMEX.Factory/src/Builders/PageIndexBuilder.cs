/*
 * Holds the parts of one page index under construction. The constructor creates an empty root
 * structure and table of contents. The builder also carries an optional append path, relevance,
 * identifiers and a flag, plus at most one layout section per language.
 */
using System.Collections.Generic;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Builders
{
    public class PageIndexBuilder : IPageIndexBuilder
    {
        private readonly IStructureLive data;
        private readonly ITocLive toc;
        private readonly Dictionary<LanguageEnum, ILayoutSection> layouts = new Dictionary<LanguageEnum, ILayoutSection>();

        public PageIndexBuilder()
        {
            data = new StructureLive(null, default(short?), null, null, null, null, null);
            toc = new TocLive(null, default(TocType), 0, default(short?), "root", null);

            Append = null;
            Identifiers = null;
            QuebecVaries = false;
            Relevance = null;
        }

        public IStructureLive Data => data;
        public ITocLive Toc => toc;
        public IdentifierPath Append { get; set; }
        public TaxJurisdiction? Relevance { get; set; }
        public bool QuebecVaries { get; set; }
        public IEnumerable<IdentifierNode> Identifiers { get; set; }
        public IDictionary<LanguageEnum, ILayoutSection> Layouts => layouts;

        /// <summary>
        /// The first non-null layout for a language wins: a missing key is added, a null entry is
        /// replaced, and a later layout for a language that already has one is ignored.
        /// </summary>
        public void AddLayout(LanguageEnum lang, ILayoutSection layout)
        {
            if (!layouts.ContainsKey(lang))
                layouts.Add(lang, layout);
            else if (layouts[lang] == null)
                layouts[lang] = layout;
        }
    }
}
