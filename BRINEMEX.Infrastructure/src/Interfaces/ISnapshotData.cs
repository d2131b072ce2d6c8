/*
 * One stored snapshot: its Guid, date stamp and raw byte buffer.
 */
using System;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface ISnapshotData
    {
        Guid SnapshotID { get; }
        DateTime DateStamp { get; }
        byte[] Buffer { get; }
    }
}
