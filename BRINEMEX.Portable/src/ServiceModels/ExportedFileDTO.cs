/*
 * Serializable transfer object for an exported file carried as raw bytes, together with its source
 * and name.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace BRINEMEX.Portable.ServiceModels
{
    [DataContract]
    [DebuggerDisplay("{" + nameof(_DebuggerDisplay) + ",nq}")]
    public class ExportedFileDTO
    {
        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public byte[] FileContent { get; set; }

        [DataMember]
        public string Name { get; set; }


        /// <summary>
        /// Debugger-only label, left out of the contract. A null FileContent shows as 0 bytes
        /// instead of throwing.
        /// </summary>
        [IgnoreDataMember]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        // ReSharper disable once UnusedMember.Local
        private string _DebuggerDisplay => $"'{Name}' ({FileContent?.Length ?? 0} bytes)";
    }
}
