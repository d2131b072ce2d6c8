/*
 * Defines one value slot of a structure: a byte ID, a ValType, an InputType, validation rules,
 * enabled and visible flags, and untyped current and default values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Portable.Data
{
    [DataContract]
    public class xValue
    {
        [DataMember]
        public byte ID { get; set; }
        [DataMember]
        public ValType Type { get; set; }
        [DataMember]
        public InputType Input { get; set; }
        [DataMember]
        public List<xValidationProperty> Validation { get; set; }
        [DataMember]
        public bool IsEnabled { get; set; }
        [DataMember]
        public bool IsVisible { get; set; }
        /// <summary>
        /// Value and Default are typed object, unlike xVal.Value, which is a string.
        /// </summary>
        [DataMember]
        public object Value { get; set; }
        [DataMember]
        public object Default { get; set; }
    }
}
