/*
 * Abstract base for layout areas: it stores the identifier, position, style classes and meta
 * entries shared by subclasses such as content, fieldset and section, and builds the debugger
 * label from the subclass's Type plus the printed identifier.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    internal abstract class LayoutArea : ILayoutArea
    {
        private readonly Identifier id;
        private readonly IPosition position;
        private readonly IEnumerable<LayoutStyle> classes;
        private readonly IEnumerable<IMeta> meta;

        /// <summary>
        /// Null classes and meta become empty sequences; id and position are kept as given and may
        /// be null.
        /// </summary>
        internal LayoutArea(Identifier id, IPosition position, IEnumerable<LayoutStyle> classes, IEnumerable<IMeta> meta = null)
        {
            this.id = id;
            this.position = position;
            this.classes = classes ?? Enumerable.Empty<LayoutStyle>();
            this.meta = meta ?? Enumerable.Empty<IMeta>();
        }

        /// <summary>
        /// Throws unless a subclass overrides it, and _DebuggerDisplay reads it, so each concrete
        /// subclass needs an override for the debugger label to work.
        /// </summary>
        public virtual LayoutType Type { get { throw new KeyNotFoundException(); } }

        public Identifier ID => this.id;

        public IPosition Position => this.position;

        public IEnumerable<LayoutStyle> Classes => this.classes;

        public IEnumerable<IMeta> Meta => this.meta;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected string _DebuggerDisplay
        {
            get
            {
                var buff = new StringBuilder();
                buff.Append(this.Type.ToString());
                // A null ID leaves only the type name in the label.
                if (this.ID != null)
                {
                    buff.Append(" ");
                    buff.Append(this.ID.Print());
                }
                return buff.ToString();
            }
        }
    }
}
