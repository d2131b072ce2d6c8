/*
 * Serializable transfer object for an exported file whose content travels as a string, together
 * with its source and file name.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace BRINEMEX.Portable.ServiceModels
{
    [DataContract]
    [DebuggerDisplay("{" + nameof(_DebuggerDisplay) + ",nq}")]
    public class ExportedEncodedFileDTO
    {
        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public string EncodedFileContent { get; set; }

        [DataMember]
        public string FileName { get; set; }


        /// <summary>
        /// Debugger-only label, left out of the contract. A null content shows as length 0, as in
        /// 'a.txt', Length: 0.
        /// </summary>
        [IgnoreDataMember]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        // ReSharper disable once UnusedMember.Local
        private string _DebuggerDisplay => $"'{FileName}', Length: {EncodedFileContent?.Length ?? 0}";
    }
}
