/*
 * Layout area whose payload is a single content string; it reports LayoutType.Content and passes
 * identifier, position, classes and meta to LayoutArea.
 */
using System.Collections.Generic;

using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Factory.Objects
{
    internal class LayoutContent : LayoutArea, ILayoutContent
    {
        private readonly string content;

        internal LayoutContent(Identifier id, IPosition position, IEnumerable<LayoutStyle> classes, string content, IEnumerable<IMeta> meta = null)
            : base(id, position, classes, meta)
        {
            // Stored as given; null is not replaced.
            this.content = content;
        }

        public override LayoutType Type => LayoutType.Content;

        public string Content => this.content;
    }
}
