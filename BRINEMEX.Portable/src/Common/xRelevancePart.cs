/*
 * One relevance key, made of a RelevanceType and an untyped value, serializable as a data contract
 * or through Serializable.
 */
using System;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    [Serializable]
    public class xRelevancePart : IRelevancePart
    {
        [DataMember]
        public RelevanceType Type { get; set; }
        [DataMember]
        public object Value { get; set; }
    }
}
