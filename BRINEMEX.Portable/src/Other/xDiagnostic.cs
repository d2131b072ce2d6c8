using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Portable.Other
{
    /// <summary>
    /// Plain copy of a displayable diagnostic, its text already resolved.
    /// </summary>
    public class xDiagnostic
    {
        public int ApplicantID { get; set; }

        public DiagnosticType Type { get; set; }

        public string DescriptorID { get; set; }

        public string Title { get; set; }

        public string Summary { get; set; }

        public string Details { get; set; }

        public xLocation Location { get; set; }
    }
}
