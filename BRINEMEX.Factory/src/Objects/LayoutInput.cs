/*
 * Layout item with choice options and validation properties attached; identity, type, text and
 * size are kept by LayoutItem.
 */
using System.Linq;
using System.Collections.Generic;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
    internal class LayoutInput : LayoutItem, ILayoutInput
    {
        private readonly IEnumerable<IOption> options;
        private readonly IEnumerable<IValidationProperty> validation;

        /// <summary>
        /// id is a non-nullable byte here, so every LayoutInput has an ID even though LayoutItem
        /// allows null.
        /// </summary>
        public LayoutInput(byte id, InputType type, bool isInput, string content, string description, 
            double? width, double? height, 
            IEnumerable<IOption> options, IEnumerable<IValidationProperty> validation)
            : base(id, type, isInput, content, description, width, height)
        {
            // Null options and validation become empty sequences, so both getters never return
            // null.
            this.options = options ?? Enumerable.Empty<IOption>();
            this.validation = validation ?? Enumerable.Empty<IValidationProperty>();
        }
        
        public IEnumerable<IOption> Options => options;

        public IEnumerable<IValidationProperty> Validation => validation;
    }
}
