/*
 * Builds snapshot records around a byte payload. When an event is given, its ID and timestamp are
 * reused so the snapshot lines up with that event; otherwise a new Guid and the current UTC time
 * are stamped.
 */
using System;
using BRINEMEX.Infrastructure.Domain;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.Portable;

namespace BRINEMEX.Factory.Helpers
{
    public static class SnapshotFactory
    {
        public static ISnapshotData CreateNew(byte[] strm)
        {
            var eventId = Guid.NewGuid();
            return new SnapshotData(eventId, DateTime.UtcNow, strm);
        }


        public static ISnapshotData CreateFromEvent(IEventData eventData, byte[] strm)
        {
            if (eventData == null)
                return CreateNew(strm);

            return new SnapshotData(eventData.EventID, eventData.DateStamp, strm);
        }

        public static ISnapshotData CreateFromEvent(IEventData eventData, IReturnData data, TaxTypeEnum type)
        {
            // The return data is converted before the null check, so the conversion runs even when
            // no event is given.
            var ss = PrintQueuePort.ConvertToPrintQueue(data, type);
            if (eventData == null)
                return CreateNew(ss);

            return new SnapshotData(eventData.EventID, eventData.DateStamp, ss);
        }
    }
}
