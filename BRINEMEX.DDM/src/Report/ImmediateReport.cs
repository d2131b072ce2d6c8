using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Report
{
    /// <summary>
    /// Immediate (message) report: one section whose children are an element per applicant (with
    /// its name from the applicant selector) holding that applicant's messages, bad news first.
    /// </summary>
    internal class ImmediateReport : ReportSection
    {
        internal ImmediateReport(IDDMReportContext ddmContext)
            : base("Messages", "Message", ddmContext)
        {
            if (ddmContext != null)
                SetLanguage(ddmContext.Language);
            SetApplicantSelector(null);
            SetDescriptorSelector(null);
        }
    }
}
