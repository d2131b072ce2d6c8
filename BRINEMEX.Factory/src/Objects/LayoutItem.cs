/*
 * Immutable description of one layout item: an optional byte id, an input type, an input flag,
 * content and description text, and an optional width and height, all returned unchanged by the
 * properties.
 */
using System.Diagnostics;

using BRINEMEX.Utilities.Tools;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
    /// <summary>
    /// The debugger shows the type followed by the id as formatted by IDT.Print.
    /// </summary>
    [DebuggerDisplay("{type,nq} {BRINEMEX.Utilities.Tools.IDT.Print(id),nq}")]
    internal class LayoutItem : ILayoutItem
    {
        private readonly byte? id;
        private readonly InputType type;
        private readonly bool isInput;
        private readonly string content;
        private readonly string description;
        private readonly double? width;
        private readonly double? height;

        public LayoutItem(byte? id, InputType type, bool isInput, string content, string description, 
            double? width, double? height)
        {
            this.id = id;
            this.type = type;
            this.isInput = isInput;
            this.content = content;
            this.description = description;
            this.width = width;
            this.height = height;
        }
        
        public byte? ID => this.id;

        public InputType Type => this.type;

        /// <summary>
        /// Virtual, so a subclass can override what the stored isInput flag reports.
        /// </summary>
        public virtual bool IsInput => this.isInput;

        public string Content => this.content;

        public string Description => this.description;

        public double? Width => this.width;

        public double? Height => this.height;
    }
}
