/*
 * Describes a structure as a tree: an identifier, a page, template and static flags, an optional
 * maximum occurrence count, child structures, value definitions, expressions, notes, and
 * relevance, visibility and removal flags.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Portable.Data
{
    [DataContract]
    public class xStructure
    {
        [DataMember]
        public xIdentifier ID { get; set; }
        [DataMember]
        public string Page { get; set; }

        [DataMember]
        public bool Template { get; set; }
        [DataMember]
        public bool Static { get; set; }
        /// <summary>
        /// Nullable, so a structure can leave it unset; a set value must fit in a short, at most
        /// 32767.
        /// </summary>
        [DataMember]
        public short? MaxOccurs { get; set; }
        [DataMember]
        public List<xStructure> Children { get; set; }
        [DataMember]
        public List<xValue> Values { get; set; }
        [DataMember]
        public List<xExpression> Expressions { get; set; }
        [DataMember]
        public List<xNote> Notes { get; set; }

        [DataMember]
        public bool IsRelevant { get; set; }
        [DataMember]
        public bool IsVisible { get; set; }
        [DataMember]
        public bool IsRemoved { get; set; }
    }
}
