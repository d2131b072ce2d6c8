/*
 * Serializable wrapper that pairs an imported xFiling with the source string it came from.
 */
using System.Diagnostics;
using System.Runtime.Serialization;
using BRINEMEX.Portable.Domain;

namespace BRINEMEX.Portable.ServiceModels
{
    [DataContract]
    [DebuggerDisplay("{" + nameof(_DebuggerDisplay) + ",nq}")]
    public class ImportedFilingDTO
    {
        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public xFiling Filing { get; set; }


        /// <summary>
        /// Debugger-only label, not serialized. With a null Filing the ?. gives null, which prints
        /// as nothing, so the label reads Source ''.
        /// </summary>
        [IgnoreDataMember]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        // ReSharper disable once UnusedMember.Local
        private string _DebuggerDisplay => $"{Source} '{Filing?.FilingID}'";
    }
}
