namespace BRINEMEX.Infrastructure.Interfaces {

    using System.Collections.Generic;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>
    /// Live, evaluated data for one plan, built lazily through IPlan.SetLiveSession.
    /// </summary>
    public interface ILiveSession {
        IEnumerable<IGlobalItem> GetGlobals();
        IGlobalLive GetGlobal(string key);

        /// <summary>
        /// True when globals changed, so callers can decide whether to resend them.
        /// </summary>
        bool GlobalsChanged { get; }

        IEnumerable<ITocLive> GetToc(LanguageEnum lang);
        ITocLive AddPage(IdentifierPath page);
        bool RemovePage(IdentifierPath page);

        IEnumerable<IStructureItem> GetPage(IdentifierPath page);

        string GetPageName(IdentifierPath page);

        /// <summary>
        /// MergeData applies stored data.
        /// </summary>
        bool MergeData(IEnumerable<IStructureData> data);

        void FlagDirty(IEnumerable<IStructureData> data);

        /// <summary>
        /// IntegrateData applies items under an integration context that describes the event and
        /// scope.
        /// </summary>
        bool IntegrateData(IEnumerable<IStructureItem> data, IDataIntegrationContext integrationContext);

        IStructureItem GetGroup(StructureKey key);

        IEnumerable<IStructureItem> GetData();
        /// <summary>
        /// This overload filters by relevance; ExportData below also keeps groups removed by
        /// relevance.
        /// </summary>
        IEnumerable<IStructureItem> GetData(IRelevanceContext context);

        /// <summary>
        /// Exports the data for a plan
        /// </summary>
        /// <remarks>
        /// Exports a list of items including those that are marked as removed data groups because of relevance changes.
        /// </remarks>
        /// <returns>The data.</returns>
        IEnumerable<IStructureItem> ExportData();

        /// <summary>
        /// Regenerate, CleanData, Purge and Cleanup are separate teardown and reset steps.
        /// </summary>
        void Regenerate();

        void CleanData();

        void Purge();

        void Cleanup();
    }
}
