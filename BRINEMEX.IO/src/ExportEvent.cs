using System;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Domain;

namespace BRINEMEX.IO
{
    /// <summary>
    /// Created an export event.
    /// </summary>
    public class ExportEvent : IEventData
    {
        /// <summary>
        /// Creates a new event instance.
        /// </summary>
        /// <returns>A new instance of the event.</returns>
        public ExportEvent()
        {
            Param = ConfigValues.Instance.Version;
        }

        /// <summary>
        /// Creates a new event instance.
        /// </summary>
        /// <returns>A new instance of the event.</returns>
        public ExportEvent(string name)
        {
            Name = name;
        }

        #region Properties
        /// <summary>
        /// The identifier for a specific event, which may mirror the identifier of a snapshot.
        /// </summary>
        public Guid EventID { get; } = Guid.NewGuid();

        /// <summary>
        /// The name of the source of an event or a snapshot.
        /// </summary>
        /// <remarks>See <see cref="Array"/> for usage information when an array is set.</remarks>
        public string Name { get; private set; }

        /// <summary>
        /// The level of seriousness associated with an event.
        /// </summary>
        public EventType Type { get; } = EventType.Export;

        /// <summary>
        /// Additional event data, which is sometimes a version or other freeform string representation of information.
        /// </summary>
        public string Param { get; private set; }

        /// <summary>
        /// The progress or final state of an event at the time it was registered.
        /// </summary>
        public EventStatus Status { get; set; }

        /// <summary>
        /// An array that further defines the source of an event.
        /// </summary>
        public string Array { get; }

        /// <summary>
        /// An explanation of an event.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// A message associated with an event.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// The time the event was created.
        /// </summary>
        public DateTime DateStamp { get; } = DateTime.UtcNow;
        #endregion

        #region Operators
        /// <summary>
        /// Performs an implict conversion.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>The converted result.</returns>
        public static implicit operator xEvent(ExportEvent source)
        {
            return DomainPort.CopyEventData(source);
        }
        #endregion
    }
}
