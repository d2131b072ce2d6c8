using System;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Domain;

namespace BRINEMEX.IO
{
    /// <summary>
    /// Outlines and event used to record why given data was healed.
    /// </summary>
    public class DataHealEvent : IEventData
    {
        /// <summary>
        /// Creates a new event instance.
        /// </summary>
        /// <returns>A new instance of the event.</returns>
        public DataHealEvent()
        {
            Param = ConfigValues.Instance.Version;
        }

        /// <summary>
        /// A factory method that serves the same purpose as the constructor.
        /// </summary>
        /// <returns>A new instance info this class</returns>
        public static DataHealEvent Create()
        {
            return new DataHealEvent();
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
        public string Name { get; }

        /// <summary>
        /// The level of seriousness associated with an event.
        /// </summary>
        public EventType Type { get; } = EventType.Heal;

        /// <summary>
        /// Additional event data, which is sometimes a version or other freeform string representation of information.
        /// </summary>
        public string Param { get; set; }

        /// <summary>
        /// The progress or final state of an event at the time it was registered.
        /// </summary>
        public EventStatus Status { get; } = EventStatus.Healed;

        /// <summary>
        /// An array that further defines the source of an event.
        /// </summary>
        public string Array { get; set; }

        /// <summary>
        /// An explanation of an event.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// A message associated with an event.
        /// </summary>
        public string Message { get;  }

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
        public static implicit operator xEvent(DataHealEvent source)
        {
            return DomainPort.CopyEventData(source);
        }
        #endregion
    }
}
