/*
 * A named, typed resource whose content is held as a string, with a Compressed flag telling
 * whether that string is compressed.
 */
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Interfaces.Library;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xResourceInstance : IResourceInstance
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public bool Compressed { get; set; }
    }
}
