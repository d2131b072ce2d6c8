/*
 * Serializable tax-form page exposed through ITaxForm: name and ID, an optional page number and
 * instance, fields, three jurisdiction settings, orientation, form type, printing destinations and
 * markup. GetFields and GetPrintingDestinations are left out of serialization and return the same
 * lists as Fields and PrintingDestinations, so they are null whenever those are.
 */
namespace BRINEMEX.Portable.Result
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Infrastructure.Enums;
    using Infrastructure.Interfaces;
    using Infrastructure.Interfaces.Modules;

    [DataContract]
    public class xTaxForm : ITaxForm
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public ushort? Page { get; set; }

        [DataMember]
        public short? Instance { get; set; }

        [DataMember]
        public List<xTaxField> Fields { get; set; }

        [DataMember]
        public TaxFormJurisdiction PageJurPrint { get; set; }

        [DataMember]
        public TaxFormJurisdiction PageJurEFile { get; set; }

        [DataMember]
        public TaxFormJurisdiction PageJur { get; set; }

        [DataMember]
        public TaxFormOrientation Orientation { get; set; }

        [DataMember]
        public TaxFormType FormType { get; set; }

        /// <summary>
        /// ResultPort.CopyForm never assigns this list, so forms copied there keep
        /// PrintingDestinations as null.
        /// </summary>
        [DataMember] 
        public List<TaxFormDestination> PrintingDestinations { get; set; }

        [DataMember]
        public string Markup { get; set; }

        [IgnoreDataMember]
        public IEnumerable<ITaxField> GetFields => this.Fields;

        [IgnoreDataMember]
        public IEnumerable<TaxFormDestination> GetPrintingDestinations => this.PrintingDestinations;
    }
}
