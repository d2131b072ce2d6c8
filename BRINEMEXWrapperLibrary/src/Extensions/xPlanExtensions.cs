/*
 * Finds a plan's keyword data by matching the K part of each data identifier to the keyword ID,
 * and gathers binary records from all of a plan's data.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable.Data;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Keywords.Binary;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class xPlanExtensions
    {
        public static string GetKeywordData(this xPlan source,
            int kwID, byte valID = (byte)ValType.Val1)
        {
            string result = null;
            if (source != null)
            {
                // Only the first match is used. With no match, the null data makes the xData
                // extension return null.
                var data = source.Data.FirstOrDefault(
                    x => x.ID.CompareIdentPart(PartKey.K, kwID));

                result = data.GetKeywordData(valID);
            }
            return result;
        }

        public static int? GetKeywordDataAsInteger(this xPlan source,
            int kwID, byte valID = (byte)ValType.Val1)
        {
            int? result = null;
            if(source != null)
            {
                var data = source.Data.FirstOrDefault(
                    x => x.ID.CompareIdentPart(PartKey.K, kwID));

                result = data.GetKeywordDataAsInteger(valID);
            }
            return result;
        }

        public static IBinaryRecord[] GetKeywordRecords(this xPlan source, ITaxContext taxContext)
        {
            var results = new List<IBinaryRecord>();
            if(source != null)
            {
                // Removed data elements are skipped, and the remaining records are joined in data
                // order.
                results.AddRange(
                    source.Data.Where(x => !x.IsRemoved)
                    .SelectMany(x => x.GetKeywordRecords(taxContext)));
            }
            return results.ToArray();
        }
    }
}
