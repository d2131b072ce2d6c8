/*
 * Central entry point for a filing's data, where every method takes an IDataRequest first:
 * filings, applicants, plans and their structure data, messages, events, snapshots, and cached
 * diagnostics and calculation results. It also exposes the settings, event, view and result
 * managers. Mutators mostly report success as a bool, while the cache and buffer setters return
 * nothing.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Interfaces.Calc;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface ISessionManager
    {
        ISettingsProvider Settings { get; }
        IEventManager Events { get; }
        IViewManager Views { get; }
        IResultManager Results { get; }

        void AddMessage(IDataRequest request, IMessageBase message);
        ISession GetSession(IDataRequest request);
        IRelevanceContext GetRelevanceContext(IDataRequest request);
        /// <summary>
        /// complete defaults to false; passing true asks for the complete filing.
        /// </summary>
        IFiling GetFiling(IDataRequest request, bool complete = false);
        bool ImportFiling(IDataRequest request, IFilingData data);
        bool UpdateFiling(IDataRequest request, IFilingData data);
        bool DeleteFiling(IDataRequest request);

        /// <summary>
        /// GetSharedGlobals reads the shared globals for the request, while CreateSharedGlobals
        /// further down builds them.
        /// </summary>
        IEnumerable<IGlobalLive> GetSharedGlobals(IDataRequest request);
        bool FilingExists(IDataRequest request);
        bool UnloadFiling(IDataRequest request);

        IEnumerable<IApplicant> GetApplicants(IDataRequest request);
        IApplicant GetApplicant(IDataRequest request);
        bool AddApplicant(IDataRequest request);
        bool ImportApplicant(IDataRequest request, IApplicantData data);
        bool UpdateApplicant(IDataRequest request, IApplicantData data);
        bool DeleteApplicant(IDataRequest request);

        IEnumerable<IPlan> GetPlans(IDataRequest request);
        IPlan GetPlan(IDataRequest request);
        /// <summary>
        /// GetPlanData and PersistPlanData read and write the same IStructureData sequence for the
        /// plan in the request.
        /// </summary>
        IEnumerable<IStructureData> GetPlanData(IDataRequest request);
        void PersistPlanData(IDataRequest request, IEnumerable<IStructureData> data);
        bool AddPlan(IDataRequest request);
        bool ImportPlan(IDataRequest request, IPlanData data);
        bool UpdatePlan(IDataRequest request, IPlanData data);
        bool DeletePlan(IDataRequest request);
        bool UpdateData(IDataRequest request, IEnumerable<IStructureData> data);
        bool InitializePlan(IDataRequest request, IEnumerable<IStructureData> data);

        void RefreshApplicantValues(IDataRequest request);

        IEnumerable<IMessageBase> GetMessages(IDataRequest request);
        IEnumerable<IEventData> GetEvents(IDataRequest request);
        bool AddEvent(IDataRequest request, IEventData data);

        IEnumerable<ISnapshotData> GetSnapshots(IDataRequest request);
        ISnapshotData GetSnapshot(IDataRequest request, Guid snapshotID);
        bool AddSnapshot(IDataRequest request, ISnapshotData data);
        bool DeleteSnapshot(IDataRequest request, Guid snapshotID);

        /// <summary>
        /// Diagnostics are cached as IDDMData through their own get and set pair, apart from the
        /// ICalcData cache below.
        /// </summary>
        IDDMData GetCachedDiagnostics(IDataRequest request);
        void SetCachedDiagnostics(IDataRequest request, IDDMData data);
        
        /// <summary>
        /// Selects cached data by event type; both this getter and SetCachedData take useLock, so
        /// the caller decides whether the cache access is locked.
        /// </summary>
        ICalcData GetCachedData(IDataRequest request, Enums.EventType type, bool useLock);
        void SetCachedData(IDataRequest request, ICalcData data, bool useLock);
        void ClearCachedData(IDataRequest request);
        void ClearCachedStatus(IDataRequest request);
        void SetCacheLvel(IDataRequest request, byte level);
        bool PurgeData(IDataRequest request);
        IEnumerable<IGlobalLive> CreateSharedGlobals(IDataRequest request);
        string GetFilingName(IDataRequest request);
        void SaveCFBuffer(IDataRequest request, ICalcData data);

        /// <summary>
        /// Looks up the given text in help content for the request and returns the result as a
        /// string.
        /// </summary>
        string SearchHelp(IDataRequest request, string StringToFind);
    }
}
