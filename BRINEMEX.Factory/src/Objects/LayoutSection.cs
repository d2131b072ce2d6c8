/*
 * Layout area that nests other layout areas and reports LayoutType.Section, optionally tied to an
 * identifier path through ExpandOn.
 */
using System.Linq;
using System.Collections.Generic;

using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Factory.Objects
{
    internal class LayoutSection : LayoutArea, ILayoutSection
    {
        private readonly IEnumerable<ILayoutArea> layouts;
        private readonly IdentifierPath expandOn;

        internal LayoutSection(Identifier id, IPosition position, IEnumerable<LayoutStyle> classes, 
            IEnumerable<ILayoutArea> layouts, IdentifierPath expandOn = null, IEnumerable<IMeta> meta = null)
            : base(id, position, classes, meta)
        {
            // Null layouts become an empty sequence so Layouts never returns null; expandOn stays
            // null when not given.
            this.layouts = layouts ?? Enumerable.Empty<ILayoutArea>();
            this.expandOn = expandOn;
        }
        
        public override LayoutType Type => LayoutType.Section;

        public IEnumerable<ILayoutArea> Layouts => this.layouts;
        
        public IdentifierPath ExpandOn => this.expandOn;
    }
}
