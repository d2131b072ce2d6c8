/*
 * Report wrapper around a list of results, filled by ResultPort.CopyReport.
 */
namespace BRINEMEX.Portable.Result
{
    using System.Collections.Generic;

    public class xReport
    {
        public List<xResult> Results { get; set; }
    }
}
