/*
 * Bundles a return's PDF bytes, its pages, and drilldown rules keyed by string and mapped to
 * IFormFields.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Interfaces.Library;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IReturnSummary
    {
        byte[] PdfBuffer { get; }
        IEnumerable<IReturnPage> TaxForms { get; }
        IDictionary<string, IFormFields> DrilldownRules { get; }
    }
}
