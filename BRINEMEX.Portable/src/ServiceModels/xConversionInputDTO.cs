/*
 * Request body for a conversion: one encoded file plus global-value parameters, with a debugger
 * display that shows the file name and content length even when the payload is null.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
namespace BRINEMEX.Portable.ServiceModels
{
    [DataContract]
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class xConversionInputDTO
    {
        [DataMember]
        public xPortableFileDTO Payload { get; set; }
        [DataMember]
        public List<Common.xGlobalValue> Parameters { get; set; }

        [IgnoreDataMember]
        string _DebuggerDisplay => $"'{Payload?.FileName}' ({Payload?.Length} bytes)";

    }
}
