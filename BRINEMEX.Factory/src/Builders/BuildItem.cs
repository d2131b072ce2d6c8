/*
 * Holds one fieldset entry, such as a label, help button, box or input, which the interview
 * builder later converts into a layout item.
 */
using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Factory.Builders
{
    public class BuildItem
    {
        public byte? ID { get; set; }

        public InputType Type { get; set; }

        public string Content;

        public string Description;

        public string Style;

        public virtual bool IsInput => false;

        public double? Width;

        public double? Height;

        /// <summary>
        /// Sort key when inputs are ordered: labels get 10, boxes 50 and help 1000.
        /// </summary>
        public int Index;
    }
}
