/*
 * Groups relevance keys into one list; xIdentifierNode keeps a list of these.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    [Serializable]
    public class xRelevance
    {
        [DataMember]
        public List<xRelevancePart> Keys { get; set; }
    }
}
