/*
 * Holds one selectable option: an optional numeric value, its label and any nested options. A null
 * contents list is replaced by an empty array, so Contents is never null.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects 
{
    class EnumOption : IOption
    {
        private readonly uint? value;
        private readonly string text;
        private readonly IEnumerable<IOption> contents;

        public EnumOption(uint? value, string text, IEnumerable<IOption> contents = null)
        {
            this.value = value;
            this.text = text;
            this.contents = contents;
            if (this.contents == null) this.contents = new IOption[] { };
        }

        public uint? Value
        {
            get { return value; }
        }
        public string Text
        {
            get
            {
                // In output mode a present value is appended, so label "Yes" with value 2 reads
                // "Yes (2)"; otherwise the bare label is returned.
                return text
                    + (ConfigValues.Instance.IsOutput && value.HasValue ? " (" + value.ToString() + ")" : "");
            }
        }
        public IEnumerable<IOption> Contents
        {
            get { return contents; }
        }
    }
}
