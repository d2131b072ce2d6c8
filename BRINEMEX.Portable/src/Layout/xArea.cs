/*
 * Abstract base for layout areas: identity, layout type, position, style classes and metadata. The
 * KnownType attributes let the serializer rebuild an xSection, xFieldset or xContent wherever an
 * xArea is declared.
 */
namespace BRINEMEX.Portable.Layout
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Common;
    using Infrastructure.Enums;

    [DataContract]
    [KnownType(typeof(xSection))]
    [KnownType(typeof(xFieldset))]
    [KnownType(typeof(xContent))]
    public abstract class xArea
    {
        [DataMember]
        public xIdentifier ID { get; set; }

        [DataMember]
        public LayoutType Type { get; set; }

        [DataMember]
        public xPosition Position { get; set; }

        [DataMember]
        public IEnumerable<LayoutStyle> Classes { get; set; }

        [DataMember]
        public List<xMeta> Meta { get; set; }
    }
}
