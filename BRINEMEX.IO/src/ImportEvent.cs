using System;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Domain;

namespace BRINEMEX.IO
{
    /// <summary>
    /// Encapsulates an import event that is generated during import sessions.
    /// </summary>
    public class ImportEvent : IEventData
    {
        /// <summary>
        /// Creates a new event instance.
        /// </summary>
        /// <returns>A new instance of the event.</returns>
        public ImportEvent()
        {
        }

        /// <summary>
        /// Creates a new event instance.
        /// </summary>
        /// <param name="name">The name of the event.</param>
        /// <param name="version">The version of the event.</param>
        /// <returns>A new instance of the event.</returns>
        protected ImportEvent(string name, string version)
            : this()
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(version))
            {
                throw new ArgumentNullException();
            }

            Name = name;
            Param = version;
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
        public EventType Type { get; } = EventType.Import;

        /// <summary>
        /// Additional event data, which is sometimes a version or other freeform string representation of information.
        /// </summary>
        public string Param { get; private set; }

        /// <summary>
        /// The progress or final state of an event at the time it was registered.
        /// </summary>
        public EventStatus Status { get; private set; }

        /// <summary>
        /// An array that further defines the source of an event.
        /// </summary>
        public string Array { get; }

        /// <summary>
        /// A message associated with an event.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// An explanation of an event.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// The time the event was created.
        /// </summary>
        public DateTime DateStamp { get; } = DateTime.UtcNow;
        #endregion

        #region Statics
        /// <summary>
        /// Encapsulates a new import operation.
        /// </summary>
        /// <returns>The new instance.</returns>
        public static ImportEvent FromImporter(IExternalImporter importer, IImportContext context)
        {
            return new ImportEvent(importer.Name, context.Version);
        }
        #endregion

        #region Operators
        /// <summary>
        /// Performs an implict conversion.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>The converted result.</returns>
        public static implicit operator xEvent(ImportEvent source)
        {
            return DomainPort.CopyEventData(source);
        }
        #endregion

        #region Internals
        internal void SetStatus(bool? dataFound)
        {
            Status = _CalculateStatus(dataFound);
        }

        /// <summary>
        /// Calculates the status to assign to the event.
        /// </summary>
        /// <param name="dataFound">A parameter that indicates if data was found.  Can be set to null to indicate not attempted.</param>
        /// <returns>The status to assign to the event.</returns>
        protected static EventStatus _CalculateStatus(bool? dataFound)
        {
            // null means not attempted.
            // true means good.
            // false means failed.
            if (dataFound == null)
            {
                return EventStatus.Warning;
            }
            if (dataFound == false)
            {
                return EventStatus.Failure;
            }
            return EventStatus.Success;
        }
        #endregion
    }
}
