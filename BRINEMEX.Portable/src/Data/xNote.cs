/*
 * A note attached to structure data, with an optional flag and priority, creation and modification
 * times, the Guid recorded as its last modifier and a removal flag.
 */
using System;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Data
{
    [DataContract]
    public class xNote : IStructureNote
    {
        [DataMember]
        public NoteFlag? Flag { get; set; }
        [DataMember]
        public string Note { get; set; }
        [DataMember]
        public byte? Priority { get; set; }
        [DataMember]
        public DateTime DateCreated { get; set; }
        [DataMember]
        public DateTime DateModified { get; set; }
        [DataMember]
        public Guid? ModifiedBy { get; set; }
        [DataMember]
        public bool IsRemoved { get; set; }
    }
}
