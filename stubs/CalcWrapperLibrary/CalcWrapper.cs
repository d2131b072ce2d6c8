// Stand-in for CalcWrapperLibrary, the outside tax calculation engine that 014's CalcProvider
// calls (it is not in the codebase). Compiled into the library with part 014. It computes no tax:
// a run gives one return per plan holding the run's globals and the plan's data as the return's
// pages (each item that names its page gives that page one field per value).
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Calc;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Calc;

namespace CalcWrapperLibrary
{
    public static class CalcWrapper
    {
        public static ICalcData RunCalc(TaxTypeEnum type, short year, IEnumerable<IGlobalValue> globals, IEnumerable<IPlanData> plans)
        {
            var calc = new xCalcData { Version = $"{(int)type}-{year}" };
            foreach (var plan in plans.Where(p => !p.IsRemoved))
            {
                var pages = new List<xPage>();
                AddPages(pages, plan.GetData);
                calc.ReturnData.Add(new xReturnData
                {
                    ApplicantID = plan.ApplicantID,
                    PlanID = plan.PlanID,
                    HasTaxReturn = pages.Count > 0,
                    Globals = globals.CopyGlobalValues(),
                    Pages = pages,
                });
            }
            return calc;
        }

        private static void AddPages(List<xPage> pages, IEnumerable<IStructureData> items)
        {
            foreach (var item in items?.Where(q => !q.GetIsRemoved) ?? Enumerable.Empty<IStructureData>())
            {
                if (!string.IsNullOrEmpty(item.GetPage))
                {
                    var page = pages.FirstOrDefault(q => q.ID == item.GetPage);
                    if (page == null) pages.Add(page = new xPage { ID = item.GetPage });
                    foreach (var value in item.GetValues ?? Enumerable.Empty<IValueData>())
                        page.Fields.Add(new xField { ID = value.ID, Value = value.Value, Type = value.Type });
                }
                AddPages(pages, item.GetChildren);
            }
        }
    }
}
