/*
 * Holds one event record. Its ID, time stamp, type and status are fixed by the constructor and
 * exposed read-only, while Name, Param, Array, Message and Description are settable text that
 * starts as null.
 */
using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.Domain
{
    /// <summary>
    /// Представляет класс логгера событий в BRINEMEX.
    /// </summary>
    public class EventData : IEventData
    {
        private readonly Guid eventID;
        private readonly DateTime dateStamp;
        private readonly EventType type;
        private readonly EventStatus status;

        /// <summary>
        /// The dateStam argument becomes DateStamp; no argument is validated, and each is stored as
        /// given.
        /// </summary>
        public EventData(Guid eventID, DateTime dateStam, EventType type, EventStatus status)
        {
            this.eventID = eventID;
            this.dateStamp = dateStam;
            this.type = type;
            this.status = status;
            Name = null;
            Param = null;
            Array = null;
            Message = null;
            Description = null;
        }

        public Guid EventID => eventID;

        public DateTime DateStamp => dateStamp;

        public EventType Type => type;

        public EventStatus Status => status;

        /// <summary>
        /// Unlike the four fields above, these text properties can be changed at any time after
        /// construction.
        /// </summary>
        public string Name { get; set; }

        public string Param { get; set; }

        public string Array { get; set; }

        public string Message { get; set; }

        public string Description { get; set; }
    }
}
