/*
 * Copies each active applicant's plan, together with the live data items that are relevant to it,
 * into export objects. GetCalcSet walks the applicants, and AppendData recursively copies the
 * filtered structure tree.
 */
using System.Linq;
using System.Collections.Generic;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;

using BRINEMEX.Portable.Data;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Portable;

namespace BRINEMEX.Utilities
{
    public static class DataExport
    {
        /// <summary>
        /// Applicants are taken in ApplicantID order and removed ones are skipped. An applicant
        /// whose plans include no unremoved plan matching r.PlanID adds nothing.
        /// </summary>
        public static IEnumerable<xPlan> GetCalcSet(IFiling filing, ISessionManager session, IDataRequest request)
        {
            List<xPlan> x = new List<xPlan>();

            foreach (IApplicant applicant in filing.Applicants.Where(q => !q.IsRemoved).OrderBy(o => o.ApplicantID))
            {
                IDataRequest r = new DataRequest(request) { ApplicantID = applicant.ApplicantID };

                // must have before extracting data
                IRelevanceContext context = session.GetRelevanceContext(r);

                IPlan iplan = applicant.Plans.FirstOrDefault(q => q.PlanID == r.PlanID && !q.IsRemoved);
                if (iplan != null)
                {
                    xPlan plan = iplan.CopyPlan();
                    plan.Data = new List<xData>();

                    AppendData(plan.Data, iplan.LiveData.GetData(), context);

                    x.Add(plan);
                }
            }

            return x;
        }

        /// <summary>
        /// An item that fails FilterSelf is dropped together with all its children. Notes is set to
        /// null on every copy.
        /// </summary>
        static void AppendData(List<xData> data, IEnumerable<Infrastructure.Interfaces.IStructureItem> source, IRelevanceContext context)
        {
            foreach (IStructureLive iitem in source.Where(q => q.FilterSelf(context)))
            {
                xData newitem = new xData();
                newitem.ID = iitem.ID.CopyIdentifier();
                newitem.Children = new List<xData>();
                newitem.Values = iitem.Values.ExportValues();
                newitem.Notes = null;
                newitem.IsRemoved = iitem.IsRemoved;
                newitem.Page = iitem.Page;

                if (iitem.Children.Any()) AppendData(newitem.Children, iitem.Children, context);

                data.Add(newitem);
            }
        }
    }
}
