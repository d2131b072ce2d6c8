/*
 * Serializable transfer object carrying a source string and a list of xData items.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using BRINEMEX.Portable.Data;

namespace BRINEMEX.Portable.ServiceModels
{
    [DataContract]
    [DebuggerDisplay("{" + nameof(_DebuggerDisplay) + ",nq}")]
    public class PartialDataDTO
    {
        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public List<xData> Data { get; set; }


        /// <summary>
        /// Debugger-only item count, left out of the contract. A null Data list shows as Count: 0
        /// items instead of throwing.
        /// </summary>
        [IgnoreDataMember]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        // ReSharper disable once UnusedMember.Local
        private string _DebuggerDisplay => $"Count: {Data?.Count ?? 0} items";
    }
}
