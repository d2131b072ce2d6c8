/*
 * Item subtype that adds selectable options and validation properties. The KnownType on xItem lets
 * it round-trip wherever an xItem is declared.
 */
namespace BRINEMEX.Portable.Layout
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Common;

    [DataContract]
    public class xInput : xItem
    {
        [DataMember]
        public List<xOption> Options { get; set; }

        [DataMember]
        public List<xValidationProperty> Validation { get; set; }
    }
}
