/*
 * Reads one keyword value from a filing by walking through applicant, plan, keyword and value in
 * turn.
 */
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable.Domain;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class xFilingExtensions
    {
        public static string GetKeywordData(this xFiling source,
            short applicantID, short planID, int kwID, byte valID = (byte)ValType.Val1)
        {
            string result = null;
            if(source != null)
            {
                BRINEMEX.IO.ConversionCore.TraceVerboseMessage("Filing '{0}'", source.FilingID);
                // Picks the first non-removed applicant with the given ID. If none matches, the
                // null applicant makes the rest of the chain return null.
                var applicant = source.Applicants.FirstOrDefault(
                    x => !x.IsRemoved && x.ApplicantID == applicantID);

                result = applicant.GetKeywordData(planID, kwID, valID);
            }
            return result;
        }
    }
}
