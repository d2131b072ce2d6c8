/*
 * Holds a snapshot's ID, time stamp and optional bytes, all set once in the constructor. Buffer is
 * null when no array is passed; otherwise it returns the same array reference the caller gave.
 */
using System;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.Domain
{
    public class SnapshotData : ISnapshotData
    {
        private readonly Guid id;
        private readonly DateTime date;
        private readonly byte[] strm;

        public SnapshotData(Guid id, DateTime date, byte[] strm = null)
        {
            this.id = id;
            this.date = date;
            this.strm = strm;
        }

        public Guid SnapshotID => id;

        public DateTime DateStamp => date;

        public byte[] Buffer => strm;
    }
}
