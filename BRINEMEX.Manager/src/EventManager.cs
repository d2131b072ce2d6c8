using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Manager
{
    /// <summary>
    /// The event manager a session manager calls (resolved by the tax type's name): the hooks of a
    /// product that adds nothing of its own. Each hook leaves the default handling to the session
    /// manager (null), relevance follows the applicant's place in the filing, help search goes to
    /// the conversion provider.
    /// </summary>
    public class EventManager : IEventManager
    {
        public void OnSharedGlobalsCreated(IDataRequest request, ISessionManager session, ref List<IGlobalLive> shared) { }

        public void OnFilingImport(IDataRequest request, ISessionManager session, ref IFilingData data) { }

        public void OnFilingImported(IDataRequest request, ISessionManager session) { }

        public bool? OnOpenFiling(IDataRequest request, ISessionManager session, IFiling filing, out string message)
        {
            message = null;
            return null;
        }

        public bool? OnOpenPlan(IDataRequest request, ISessionManager session, IPlan plan, out string message)
        {
            message = null;
            return null;
        }

        public bool? OnInitializePlan(IDataRequest request, ISessionManager session, ref IEnumerable<IStructureData> data) => null;

        public bool? OnLoadedPlan(IDataRequest request, IPlan plan, ILiveSession live) => null;

        public bool? OnUpdateData(IDataRequest request, ISessionManager session, IEnumerable<IStructureData> data, bool recursing = false) => null;

        public bool? OnGetData(IDataRequest request, ISessionManager session, ref IEnumerable<IStructureItem> items) => null;

        public bool? OnSubmitForm(IDataRequest request, ISessionManager session, IConversionProvider conversion, IOnlineProvider online,
            string form, IEnumerable<IStructureData> data, out IEnumerable<IGlobalValue> globals)
        {
            globals = Enumerable.Empty<IGlobalValue>();
            return null;
        }

        public string OnRequestForm(IDataRequest request, ISessionManager session, IConversionProvider conversion, IOnlineProvider online,
            ICacheProvider cache, string key) => null;

        public IRelevanceContext OnRequestRelevance(IDataRequest request, ISessionManager session)
            => RelevanceBuilder.BuildContext(Helpers.ConvertApplicantID(request.ApplicantID));

        public string OnSearchHelp(IDataRequest request, string StringToFind) => ManagerTools.SearchHelp(StringToFind);
    }
}
