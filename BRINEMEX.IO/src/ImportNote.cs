using System;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;

namespace BRINEMEX.IO
{
    /// <summary>
    /// Encapsulates a structure note used in exports, imports, etc.
    /// </summary>
    public class ImportNote : IStructureNote
    {
        public ImportNote()
        {
            DateCreated = DateModified = DateTime.UtcNow;
        }

        #region Properties
        /// <summary>
        /// The display note.
        /// </summary>
        public NoteFlag? Flag { get; set; } = NoteFlag.Informational;

        /// <summary>
        /// The numeric and/or string code that represents the note.
        /// </summary>
        public string Note { get; set; } = EventType.Import.ToString();

        /// <summary>
        /// The day the note was created.
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// The day the note was modified.
        /// </summary>
        public DateTime DateModified { get; set; }

        /// <summary>
        /// A convenience value that indicates whether or not the target has been marked for removal.
        /// </summary>
        /// <remarks>
        /// If this value is false, the target is provisioned.  If it is true, it remains available for auditing purposes until it is removed.
        /// </remarks>
        public bool IsRemoved { get; set; }

        /// <summary>
        /// An indication of the importance of the item versus other items that may also be retrieved.
        /// </summary>
        public byte? Priority { get; set; }

        /// <summary>
        /// The identity of an agent that modified the entry.
        /// </summary>
        public Guid? ModifiedBy { get; set; }
        #endregion

        #region Statics
        /// <summary>
        /// Encapsulates a new import operation.
        /// </summary>
        /// <returns>The new instance.</returns>
        public static ImportNote FromEvent(ImportEvent importEvent)
        {
            if (importEvent == null)
            {
                throw new ArgumentNullException();
            }
            return new ImportNote
            {
                Note = "^" + importEvent.EventID.ToString()
            };
        }
        #endregion

        #region Operators
        /// <summary>
        /// Implicitly converts the instance to an <see cref="xNote"/>.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>The converted <see cref="xNote"/>.</returns>
        public static implicit operator xNote(ImportNote source)
        {
            return DataPort.CopyNote(source, null);
        }
        #endregion
    }
}
