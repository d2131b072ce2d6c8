// Stand-in for CalcWrapperLibrary, the outside tax calculation engine that 014's CalcProvider
// calls (it is not in the codebase). Compiled into the library with part 014. It computes no tax:
// a run gives one return per plan holding the run's globals and the plan's data as the return's
// pages (each item gives its page one field per value entered, under the item's keyword and coded
// as the print queue holds it: an amount in cents, a whole number, any other value as text; an
// item that names no page, as the data of a fixed interview page, goes on the return's main form,
// named (in three characters, as every form) after the tax type: T1A, T2A ...).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;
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
            var calc = new xCalcData();
            foreach (var plan in plans.Where(p => !p.IsRemoved))
            {
                var pages = new List<xPage>();
                AddPages(pages, plan.GetData, (type + "A").Substring(0, 3));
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

        private static void AddPages(List<xPage> pages, IEnumerable<IStructureData> items, string mainForm)
        {
            foreach (var item in items?.Where(q => !q.GetIsRemoved) ?? Enumerable.Empty<IStructureData>())
            {
                var values = item.GetValues?.Where(q => q.Value != null).ToList();
                if (values?.Count > 0)
                {
                    var id = string.IsNullOrEmpty(item.GetPage) ? mainForm : item.GetPage;
                    var page = pages.FirstOrDefault(q => q.ID == id);
                    if (page == null) pages.Add(page = new xPage { ID = id });
                    foreach (var value in values)
                        page.Fields.Add(Field(System.Convert.ToInt32(item.GetID.GetVal(PartKey.Keyword)), value));
                }
                AddPages(pages, item.GetChildren, mainForm);
            }
        }

        private static xField Field(int keyword, IValueData value)
        {
            switch (value.Type)
            {
                case ValType.Currency: return new xField { ID = keyword, Type = value.Type, Code = CalcValueCode.Cents64, Value = (long)(decimal.Parse(value.Value, CultureInfo.InvariantCulture) * 100) };
                case ValType.Integer: return new xField { ID = keyword, Type = value.Type, Code = CalcValueCode.Integer32, Value = value.Value };
                default: return new xField { ID = keyword, Type = value.Type, Code = CalcValueCode.Numeric, Value = value.Value };
            }
        }
    }
}
