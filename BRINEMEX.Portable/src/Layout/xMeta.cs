/*
 * Serializable pair linking one MetaEnum key to a string value. xArea.Meta holds a list of these.
 */
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Portable.Layout
{
    [DataContract]
    public class xMeta
    {
        [DataMember]
        public MetaEnum Data { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
