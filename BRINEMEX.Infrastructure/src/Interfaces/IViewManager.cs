/*
 * Generates structure items for the autofill, review, online and debug views from a request.
 * Review, online and debug also take the results, and online additionally takes the tax services
 * and filing type.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IViewManager
    {
        IEnumerable<IStructureItem> GenerateAutoFill(IDataRequest request);
        IEnumerable<IStructureItem> GenerateReview(IDataRequest request, IResultHelper helper, IFiling file);
        IEnumerable<IStructureItem> GenerateOnline(IDataRequest request, IResultHelper helper, IFiling file, IEnumerable<ITaxService> services, FilingType type);
        IEnumerable<IStructureItem> GenerateDebug(IDataRequest request, IResultHelper results, IEnumerable<IGlobalItem> globals);
    }
}
