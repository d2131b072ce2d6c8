using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.DDM.Report
{
    /// <summary>
    /// The message text of a report item, read-only; instance is the value's ID.
    /// </summary>
    internal class MessageValueItem : IValueString
    {
        /// <summary>
        /// The input type that marks a value as a message (CalcReportItem takes its title from it).
        /// </summary>
        internal const InputType MessageInput = InputType.Label;

        public MessageValueItem(string value, byte instance)
        {
            ID = instance;
            Value = value;
        }

        public byte ID { get; private set; }
        public ValType Type => ValType.String;
        public InputType Input => MessageInput;
        public IEnumerable<IValidationProperty> Validation => Enumerable.Empty<IValidationProperty>();
        public bool IsEnabled => true;
        public bool IsVisible => true;
        public object Object => Value;
        public object Default => null;
        public bool Required => false;
        public string ObjectString => Value;

        public string Value { get; private set; }
        public string Regex => null;
        public string Mask => null;
        public int? MinLength => null;
        public int? MaxLength => null;
    }
}
