/*
 * One piece of an identifier, made of a PartType, a PartKey and an untyped value, and serializable
 * as a data contract or through Serializable.
 */
using System;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    [Serializable]
    public class xIdentifierPart : IdentifierPart
    {
        [DataMember]
        public PartType Type { get; set; }
        [DataMember]
        public PartKey Key { get; set; }
        [DataMember]
        public object Val { get; set; }
    }
}
