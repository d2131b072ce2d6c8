/*
 * Layout area that groups layout items and reports LayoutType.Fieldset; it adds the item list and
 * an optional numeric enum value to the fields kept by LayoutArea.
 */
using System.Collections.Generic;

using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Factory.Objects
{
    internal class LayoutFieldset : LayoutArea, ILayoutFieldset
    {
        private readonly IEnumerable<ILayoutItem> inputs;
        private readonly ushort? enumValue;

        internal LayoutFieldset(Identifier id, IPosition position, IEnumerable<LayoutStyle> classes, IEnumerable<ILayoutItem> inputs,
            ushort? enumValue = null, IEnumerable<IMeta> meta = null)
            : base(id, position, classes, meta)
        {
            // Unlike classes and meta in the base, inputs is not defaulted, so a null argument
            // makes Inputs return null.
            this.inputs = inputs;
            this.enumValue = enumValue;
        }
        
        public override LayoutType Type => LayoutType.Fieldset;

        public IEnumerable<ILayoutItem> Inputs => this.inputs;
        public ushort? EnumValue => this.enumValue;
    }
}
