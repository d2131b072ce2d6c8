/*
 * One form in ITaxReturn.GetTaxForms: its name and ID, fields, three jurisdiction values,
 * orientation, type, printing destinations and markup, all read-only.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces.Modules
{
    public interface ITaxForm
    {
        string Name { get; }
        string ID { get; }
        /// <summary>
        /// Page and Instance are nullable, so a form can carry neither.
        /// </summary>
        ushort? Page { get; }
        short? Instance { get; }
        IEnumerable<ITaxField> GetFields { get; }       
        TaxFormJurisdiction PageJur { get; }
        TaxFormJurisdiction PageJurPrint { get; }
        TaxFormJurisdiction PageJurEFile { get; }
        TaxFormOrientation Orientation { get; }
        TaxFormType FormType { get; }
        IEnumerable<TaxFormDestination> GetPrintingDestinations { get; }
        string Markup { get; }
    }
}
