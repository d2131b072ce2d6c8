namespace BRINEMEX.Infrastructure.Interfaces {
    using System.Collections;
    using System.Collections.Generic;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Infrastructure.Interfaces.Providers;

    //Event manager separated from provider


    /// <summary>
    /// Events.
    /// </summary>
    public interface IEventManager {

        /// <summary>
        /// Raises the shared globals created event.
        /// </summary>
        /// <returns>The shared globals created.</returns>
        /// <param name="request">Request.</param>
        void OnSharedGlobalsCreated(IDataRequest request, ISessionManager session, ref List<IGlobalLive> shared);

        // Called just before Importing a filing - in case you need to modify some identifier like the Filing ID
        void OnFilingImport(IDataRequest request, ISessionManager session, ref IFilingData data);

        /// <summary>
        /// Post import notification.
        /// </summary>
        /// <returns>The filing imported.</returns>
        /// <param name="request">Request.</param>
        /// <remarks>
        /// We don't have a return value here or argument to
        /// the filing because the filing isn't set up for
        /// a live session yet until the cache is built
        /// This also means you can't syncronously call the
        /// session here ANYWHERE - the provider version
        /// however does allow DataService calls as the request
        /// is available and you can spin off a new session from there
        /// - really just from providers
        /// </remarks>
        void OnFilingImported(IDataRequest request, ISessionManager session);

        /// <summary>
        /// Raises the open filing event.
        /// </summary>
        /// <returns>True if response is handled.</returns>
        /// <param name="request">Request.</param>
        /// <param name="filing">Filing.</param>
        /// <param name="message">Message.</param>
        bool? OnOpenFiling(IDataRequest request, ISessionManager session, IFiling filing, out string message);

        /// <summary>
        /// On open plan event.
        /// </summary>
        /// <returns>True if response is handled.</returns>
        /// <param name="request">Request.</param>
        /// <param name="plan">Plan.</param>
        /// <param name="message">Message.</param>
        bool? OnOpenPlan(IDataRequest request, ISessionManager session, IPlan plan, out string message);

        /// <summary>
        /// Raises the on initialize plan event.
        /// </summary>
        /// <returns>True if response is handled.</returns>
        /// <param name="request">Request.</param>
        /// <param name="data">Data.</param>
        bool? OnInitializePlan(IDataRequest request, ISessionManager session, ref IEnumerable<IStructureData> data);

        /// <summary>
        /// Raises the on live plan event.
        /// </summary>
        /// <returns>True if response is handled.</returns>
        /// <param name="request">Request.</param>
        /// <param name="plan">Plan.</param>
        bool? OnLoadedPlan(IDataRequest request, IPlan plan, ILiveSession live);

        /// <summary>
        /// Raises the update data event - when update is called with recurse
        /// the actual call is on a new session with recurse flag set
        /// </summary>
        /// <returns>True if response is handled.</returns>
        /// <param name="request">Request.</param>
        /// <param name="data">Data.</param>
        bool? OnUpdateData(IDataRequest request, ISessionManager session, IEnumerable<IStructureData> data, bool recursing = false);

        /// <summary>
        /// Raises the on get data event.
        /// </summary>
        /// <returns>True if response is handled.</returns>
        /// <param name="request">Request.</param>
        /// <param name="items">Items.</param>
        bool? OnGetData(IDataRequest request, ISessionManager session, ref IEnumerable<IStructureItem> items);

        /// <summary>
        /// Events on forms that need to be submitted.
        /// We make a new session here so its independant of open filings and/or plans
        /// </summary>
        /// <returns><c>true</c>, if form was submitted, <c>false</c> otherwise.</returns>
        /// <param name="request">Request.</param>
        /// <param name="form">Form.</param>
        /// <param name="data">Data.</param>
        /// <param name="globals">Globals.</param>
        bool? OnSubmitForm(IDataRequest request, ISessionManager session, IConversionProvider conversion, IOnlineProvider online, string form, IEnumerable<IStructureData> data, out IEnumerable<IGlobalValue> globals);

        /// <summary>
        /// Request a form from the WP server via FFE.
        /// </summary>
        /// <returns>The form as a string.</returns>
        /// <param name="request">Request.</param>
        /// <param name="key">FFE key.</param>
        string OnRequestForm(IDataRequest request, ISessionManager session, IConversionProvider conversion, IOnlineProvider online, ICacheProvider cache, string key);

        /// <summary>
        /// Request the relevance context to be used for Server Processing.
        /// </summary>
        /// <returns>The relevance context requested.</returns>
        /// <param name="request">Request.</param>
        IRelevanceContext OnRequestRelevance(IDataRequest request, ISessionManager session);

        /// <summary>
        /// Request help text for search key
        /// </summary>
        /// <returns>The help text requested.</returns>
        /// <param name="request">Request.</param>
        string OnSearchHelp(IDataRequest request, string StringToFind);
    }
}
