/*
 * Live plan for one applicant, with a removal flag, sync stamps, events and a live session. Data
 * and events each have their own reader-writer lock. SetLiveSession takes a Lazy<ILiveSession>,
 * which builds the session only when its value is first read. HasLive and LiveInitialized can
 * therefore be checked before LiveData is touched. Sync takes an IPlanData and event data and
 * returns a DateTime.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    using System;
    using System.Collections.Generic;
    using BRINEMEX.Infrastructure.Interfaces;

    public interface IPlan {
        short ApplicantID { get; }
        short PlanID { get; }

        bool IsRemoved { get; set; }

        DateTime DateModified { get; set; }

        DateTime LastSync { get; }

        DateTime LastSyncCheck { get; set; }

        DateTime Sync(IPlanData data, IEnumerable<IEventData> refresh);

        System.Threading.ReaderWriterLockSlim LockData { get; }

        System.Threading.ReaderWriterLockSlim LockEvents { get; }

        void SetLiveSession(Lazy<ILiveSession> constructor);

        void SetEvents(IEnumerable<IEventData> data);

        bool SetSpecialGroup(IStructureItem item, Func<IEnumerable<IStructureItem>> generate);

        bool AddEvent(IEventData data);

        bool HasLive();

        bool LiveInitialized();

        bool HasEvents();

        ILiveSession LiveData { get; }

        IEnumerable<IEventData> Events { get; }

        void Cleanup();
    }
}
