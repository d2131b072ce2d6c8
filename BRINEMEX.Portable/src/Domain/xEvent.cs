/*
 * Holds one logged event as a data contract with no logic: all nine properties are serialized
 * members, exposed to callers through IEventData, with Type and Status taken from the shared
 * infrastructure enums.
 */
using System;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Domain
{
    /// <summary>
    /// Serializable event logged on a plan.
    /// </summary>
    [DataContract]
    [Serializable]
    public class xEvent : IEventData
    {
        [DataMember]
        public Guid EventID { get; set; }
        [DataMember]
        public DateTime DateStamp { get; set; }
        [DataMember]
        public EventType Type { get; set; }
        [DataMember]
        public EventStatus Status { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Param { get; set; }
        [DataMember]
        public string Array { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string Description { get; set; }
    }
}
