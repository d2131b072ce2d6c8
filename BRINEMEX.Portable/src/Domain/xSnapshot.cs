/*
 * A saved snapshot with an id, a date stamp and a raw byte buffer; the constructor leaves the
 * buffer null until one is assigned.
 */
using System;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Domain
{
    [DataContract]
    [Serializable]
    public class xSnapshot : ISnapshotData
    {
        public xSnapshot()
        {
            Buffer = null;
        }

        [DataMember]
        public Guid SnapshotID { get; set; }
        [DataMember]
        public DateTime DateStamp { get; set; }
        [DataMember]
        public byte[] Buffer { get; set; }
    }
}
