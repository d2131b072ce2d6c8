/*
 * Layout area whose only extra payload is one content string.
 */
namespace BRINEMEX.Portable.Layout
{
    using System.Runtime.Serialization;

    [DataContract]
    public class xContent : xArea
    {
        [DataMember]
        public string Content { get; set; }
    }
}
