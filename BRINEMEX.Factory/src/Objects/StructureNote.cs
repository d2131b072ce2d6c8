/*
 * Holds a note attached to a structure item: created and modified timestamps and the modifying
 * user come from the constructor, while flag, text and priority start null and are set afterwards.
 */
namespace BRINEMEX.Factory.Objects {
    using System;

    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    public class StructureNote : IStructureNote {
        #region Constructors

        public StructureNote(DateTime created, DateTime modified, Guid? user) {
            this.DateCreated = created;
            this.DateModified = modified;

            this.ModifiedBy = user;
            this.Flag = null;
            this.Note = null;
            this.Priority = null;
        }

        #endregion
        #region IStructureNote Members

        public NoteFlag? Flag { get; set; }

        public string Note { get; set; }

        public byte? Priority { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateModified { get; set; }

        public Guid? ModifiedBy { get; set; }

        /// <summary>
        /// IsRemoved is not set by the constructor, so a new note starts with it false.
        /// </summary>
        public bool IsRemoved { get; set; }

        #endregion
    }
}
