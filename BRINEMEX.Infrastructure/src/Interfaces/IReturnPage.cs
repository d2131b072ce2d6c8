/*
 * One page of a return: its name, id, number and instance, the jurisdictions used for printing,
 * e-filing and viewing, its fields and an SVG buffer.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IReturnPage
    {
        string PageName { get; }
        string PageId { get; }
        int PageNumber { get; }
        int PageInstance { get; }
        TaxFormJurisdiction PageJurPrint { get; }
        TaxFormJurisdiction PageJurEFile { get; }
        TaxFormJurisdiction PageJurView { get; }
        List<IReturnField> Fields { get; }
        string SvgBuffer { get; }
    }
}
