/*
 * A global setting stored as a key, a value held as text, a ValType tag, a Shared flag and an
 * optional expression; unlike xGlobalValue, its value is a string rather than an object.
 */
using System;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Portable.Data
{
    [DataContract]
    public class xGlobal
    {
        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public string Val { get; set; }
        [DataMember]
        public bool Shared { get; set; }
        [DataMember]
        public ValType Type { get; set; }
        [DataMember]
        public xExpression Expression { get; set; }
    }
}
