/*
 * Layout area that groups a list of items, with an optional enum value that can be null.
 */
namespace BRINEMEX.Portable.Layout
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class xFieldset : xArea
    {
        [DataMember]
        public List<xItem> Inputs { get; set; }

        [DataMember]
        public ushort? EnumValue { get; set; }
    }
}
