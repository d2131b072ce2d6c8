/*
 * Serializable layout item with an optional byte ID, an input type, content and description text,
 * and an optional width and height.
 */
namespace BRINEMEX.Portable.Layout
{
    using System.Runtime.Serialization;
    using Infrastructure.Enums;

    [DataContract]
    [KnownType(typeof(xInput))]
    public class xItem
    {
        [DataMember]
        public byte? ID { get; set; }

        [DataMember]
        public InputType Type { get; set; }

        /// <summary>
        /// This is a virtual, serialized value as assigned. Nothing shown derives it from whether
        /// the runtime type is xInput.
        /// </summary>
        [DataMember]
        public virtual bool IsInput { get; set; }

        [DataMember]
        public string Content { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public double? Width { get; set; }

        [DataMember]
        public double? Height { get; set; }
    }
}
