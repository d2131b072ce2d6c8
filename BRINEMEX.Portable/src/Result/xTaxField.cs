/*
 * Serializable tax-form field exposed through ITaxField: a numeric ID, an optional instance, a
 * value typed as object, field type and code, position and link. Children turns fields into a
 * tree, and ResultPort.CopyField copies that tree recursively. GetPosition and GetChildren return
 * Position and Children typed for the interface, and are left out of the contract so nothing is
 * serialized twice.
 */
namespace BRINEMEX.Portable.Result
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Infrastructure.Enums;
    using Infrastructure.Interfaces;
    using Infrastructure.Interfaces.Modules;
    using Layout;

    [DataContract]
    public class xTaxField : ITaxField
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public short? Instance { get; set; }

        [DataMember]
        public object Value { get; set; }

        [DataMember]
        public List<xTaxField> Children { get; set; }

        [DataMember]
        public FieldType Type { get; set; }

        [DataMember]
        public FormFieldCode Code { get; set; }

        [DataMember]
        public xPosition Position { get; set; }

        [DataMember]
        public string Link { get; set; }

        [IgnoreDataMember]
        public IPosition GetPosition => this.Position;

        [IgnoreDataMember]
        public IEnumerable<ITaxField> GetChildren => this.Children;
    }
}
