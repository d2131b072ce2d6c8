/*
 * One stored value of a data node, made of a byte ID, a ValType tag and the value as text, and
 * listed under xData.Values.
 */
using System;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Data
{
    [DataContract]
    [Serializable]
    public class xVal : IValueData
    {
        [DataMember]
        public byte ID { get; set; }
        [DataMember]
        public ValType Type { get; set; }
        [DataMember]
        public string Value { get; set; }
    }
}
