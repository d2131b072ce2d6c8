/*
 * Reads keyword values and binary records from an applicant by picking its first non-removed plan
 * with a given plan ID and passing the work to the plan extensions. Each step accepts null, so a
 * missing applicant, plan or keyword comes back as null rather than as an exception.
 */
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Keywords.Binary;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class xApplicantExtensions
    {
        public static string GetKeywordData(this xApplicant source, 
            short planID, int kwID, byte valID = (byte)ValType.Val1)
        {
            string result = null;
            if (source != null)
            {
                var plan = System.Linq.Enumerable.FirstOrDefault(source.Plans,
                    x => !x.IsRemoved && x.PlanID == planID);

                // When no plan matches, plan is null, and the plan extension returns null for it.
                result = plan.GetKeywordData(kwID, valID);
            }
            return result;
        }

        public static string GetFormattedKeywordData(this xApplicant source,
            short planID, int kwID, KeywordDataType type, byte valID = (byte)ValType.Val1)
        {
            string result = null;
            var data = source.GetKeywordData(planID, kwID, valID);
            // Formatting runs only when raw data exists, so a missing value stays null instead of
            // being formatted.
            if (data != null)
            {
                var formatter = new RetroTaxFieldFormatter();
                result = formatter.Format(data, type);
            }
            return result;
        }

        public static int? GetKeywordDataAsInteger(this xApplicant source,
            short planID, int kwID, byte valID = (byte)ValType.Val1)
        {
            int? result = null;
            if (source != null)
            {
                var plan = System.Linq.Enumerable.FirstOrDefault(source.Plans,
                    x => !x.IsRemoved && x.PlanID == planID);

                result = plan.GetKeywordDataAsInteger(kwID, valID);
            }
            return result;
        }

        public static IBinaryRecord[] GetKeywordRecords(this xApplicant source, ITaxContext taxContext)
        {
            if (source != null)
            {
                BRINEMEX.IO.ConversionCore.TraceVerboseMessage("Applicant '{0}'", source.ApplicantID);
                IBinaryRecord[] result = null;
                if (source != null)
                {
                    // Q01 Applicant
                    var plan = source.Plans.FirstOrDefault(x => !x.IsRemoved && x.PlanID == (byte)xPlanType.QueryB);
                    if (plan != null)
                    {
                        // The plan's data is traced before the records are built.
                        BRINEMEX.IO.ConversionCore.TraceData(plan.Data, null);
                        result = plan.GetKeywordRecords(taxContext);
                    }
                }
                // Callers always get an array, which is empty when the applicant is null or has no
                // such plan.
                return result ?? new IBinaryRecord[] { };
            }
            return new IBinaryRecord[] { };
        }
    }
}
