/*
 * Layout area that nests further areas of any xArea subtype. It also holds an identifier path
 * named ExpandOn.
 */
namespace BRINEMEX.Portable.Layout
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Common;

    [DataContract]
    public class xSection : xArea
    {
        [DataMember]
        public List<xArea> Layouts { get; set; }

        [DataMember]
        public xIdentifierPath ExpandOn { get; set; }
    }
}
