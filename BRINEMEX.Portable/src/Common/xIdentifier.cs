/*
 * Identifies an item by an IdentifierType, an ordered list of parts and an optional instance
 * number. It carries both DataContract and Serializable, so either serialization style can store
 * it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    [Serializable]
    public class xIdentifier : Identifier
    {
        [DataMember]
        public IdentifierType Type { get; set; }
        [DataMember]
        public List<xIdentifierPart> Parts { get; set; }
        [DataMember]
        public short? Instance { get; set; }


        [IgnoreDataMember]
        public IEnumerable<IdentifierPart> GetParts { get { return Parts; } }
    }
}
