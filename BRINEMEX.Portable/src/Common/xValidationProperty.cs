/*
 * One validation rule for a value: its kind, an untyped value, a string parameter and a descriptor
 * id; xValue holds a list of these.
 */
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xValidationProperty
    {
        [DataMember]
        public ValueValidationType Type { get; set; }
        [DataMember]
        public object Value { get; set; }
        [DataMember]
        public string Param { get; set; }
        [DataMember]
        public string DescriptorID { get; set; }
    }
}
