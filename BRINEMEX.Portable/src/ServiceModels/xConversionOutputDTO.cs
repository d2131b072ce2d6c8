/*
 * Response body for a conversion: a converted file plus an identifier that each new instance fills
 * with a fresh Guid.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace BRINEMEX.Portable.ServiceModels
{
    [DataContract]
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class xConversionOutputDTO
    {
        [DataMember]
        public Guid ID { get; set; } = Guid.NewGuid();
        [DataMember]
        public xPortableFileDTO Payload { get; set; }

        [IgnoreDataMember]
        string _DebuggerDisplay => $"'{Payload?.FileName}' ({Payload?.Length} bytes)";
    }
}
