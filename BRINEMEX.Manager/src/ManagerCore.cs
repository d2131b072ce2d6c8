/*
 * Routes every request through one cached session manager per tax type and year, and keeps the
 * providers, calculation cache and diagnostics for that manager in static state. Most methods call
 * GetManager first, and then either pass the call on to the session manager or combine its data
 * with the calc engine, the subscription provider and the library store. The diagnostics nested
 * class works as a chain of evaluation modes, and later modes reuse earlier ones through the
 * manager's single diagnostics cache. GetCalcData and DDM.GetData call each other: running a
 * calculation first runs the all-applicants diagnostics, and the applicant-filing diagnostics in
 * turn ask for calc data. Filing output and submission share the same order of steps: diagnostics,
 * calc, free-return check, the subscription limit in production, and then rendering or
 * transmission.
 */
#pragma warning disable 1591

namespace BRINEMEX.Manager
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Diagnostics;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;
	using BRINEMEX.DDM;
	using BRINEMEX.DDM.Report;
	using BRINEMEX.Factory;
	using BRINEMEX.Factory.Helpers;
	using BRINEMEX.Factory.Library;
	using BRINEMEX.Factory.Objects;
	using BRINEMEX.Infrastructure;
	using BRINEMEX.Infrastructure.DDM;
	using BRINEMEX.Infrastructure.Enums;
	using BRINEMEX.Infrastructure.Enums.Shared;
	using BRINEMEX.Infrastructure.Interfaces;
	using BRINEMEX.Infrastructure.Interfaces.Calc;
	using BRINEMEX.Infrastructure.Interfaces.Modules;
	using BRINEMEX.Infrastructure.Interfaces.Providers;
	using BRINEMEX.Infrastructure.Keywords;
	using BRINEMEX.Infrastructure.Objects;
	using BRINEMEX.IO;
	using BRINEMEX.Keywords;
	using BRINEMEX.Portable;
	using BRINEMEX.Portable.Calc;
	using BRINEMEX.Portable.Common;
	using BRINEMEX.Portable.Data;
	using BRINEMEX.Portable.Result;
	using BRINEMEX.Utilities;

	/// <summary>
	/// Manager Core.
	/// </summary>
	static class ManagerCore
	{
		#region Script-supported methods

		/// <summary>
		/// Set once by the static constructor. It is null when the service locator cannot resolve
		/// the service, because ResolveService swallows the exception.
		/// </summary>
		private static readonly ISubscriptionProvider xSubscription;
		private static readonly ISettingsProvider xSettings;
		private static readonly ICacheProvider xCache;
		private static readonly IResourceProvider xResource;

		// Provider properties.
		private static ICalcProvider xCalc;
		/// <summary>
		/// These four can be replaced at any time through ConfigureProviders, unlike the readonly
		/// providers above.
		/// </summary>
		private static IReturnProvider xReturn;
		private static IOnlineProvider xOnline;
		private static IConversionProvider xConvert;

		// Internal references.
		internal const string demoserial = "001000";

		/// <summary>
		/// Initializes the <see cref="ManagerCore"/> class.
		/// </summary>
		static ManagerCore()
		{
			// The resource provider is resolved first so that it can be registered with Resolver
			// before any localized string lookups happen.
			xResource = ResolveService<IResourceProvider>() as IResourceProvider;
			xSubscription = ResolveService<ISubscriptionProvider>() as ISubscriptionProvider;
			xSettings = ResolveService<ISettingsProvider>() as ISettingsProvider;
			xCache = ResolveService<ICacheProvider>() as ICacheProvider;
			// Passes whatever the locator returns, null included; nothing here checks that the
			// calc, return, online or conversion providers were found.
			ConfigureProviders(
				ResolveService<ICalcProvider>() as ICalcProvider,
				ResolveService<IReturnProvider>() as IReturnProvider,
				ResolveService<IOnlineProvider>() as IOnlineProvider,
				ResolveService<IConversionProvider>() as IConversionProvider
				);
			// Resolver is only pointed at the provider when one was found, so Resolver keeps its
			// previous provider otherwise.
			if (xResource != null) Resolver.SetProvider(xResource);
		}

		/// <summary>
		/// Shared across all threads, keyed by GetHashCode(type, year). Every access goes through
		/// locker.
		/// </summary>
		private static readonly Dictionary<int, ISessionManager> managers = new Dictionary<int, ISessionManager>();
		private static readonly ReaderWriterLockSlim locker = new ReaderWriterLockSlim();
		/// <summary>
		/// Returns the manager already attached to the request when there is one. Otherwise it
		/// looks the key up under a read lock, and on a miss it takes the write lock and checks
		/// again before creating, so two threads racing on the same key end up with the same
		/// instance. The result is stored back on request.Session, so later calls with the same
		/// request skip the lock entirely.
		/// </summary>
		private static ISessionManager GetManager(IDataRequest request)
		{
			if (request.Session != null) return request.Session;
			ISessionManager manager = null;
			int hash = GetHashCode(request.TaxType, request.TaxYear);
			bool found = false;
			locker.EnterReadLock();
			try { found = managers.TryGetValue(hash, out manager); }
			finally { locker.ExitReadLock(); }
			if (!found)
			{
				locker.EnterWriteLock();
				try
				{
					// This second lookup is needed because another thread may have added the
					// manager between the release of the read lock and the taking of the write
					// lock.
					if (!managers.TryGetValue(hash, out manager))
					{
						manager = CreateManager(request.TaxType, request.TaxYear);
						managers.Add(hash, manager);
					}
				}
				finally { locker.ExitWriteLock(); }
			}
			request.Session = manager;
			return manager;
		}

		/// <summary>
		/// Resolves the event, view and result managers under the tax type's name, so each tax type
		/// can register its own implementations. The year is accepted but not used in the lookups.
		/// Any of these can come back null when resolution fails.
		/// </summary>
		private static ISessionManager CreateManager(TaxTypeEnum type, Int16 year)
		{
			var eventManager = ResolveService<IEventManager>(type.ToString()) as IEventManager;
			var viewManager = ResolveService<IViewManager>(type.ToString()) as IViewManager;
			var resultManager = ResolveService<IResultManager>(type.ToString()) as IResultManager;
			return new SessionManager(
				ResolveService<ISessionProvider>() as ISessionProvider,
				ResolveService<IDataProvider>() as IDataProvider,
				ResolveService<ISecurityProvider>() as ISecurityProvider,
				ResolveService<ISettingsProvider>() as ISettingsProvider, eventManager,
				viewManager, resultManager);
		}

		/// <summary>
		/// Packs type and year into one key. For example, type value 2 and year 2019 give 2*10000 +
		/// 2019 = 22019.
		/// </summary>
		private static int GetHashCode(TaxTypeEnum type, Int16 year)
		{
			return ((Int32)type * 10000) + year;
		}

		/// <summary>
		/// Joins the enum name and the year, for example FED and 2019 give "FED2019".
		/// </summary>
		private static string GetSvcName(TaxTypeEnum type, Int16 year)
		{
			return type.ToString() + year.ToString();
		}

		/// <summary>
		/// Configures the providers.
		/// </summary>
		/// <param name="calc">The calc.</param>
		/// <param name="ret">The ret.</param>
		/// <param name="online">The online.</param>
		/// <param name="convert">The convert.</param>
		public static void ConfigureProviders(ICalcProvider calc = null, IReturnProvider ret = null, IOnlineProvider online = null, IConversionProvider convert = null)
		{
			// Every argument defaults to null, so calling this with no arguments clears all four
			// providers.
			xCalc = calc;
			xReturn = ret;
			xOnline = online;
			xConvert = convert;
		}

		/// <summary>
		/// Any exception from the locator is turned into null, which is why every caller casts with
		/// "as" and may receive null.
		/// </summary>
		private static object ResolveService<TService>()
		{
			try
			{
				return ServiceLocator.Current.GetInstance<TService>();
			}
			catch { return null; }
		}

		private static object ResolveService<TService>(string name)
		{
			try
			{
				return ServiceLocator.Current.GetInstance<TService>(name);
			}
			catch { return null; }
		}

		#endregion

		#region Data Manager

		/// <summary>
		/// Determines whether a filing exists for the specified request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static Boolean FilingExists(IDataRequest request)
		{
			// GetManager also stores the session manager on the request, so every later call with
			// this request reuses it.
			return GetManager(request).FilingExists(request);
		}

		/// <summary>
		/// Imports the filing.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="file">The file.</param>
		internal static void ImportFiling(IDataRequest request, IFilingData file)
		{
			var manager = GetManager(request);
			manager.ImportFiling(request, file);
			// Called only for its side effect of loading the applicants straight after the import;
			// the returned list is ignored.
			GetApplicants(request); // preload
			manager.AddMessage(request, MessageFactory.LogFromParams(ActionsEnum.Add,
				MessageDataType.Filing, DateTime.UtcNow, 3));
		}
		/// <summary>
		/// Exports the filing.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static IFiling ExportFiling(IDataRequest request)
		{
			return GetManager(request).GetFiling(request, complete: true);
		}
		/// <summary>
		/// Unloads the filing.
		/// </summary>
		/// <param name="request">The request.</param>
		internal static void UnloadFiling(IDataRequest request)
		{
			GetManager(request).UnloadFiling(request);
		}
		/// <summary>
		/// Cancels the pending filing.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <exception cref="System.NotImplementedException"></exception>
		internal static void CancelPending(IDataRequest request)
		{
			var applicant = GetManager(request).GetApplicant(request);
			if (applicant != null)
			{
				var plans = applicant.Plans.First(q => q.PlanID == 1);
				var id = applicant.Ident;
				throw new NotImplementedException();
			}
		}

		#endregion

		#region Application Manager

		/// <summary>
		/// Returns the list of navigation links.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static IEnumerable<ILinkItem> ReturnLinks(IDataRequest request)
		{
			// The manager is needed only for the non-AB branch, which reads the session's e-file
			// mode.
			var manager = GetManager(request);
			var links = new List<LinkItem>();
			links.Add(new LinkItem("Start", 1, Resolver.Get("MenuStrings.MainLinkStart"),
				Resolver.Get("MenuStrings.MainDescriptionStart"), null));
			links.Add(new LinkItem("Interview", 2, Resolver.Get("MenuStrings.MainLinkInterview"),
				Resolver.Get("MenuStrings.MainDescriptionInterview"), null));
			links.Add(new LinkItem("Review", 3, Resolver.Get("MenuStrings.MainLinkResults"),
				Resolver.Get("MenuStrings.MainDescriptionResults"), null));
			links.Add(new LinkItem("TaxReturn", 4, Resolver.Get("MenuStrings.MainLinkReturn"),
				Resolver.Get("MenuStrings.MainDescriptionReturn"), null));
			// AB always gets a NETFILE-named link that uses the EFILE strings. Other types pick
			// the fifth link from the session's e-file mode, and anything other than EFILE falls
			// back to the NETFILE link.
			if (request.TaxType == TaxTypeEnum.AB)
			{
				links.Add(new LinkItem("NETFILE", 5, Resolver.Get("MenuStrings.MainLinkEFILE"),
					Resolver.Get("MenuStrings.MainDescriptionEFILE"), null));
			}
			else
				switch (manager.GetSession(request).Capabilities.GetEfileMode)
				{
					case FilingType.EFILE:
						links.Add(new LinkItem("EFILE", 5, Resolver.Get("MenuStrings.MainLinkEFILE"),
							Resolver.Get("MenuStrings.MainDescriptionEFILE"),
							null));
						break;
					case FilingType.NETFILE:
						links.Add(new LinkItem("NETFILE", 5, Resolver.Get("MenuStrings.MainLinkNETFILE"),
							Resolver.Get("MenuStrings.MainDescriptionNETFILE"),
							null));
						break;
					default:
						links.Add(new LinkItem("NETFILE", 5, Resolver.Get("MenuStrings.MainLinkNETFILE"),
							Resolver.Get("MenuStrings.MainDescriptionNETFILE"),
							null));
						break;
				}
			// Sets IsEnabled by position: a link is enabled while its zero-based index is at most
			// 5. With the five links built above, count runs 0 to 4, so every link is enabled.
			var maxEnabled = 5; var count = 0;
			foreach (var link in links) { link.IsEnabled = count++ <= maxEnabled; }
			return links;
		}

		/// <summary>
		/// Returns the list of help definitions.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="types">The types.</param>
		/// <returns></returns>
		internal static IEnumerable<IHelpObject>
			ReturnHelp(IDataRequest request, String[] types)
		{
			// NETFILE type and year 0 have no library store to read, so an empty list is returned
			// before StoreFactory is called.
			if (request.TaxType == TaxTypeEnum.NETFILE ||
			   request.TaxYear == 0) return Enumerable.Empty<IHelpObject>();
			var store = StoreFactory.GetStore(request.TaxType, request.TaxYear);
			// Only the first entry of types is matched, so the array needs at least one element.
			var helpObjects = store.HelpObjects.Where(q => q.Types.Contains(types[0]));
			return HelpFactory.GetHelp(helpObjects, request.Language);
		}

		/// <summary>
		/// Search all help objects.
		/// </summary>
		/// <param name="request">The data request.</param>
		/// <param name="searchText">The search term.</param>
		/// <returns>A result string indicating context for the search term</returns>
		internal static String SearchHelp(IDataRequest request, String searchText)
		{
			return GetManager(request).SearchHelp(request, searchText);
		}

		#endregion

		#region Applicant Manager

		/// <summary>
		/// Returns the list of applicants.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static IEnumerable<IApplicant> GetApplicants(IDataRequest request)
		{
			// Sorted by ApplicantID, which puts the primary (1) first and the spouse (2) second.
			return GetManager(request).GetApplicants(request).OrderBy(q => q.ApplicantID);
		}
		/// <summary>
		/// Returns the applicant.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		/// <exception cref="BRINEMEX.Infrastructure.KnownException">
		/// new KnownException(ExceptionCodes.InvalidApplicantNotFound, null)
		/// </exception>
		internal static IApplicant GetApplicant(IDataRequest request)
		{
			// Unlike the session manager's method, this wrapper never returns null; a missing
			// applicant becomes a KnownException.
			var applicant = GetManager(request).GetApplicant(request);
			if (applicant == null)
			{
				throw new KnownException(ExceptionCodes.InvalidApplicantNotFound, null);
			}
			return applicant;
		}
		/// <summary>
		/// Adds the applicant.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		/// <exception cref="BRINEMEX.Infrastructure.KnownException">new KnownException(ExceptionCodes.AddApplicantFailed, null)</exception>
		internal static Boolean AddApplicant(IDataRequest request)
		{
			ISessionManager manager = GetManager(request);
			// Counts only applicants that are not removed. The add is refused once more than 15
			// are active, so with 16 active the next add throws.
			if (manager.GetApplicants(request).Count(q => !q.IsRemoved) > 15)
			{
				throw new KnownException(ExceptionCodes.InvalidExceededDependants, null);
			}
			IFiling filing = manager.GetFiling(request);
			// Applicant 2 is the spouse slot. It can only be added when the shared global
			// canAddSpouse is true, and the error chosen depends on whether isCouple is set. Both
			// globals must be present in SharedGlobals, since .Val is read from the FirstOrDefault
			// result.
			if (request.ApplicantID == 2)
			{
				Boolean canAddSpouse = filing.SharedGlobals.FirstOrDefault(q => q.Key == "canAddSpouse").Val.ConvertToBoolean();
				Boolean isCouple = filing.SharedGlobals.FirstOrDefault(q => q.Key == "isCouple").Val.ConvertToBoolean();
				if (!canAddSpouse)
				{
					if (isCouple) { throw new KnownException(ExceptionCodes.InvalidCannotAddSpouseNetIncomeOnly, null); }
					else { throw new KnownException(ExceptionCodes.InvalidCannotAddSpouseNotMarried, null); }
				}
			}

			Boolean response = manager.AddApplicant(request);
			// The message is logged and the cache cleared before the result is checked, so both
			// happen even when the add reports failure and the exception is thrown.
			manager.AddMessage(request, MessageFactory.LogFromParams(ActionsEnum.Add,
				MessageDataType.Applicant, DateTime.UtcNow, 3));
			manager.ClearCachedData(request);
			if (!response)
			{
				throw new KnownException(ExceptionCodes.AddApplicantFailed, null);
			}
			return response;
		}
		/// <summary>
		/// Deletes the applicant.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		/// <exception cref="BRINEMEX.Infrastructure.KnownException">new KnownException(ExceptionCodes.DeleteApplicantFailed, null)</exception>
		internal static Boolean DeleteApplicant(IDataRequest request)
		{
			ISessionManager manager = GetManager(request);
			// The primary applicant (1) can never be deleted. An applicant that is already absent
			// counts as a successful delete.
			if (request.ApplicantID == 1) return false; // cannot delete primary
			if (!GetApplicants(request).Any(q => q.ApplicantID == request.ApplicantID)) return true; // already deleted
			Boolean response = manager.DeleteApplicant(request);
			// Deletion is logged as an Update action, the same as DeletePlan and DeletePage.
			manager.AddMessage(request, MessageFactory.LogFromParams(ActionsEnum.Update,
				MessageDataType.Applicant, DateTime.UtcNow, 3));
			manager.ClearCachedData(request);
			if (!response)
			{
				throw new KnownException(ExceptionCodes.DeleteApplicantFailed, null);
			}
			return response;
		}

		#endregion

		#region Plan manager

		/// <summary>
		/// Gets the plans.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static IEnumerable<IPlan> GetPlans(IDataRequest request)
		{
			IEnumerable<IPlan> response = GetManager(request).GetPlans(request);
			// Ordered by PlanID so that the main plan (ID 1) comes first.
			response = response.OrderBy(q => q.PlanID);
			return response;
		}
		/// <summary>
		/// Gets the plan.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static IPlan GetPlan(IDataRequest request)
		{
			return GetManager(request).GetPlan(request);
		}
		/// <summary>
		/// Adds the plan.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static Boolean AddPlan(IDataRequest request)
		{
			ISessionManager manager = GetManager(request);
			// The add is logged before the session manager runs it, so the message is recorded
			// whatever AddPlan returns.
			manager.AddMessage(request, MessageFactory.LogFromParams(ActionsEnum.Add,
				MessageDataType.PlanRecord, DateTime.UtcNow, 3));
			return manager.AddPlan(request);
		}
		/// <summary>
		/// Deletes the plan.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static Boolean DeletePlan(IDataRequest request)
		{
			ISessionManager manager = GetManager(request);
			// As in AddPlan, the log entry is written before the delete runs and does not depend
			// on its result.
			manager.AddMessage(request, MessageFactory.LogFromParams(ActionsEnum.Update,
				MessageDataType.PlanRecord, DateTime.UtcNow, 3));
			return manager.DeletePlan(request);
		}

		#endregion

		#region Data Structure Manager

		/// <summary>
		/// Gets the relevance context.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static IRelevanceContext GetRelevanceContext(IDataRequest request)
		{
			return GetManager(request).GetRelevanceContext(request);
		}

		/// <summary>
		/// Gets the snapshot.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="snapshotID">The snapshot identifier.</param>
		/// <returns></returns>
		internal static ISnapshotData GetSnapshot(IDataRequest request, Guid snapshotID)
		{
			return GetManager(request).GetSnapshot(request, snapshotID);
		}

		/// <summary>
		/// Returns the global variables.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static IEnumerable<IGlobalItem> GetGlobals(IDataRequest request)
		{
			ISessionManager manager = GetManager(request);
			// The live data of the requested plan supplies the globals that are returned.
			var globals = manager.GetPlan(request).LiveData;

			// For the primary, the spouse's plan is also fetched through GetPlan when a
			// non-removed applicant 2 exists. The returned plan is not used; only the call itself
			// matters.
			if (request.ApplicantID == 1)
			{
				var spouseExists = manager.GetApplicants(request)
					.Any(q => q.ApplicantID == 2 && !q.IsRemoved);
				if (spouseExists)
				{
					manager.GetPlan(new DataRequest(request)
					{ ApplicantID = 2 });
				}
			}

			return globals.GetGlobals();
		}

		/// <summary>
		/// Gets the toc.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static IEnumerable<ITocLive> GetToc(IDataRequest request)
		{
			return GetManager(request).GetPlan(request).LiveData
				.GetToc(request.Language);
		}
		/// <summary>
		/// Adds the page.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static ITocLive AddPage(IDataRequest request)
		{
			var manager = GetManager(request);
			// AddPage on the live data returns null when the page cannot be added, and that
			// becomes CannotAddPage. Passing null to UpdateData then saves the changed live data
			// without new values.
			var response = manager.GetPlan(request).LiveData.AddPage(request.Page);
			if (response == null) { throw new KnownException(ExceptionCodes.CannotAddPage, null); }
			manager.UpdateData(request, null);
			manager.AddMessage(request, MessageFactory.LogFromParams(ActionsEnum.Add,
				MessageDataType.TaxPage, DateTime.UtcNow, 3));
			manager.ClearCachedData(request);
			return response;
		}
		/// <summary>
		/// Deletes the page.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static Boolean DeletePage(IDataRequest request)
		{
			var manager = GetManager(request);
			// The result of RemovePage is not checked; the method returns true once the update,
			// the log entry and the cache clear have run.
			var response = manager.GetPlan(request).LiveData.RemovePage(request.Page);
			manager.UpdateData(request, null);
			manager.AddMessage(request, MessageFactory.LogFromParams(ActionsEnum.Update,
				MessageDataType.TaxPage, DateTime.UtcNow, 3));
			manager.ClearCachedData(request);
			return true;
		}

		/// <summary>
		/// returns structured xigl data
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static IEnumerable<IStructureItem> GetXiglData(IDataRequest request)
		{
			// Builds one page's items for the view. Form structure items bring in the items
			// generated from the page's layout, and special result and return groups get delayed
			// loaders attached.
			var manager = GetManager(request);
			var plan = manager.GetPlan(request);
			var items = plan.LiveData.GetPage(request.Page);
			var foundForm = false;
			// Reassigning items inside the loop does not change the sequence being enumerated. The
			// loop keeps going over the original page items, while items grows through Union,
			// which removes duplicates.
			foreach (var item in items)
			{
				if (!foundForm && IDT.CompareIdentPart(item.ID, PartKey.Structure, "form"))
				{
					// Expands the layout for the page's name through FormFactory using the plan's
					// globals, and puts the generated items ahead of the existing ones.
					items = FormFactory.IterateForm(GetPage(request.TaxType,
						request.TaxYear, request.Language, plan.LiveData.GetPageName(request.Page)), 
						plan.LiveData.GetGlobals()).Union(items);
				}
				// Only special items without a special index are group headers. The TaxResult and
				// TaxReturn headers get delegates, so GetResultData and GetFilingData run only
				// when the group is loaded, not here.
				if (IDT.HasPart(item.ID, PartKey.Special) && !IDT.HasPart(item.ID, PartKey.SpecialIndex))
				{
					switch ((StructureKey)IDT.GetVal(item.ID, PartKey.Special))
					{
						case StructureKey.TaxResult: { plan.SetSpecialGroup(item, () => GetResultData(request)); break; }
						case StructureKey.TaxReturn: { plan.SetSpecialGroup(item, () => GetFilingData(request)); break; }
					}
				}
			}
			// The event handler receives items by ref and may replace the whole sequence before it
			// is returned.
			manager.Events.OnGetData(request, manager, ref items);
			return items;
		}
		
		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		internal static IEnumerable<IStructureItem>
			GetData(IDataRequest request, IEnumerable<IStructureData> data)
		{
			var manager = GetManager(request);
			var plan = manager.GetPlan(request).LiveData;
			IEnumerable<IStructureItem> response = null;
			// Null or empty data means "everything in the plan". Otherwise only items whose ID
			// matches one of the supplied identifiers are kept.
			if (data == null || !data.Any())
			{
				response = plan.GetData();
			}
			else
			{
				var idents = new List<Identifier>();
				foreach (var item in data)
				{
					idents.Add(item.GetID);
				}
				// The filter is lazy: it runs over plan.GetData() when the caller enumerates the
				// result.
				response = plan.GetData().Where(q => IDT.CompareMany(q.ID, idents));
			}
			return response;
		}

		/// <summary>
		/// Submits the form.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="form">The form.</param>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		/// <exception cref="System.NotImplementedException"></exception>
		internal static Boolean
			SubmitForm(IDataRequest request, String form, IEnumerable<IStructureData> data)
		{
			var manager = GetManager(request);
			// A null or empty form name is rejected before any diagnostics or events run.
			if (string.IsNullOrEmpty(form)) return false;
			// The two request forms need complete identification for the current applicant. The
			// applicant-mode diagnostics check this, and a failure raises
			// InvalidOperationException with a localized message.
			if (form == "afrRequest" || form == "fenvalinRequest")
			{
				var ddmData = DDM.GetData(request, DDMEvaluationMode.Applicant);
				if (!ddmData.HasCompleteIdentification(request.ApplicantID))
				{
					throw new System.InvalidOperationException(Resolver.Get("Filing.TDDInfoMissing"));
				}
			}
			IEnumerable<IGlobalValue> globalValues;
			// A handler that returns a value takes over the submission completely. A null return
			// lets the built-in handling run, and globalValues then carries the values it
			// produced.
			var response = manager.Events.OnSubmitForm(request, manager, xConvert, xOnline, form, data, out globalValues);
			if (response != null) return response.GetValueOrDefault(); // allow advanced event handle
			switch (form)
			{
				// A form name of "e" followed by a service ID asks for an electronic submission.
				// For example "eCRA_T1General_2" first tries "CRA_T1General_2" as an exact ID. If
				// that fails, it cuts everything from the last underscore and matches
				// "CRA_T1General" against either ID or ShortID.
				case string _ when form.StartsWith("e"):
					{
						var serviceID = form.Substring(1);
						var serviceStore = StoreFactory.GetStore(request.TaxType, request.TaxYear).ServiceObjects;
						var svc = serviceStore.FirstOrDefault(q => q.ID == serviceID);
						if (svc == null)
						{
							var index = serviceID.LastIndexOf('_');
							// index > 0 keeps IDs that start with an underscore or contain none
							// unchanged.
							serviceID = index > 0 ? serviceID.Substring(0, index) : serviceID;
							svc = serviceStore.FirstOrDefault(q => q.ID == serviceID || q.ShortID == serviceID);
						}

						var options = new List<OnlineOption>();
						// Two globals become online options: a true "manual" flag adds ManualMode,
						// and an unsigned "debug" value is cast directly to an OnlineOption.
						foreach (var global in globalValues)
						{
							var val = global.Value;
							if (global.Key == "manual" && global.Type == ValType.Flag && val.ConvertToBooleanSafe())
								options.Add(OnlineOption.ManualMode);
							if (global.Key == "debug" && global.Type == ValType.Unsigned)
								if (val.ConvertToUShort().HasValue)
									options.Add((OnlineOption)val.ConvertToUShort().Value);
						}
						// svc may still be null here, and SubmitFiling rejects a null service with
						// NotImplementedException.
						return SubmitFiling(request, svc, options, globalValues).Success;
					}
			}
			// Any form name not handled by the event and not starting with "e" ends here.
			throw new NotImplementedException();
		}
		/// <summary>
		/// Updates the data.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		internal static Boolean UpdateData(IDataRequest request, IEnumerable<IStructureData> data)
		{
			var manager = GetManager(request);
			if (data == null) return false;
			// The cache is cleared before the event runs, so even an update handled by the event
			// invalidates cached calc data.
			manager.ClearCachedData(request);
			bool? response = null;
			// The update event is only raised when a view manager was resolved for this tax type.
			// A non-null answer from it is the final result.
			if (manager.Views != null)
			{
				response = manager.Events.OnUpdateData(request, manager, data, false);
			}
			if (response.HasValue) return response.Value;
			// clear child records when parent are updated
			var income = data.FirstOrDefault(q => IDT.CompareIdentPart(q.GetID, PartKey.Special, StructureKey.UpdateTransmit));
			if (income != null)
			{
				var children = new DataRequest(request) { PlanID = Core.AFR_Plan };
				// The child updates' own results are ignored; only the final UpdateData on the
				// original request decides the return value.
				manager.UpdateData(children, income.GetChildren);
			}
			var income0 = data.FirstOrDefault(q => IDT.CompareIdentPart(q.GetID, PartKey.Special, StructureKey.UpdateSocialBenefits));
			if (income0 != null)
			{
				var children0 = new DataRequest(request) { PlanID = Core.FENVALIN_Plan };
				manager.UpdateData(children0, income0.GetChildren);
			}
			var income1 = data.FirstOrDefault(q => IDT.CompareIdentPart(q.GetID, PartKey.Special, StructureKey.UpdateSocialBenefits2));
			if (income1 != null)
			{
				var children1 = new DataRequest(request) { PlanID = Core.OnBalance_Plan };
				manager.UpdateData(children1, income1.GetChildren);
			}
			return manager.UpdateData(request, data);
		}

		/// <summary>
		/// trims data
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static Boolean PurgeData(IDataRequest request)
		{
			ISessionManager manager = GetManager(request);
			// Loads the complete filing first so the purge works on the full data, and clears
			// cached data so nothing computed from the old data survives.
			manager.GetFiling(request, complete: true);
			manager.ClearCachedData(request);
			return manager.PurgeData(request);
		}

		/// <summary>
		/// requests information about a form
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		internal static String RequestForm(IDataRequest request, String key)
		{
			var manager = GetManager(request);
			// Every built-in provider handle is passed through; the tax type's event manager
			// produces the entire answer.
			return manager.Events.OnRequestForm(request, manager, xConvert, xOnline, xCache, key);
		}

		/// <summary>
		/// Gets the DDM data.
		/// </summary>
		/// <param name="request">The data request.</param>
		/// <param name="evalMode">The DDM evaluation mode.</param>
		/// <returns></returns>
		internal static IDDMReport GetDDM(IDataRequest request, DDMEvaluationMode evalMode)
		{
			// The raw diagnostics for the chosen mode are combined with the tax type's analyzer
			// and turned into a normalized report.
			var source = DDM.GetData(request, evalMode);
			var analyzer = DDM.GetDiagnosticAnalyzer(request, evalMode);
			return DDM.GetDiagnostics(request, source, analyzer);
		}

		/// <summary>
		/// Gets the messages.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static IEnumerable<IMessageBase> GetMessages(IDataRequest request)
		{
			return GetManager(request).GetMessages(request);
		}

		#endregion

		#region Filing Manager

		/// <summary>
		/// Determines whether the return of the specified request is free.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static bool? CheckFreeReturn(IDataRequest request)
		{
			var manager = GetManager(request);
			// Returns null, meaning "unknown", when no calc data exists or the calc has no return
			// for this applicant and plan.
			var eData = GetCalcData(request, EventType.CalcRunTime, true);
			if (eData == null) return null;
			var results = manager.Results.Create(eData);
			if (!results.HasReturn(request.ApplicantID, request.PlanID)) { return null; }
			// In the web application, spouses and dependants (ID 3 and up) follow the primary. Up
			// to 2015 this uses the primary's subscription registration, and from 2017 the
			// primary's free status. Year 2016 matches neither branch and falls through to the
			// applicant's own result.
			if (ConfigValues.Instance.ApplicationKind == "Web" && request.ApplicantID >= 3)
			{
				// follow primary for all spouses and dependants
				if (request.TaxYear <= 2015)
				{
					var primary = GetApplicant(new DataRequest(request) { ApplicantID = 1 });
					// The final true argument is passed only on this path; the other IsRegistered
					// calls use the computed free value instead.
					return xSubscription.IsRegistered(request.UserID, request.FilingID, primary.Name, primary.Date, primary.Ident, true);
				}
				if (request.TaxYear >= 2017) { return results.IsFree(1); }
			}
			return results.IsFree(request.ApplicantID);
		}

		/// <summary>
		/// Determines whether this instance [can offer efile upgrade] the specified request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static byte? CheckOfferReturn(IDataRequest request)
		{
			var manager = GetManager(request);
			var eData = GetCalcData(request, EventType.CalcRunTime, true);
			if (eData == null) return null;
			// Web dependants always get 100. The calc result is only consulted for other
			// applicants.
			if (ConfigValues.Instance.ApplicationKind == "Web" && request.ApplicantID >= 3)
			{
				// follow primary for all spouses and dependants
				return 100;
			}
			var results = manager.Results.Create(eData);
			// The offer value is narrowed to a byte, so callers only see the low eight bits of
			// whatever SpecialOffer returns.
			return (byte)results.SpecialOffer(request.ApplicantID);
		}

		/// <summary>
		/// Subscriptions the check.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static bool? SubscriptionCheck(IDataRequest request)
		{
			var isFree = CheckFreeReturn(request);
			// The filing type is only computed when the free status is known. Otherwise NETFILE is
			// used, and the method returns null straight after anyway.
			var filingType = isFree != null ? GetFilingResult(request).CurrentType : FilingType.NETFILE;
			if (isFree == null)
			{
				return null;
			}
			var manager = GetManager(request);
			var session = manager.GetSession(request);

			var applicant = manager.GetApplicant(request);
			// Registration uses the best-scenario calc, while the free check above used the
			// runtime calc. Either may run the calc engine when nothing is cached.
			var calcData = GetCalcData(request, EventType.CalcBestScenario, true);
			var results = manager.Results.Create(calcData);
			// Any value other than NETFILE counts as an e-file registration in the boolean
			// argument.
			return xSubscription.RegisterSubscription(request.UserID, request.FilingID, request.ApplicantID,
				applicant.Name, applicant.Date, applicant.Ident, isFree.Value, false,
				filingType != FilingType.NETFILE, (byte)results.SpecialOffer(request.ApplicantID));
		}
		#endregion

		#region Output Methods

		/// <summary>
		/// Gets the tax return.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="options">The options.</param>
		/// <returns></returns>
		/// <exception cref="System.NotImplementedException"></exception>
		internal static ITaxReturn GetTaxReturn(IDataRequest request,
			IEnumerable<ReturnOptions> options)
		{
			var manager = GetManager(request);
			var ddmData = DDM.GetData(request, DDMEvaluationMode.ApplicantFiling);
			var session = manager.GetSession(request);
			var applicant = manager.GetApplicant(request);
			// Diagnostics decide first. A return that cannot be calculated yields null without
			// running the calc, and an applicant without complete identification gets a return
			// object with no forms.
			if (!ddmData.CanCalc)
			{
				/// If diagnostics indicate that the return cannot be calculated successfully,
				/// do not invoke the calc engine (improves response time and consistency).
				return null;
			}
			if (!ddmData.HasCompleteIdentification(applicant.ApplicantID))
			{
				/// Return empty tax forms when complete identification is unavailable.
				return new xTaxReturn
				{
					ApplicantID = request.ApplicantID, PlanID = request.PlanID,
					TaxForms = null
				};
			}
			var calcData = GetCalcData(request, EventType.CalcPreview, true);
			var results = manager.Results.Create(calcData, ddmData);
			if (!results.HasReturn(request.ApplicantID, request.PlanID)) { return null; }
			// Subscription rules apply to every serial except the demo serial. In production, an
			// unregistered filing in NETFILE mode with 20 or more NETFILE returns already filed is
			// refused. Otherwise the subscription is (re)registered before rendering.
			if (session.Capabilities.Serial != demoserial)
			{
				// An unknown free status (null) counts as not free.
				var free = CheckFreeReturn(request).GetValueOrDefault();
				if (ConfigValues.Instance.IsProduction &&
					!xSubscription.IsRegistered(request.UserID, request.FilingID,
					applicant.Name, applicant.Date, applicant.Ident, free) &&
					session.Capabilities.GetEfileMode == FilingType.NETFILE &&
					xSubscription.NumberOfNetfiledReturns(request.UserID, request.FilingID) >= 20)
				{
					throw new KnownException(ExceptionCodes.NetFileExceeded, null);
				}
				if (ConfigValues.Instance.IsProduction)
				{
					xSubscription.RegisterSubscription(request.UserID, request.FilingID,
						request.ApplicantID, applicant.Name, applicant.Date, applicant.Ident, free, false,
						session.Capabilities.GetEfileMode != FilingType.NETFILE,
						(byte)results.SpecialOffer(request.ApplicantID));
				}
			}
			var data = results.GetReturn(request.ApplicantID, request.PlanID);
			// Free products and the demo serial get the Unlimited option added to the caller's
			// options.
			if (session.Capabilities.ProductType == ProductType.Free ||
				session.Capabilities.Serial == demoserial)
			{
				var xlist = options.ToList(); xlist.Add(ReturnOptions.Unlimited);
				options = xlist.ToArray(); // add demo option.
			}
			// Only xReturnData can be rendered. Any other return type yields null, or throws in a
			// debug build.
			var result = data as xReturnData;
			if (result == null)
			{
#pragma warning disable CS0162 // Unreachable code detected
				if (ConfigValues.Instance.IsDebug) { throw new NotImplementedException(); }
#pragma warning restore CS0162 // Unreachable code detected
				return null;
			}
			// Print-and-file and NETFILE products copy the user's efile settings into the return's
			// globals, replacing values that have the same key.
			if (session.Capabilities.ProductType == ProductType.PrintFile ||
				session.Capabilities.ProductType == ProductType.NetFile)
			{
				var settings = xSettings.GetSettings(request.UserID, new[] { "efile" });
				foreach (var global in settings)
				{
					AddOrUpdateGlobal(result.Globals, global);
				}
			}
			return xReturn.RenderReturn(request, result, options);
		}


		/// <summary>
		/// Gets the tax return PDF.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="filter">The filter.</param>
		/// <param name="options">The options.</param>
		/// <returns></returns>
		/// <exception cref="System.NotImplementedException"></exception>
		internal static byte[] GetTaxPDF(IDataRequest request, IEnumerable<int> filter, IEnumerable<ReturnOptions> options)
		{
			// Uses the same gating as GetTaxReturn, except that an incomplete identification does
			// not stop PDF rendering.
			var manager = GetManager(request);
			var ddmData = DDM.GetData(request, DDMEvaluationMode.ApplicantFiling);
			var session = manager.GetSession(request);
			var applicant = manager.GetApplicant(request);
			if (!ddmData.CanCalc)
			{
				/// If diagnostics indicate that the return cannot be calculated successfully,
				/// do not invoke the calc engine.
				return null;
			}
			var calcData = GetCalcData(request, EventType.CalcPreview, true);
			var results = manager.Results.Create(calcData, ddmData);
			if (!results.HasReturn(request.ApplicantID, request.PlanID)) { return null; }
			if (session.Capabilities.Serial != demoserial)
			{
				var free = CheckFreeReturn(request).GetValueOrDefault();
				if (ConfigValues.Instance.IsProduction &&
				   !xSubscription.IsRegistered(request.UserID, request.FilingID,
					applicant.Name, applicant.Date, applicant.Ident, free) &&
					session.Capabilities.GetEfileMode == FilingType.NETFILE &&
					xSubscription.NumberOfNetfiledReturns(request.UserID, request.FilingID) >= 20)
				{
					throw new KnownException(ExceptionCodes.NetFileExceeded, null);
				}
				if (ConfigValues.Instance.IsProduction)
				{
					xSubscription.RegisterSubscription(request.UserID, request.FilingID,
						request.ApplicantID, applicant.Name, applicant.Date, applicant.Ident, free, false,
						session.Capabilities.GetEfileMode != FilingType.NETFILE,
						(byte)results.SpecialOffer(request.ApplicantID));
				}
			}
			var data = results.GetReturn(request.ApplicantID, request.PlanID);
			if (session.Capabilities.ProductType == ProductType.Free ||
				session.Capabilities.Serial == demoserial)
			{
				var xlist = options.ToList(); xlist.Add(ReturnOptions.Unlimited);
				// Options becomes a list that includes Unlimited, which marks the demo or free
				// output when rendered.
				options = xlist; // Insert appropriate watermark.
			}
			var result = data as xReturnData;
			if (result == null)
			{
#pragma warning disable CS0162 // Unreachable code detected
				if (ConfigValues.Instance.IsDebug) { throw new NotImplementedException(); }
#pragma warning restore CS0162 // Unreachable code detected
				return null;
			}
			if (session.Capabilities.ProductType == ProductType.PrintFile ||
				session.Capabilities.ProductType == ProductType.NetFile)
			{
				var settings = xSettings.GetSettings(request.UserID, new[] { "efile" });
				foreach (var global in settings)
				{
					AddOrUpdateGlobal(result.Globals, global);
				}
			}
			// AB returns take efile-AgentQ from the primary plan's EFileNumberQc global, or an
			// empty string when it is missing. First() needs plan 1 to exist when the applicant
			// has plans.
			if (request.TaxType == TaxTypeEnum.AB)
			{
				var agentQGlobal = applicant?.Plans?.First(x => x.PlanID == 1)?.LiveData?.GetGlobal("EFileNumberQc");
				AddOrUpdateGlobal(result.Globals,
					GlobalFactory.Value("efile-AgentQ", agentQGlobal?.Val ?? String.Empty, ValType.Text));
			}
			// A locked PDF takes its password from the PasswordPDF named data slot of the current
			// thread, so the caller must fill that slot on the same thread first. Without LockPDF,
			// any PasswordPDF global left in the return is removed so the PDF is not locked.
			if (options.Contains(ReturnOptions.LockPDF))
			{
				var password = (String)Thread.GetData(Thread.GetNamedDataSlot("PasswordPDF"));
				var global = xGlobalValue.Create("PasswordPDF", password, ValType.Text);
				AddOrUpdateGlobal(result.Globals, global);
			}
			else
			{
				var foundPassword = result.Globals.FirstOrDefault(q => q.Key == "PasswordPDF");
				if (foundPassword != null) result.Globals.Remove(foundPassword);
			}
			var pdf = xReturn.RenderPDF(request, result, options, filter);
			// Print usage is reported after rendering in production, whether or not a PDF came
			// back.
			if (session.Capabilities.Serial != demoserial && ConfigValues.Instance.IsProduction)
			{
				xSubscription.NotifySubscriptionUsage(request.UserID, request.FilingID, request.ApplicantID,
				applicant.Name, applicant.Date, applicant.Ident,
				results.IsFree(request.ApplicantID), SubscriptionType.Print,
				session.Capabilities.GetEfileMode != FilingType.NETFILE);
			}
			// Only a non-empty PDF records a CalcPreview event and saves the calc buffer, so a
			// failed render leaves no preview trace.
			if (pdf != null && pdf.Length > 0)
			{
				manager.AddEvent(request, EventFactory.CreateNew(EventType.CalcPreview, EventStatus.Active, ""));
				manager.SaveCFBuffer(request, calcData);
			}
			return pdf;
		}
		
		/// <summary>
		/// Matches by key. A match has its value overwritten in place, and its type stays as it
		/// was. A new key is added as a copy, so later changes to newGlobal do not reach the list.
		/// </summary>
		internal static void AddOrUpdateGlobal(List<xGlobalValue> globals, IGlobalValue newGlobal)
		{
			var existingGlobal = globals.FirstOrDefault(q => q.Key == newGlobal.Key);
			if (existingGlobal != null)
			{
				existingGlobal.Value = newGlobal.Value;
				return;
			}
			globals.Add(CommonPort.CopyGlobalValue(newGlobal));
		}
		#endregion

		#region Filing submissions

		/// <summary>
		/// Checks whether filing can be reviewed or efiled.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		internal static IFilingSummary GetFilingResult(IDataRequest request)
		{
			var manager = GetManager(request);
			// Takes only best-scenario calc events, oldest first, and has the summary work out the
			// current filing type and per-service results from them and the session's e-file mode.
			var events = manager.GetPlan(request).Events.Where(q => q.Type == EventType.CalcBestScenario).OrderBy(q => q.DateStamp);
			var type = manager.GetSession(request).Capabilities.GetEfileMode;
			var store = ManagerTools.GetStore(request.TaxType, request.TaxYear);
			return EventFactory.ResultSummary(store.ServiceObjects, events, type);
		}

		/// <summary>
		/// Submits the filing.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="service">The tax service.</param>
		/// <param name="options">The online options.</param>
		/// <param name="values">Additional global values.</param>
		/// <returns></returns>
		internal static IFilingResult SubmitFiling(IDataRequest request, ITaxService service, IEnumerable<OnlineOption> options,
			IEnumerable<IGlobalValue> values = null)
		{
			var manager = GetManager(request);
			if (service == null)
			{
				throw new NotImplementedException();
			}
			// The filing type comes from the event history rather than directly from the session.
			// It controls the NETFILE limit, registration, extra settings and the final redirect.
			var preLog = GetFilingResult(request).CurrentType;
			var applicant = manager.GetApplicant(request);
			var live = manager.GetPlan(request).LiveData;
			var calcData = GetCalcData(request, EventType.CalcBestScenario, true);
			var results = manager.Results.Create(calcData);
			// A calc without a return for this applicant and plan cannot be transmitted.
			if (!results.HasReturn(request.ApplicantID, request.PlanID))
			{
				throw new InvalidOperationException();
			}
			var free = CheckFreeReturn(request).GetValueOrDefault();
			// Same limit as for rendering: in production, unregistered NETFILE filings stop once
			// 20 NETFILE returns exist.
			if (ConfigValues.Instance.IsProduction &&
				!xSubscription.IsRegistered(request.UserID, request.FilingID,
				applicant.Name, applicant.Date, applicant.Ident, free) &&
				preLog == FilingType.NETFILE &&
				xSubscription.NumberOfNetfiledReturns(request.UserID, request.FilingID) >= 20)
			{
				throw new KnownException(ExceptionCodes.NetFileExceeded, null);
			}
			if (ConfigValues.Instance.IsProduction)
			{
				xSubscription.RegisterSubscription(request.UserID, request.FilingID,
					request.ApplicantID, applicant.Name, applicant.Date, applicant.Ident, free, false,
					preLog != FilingType.NETFILE, (byte)results.SpecialOffer(request.ApplicantID));
			}
			// Copies the plan's live globals except those whose key starts with "ux" or "GX-".
			// Caller values and the two configuration globals are then appended without removing
			// duplicate keys.
			var globals = new List<IGlobalValue>();
			foreach (var global in live.GetGlobals())
			{
				var iglobal = ((IGlobalLive)global);
				if (!iglobal.Key.StartsWith("ux") && !iglobal.Key.StartsWith("GX-"))
				{
					globals.Add(GlobalFactory.Value(iglobal.Key, iglobal.Val, iglobal.Type));
				}
			}
			if (values != null)
			{
				foreach (var value in values)
				{
					globals.Add(value);
				}
			}
			globals.Add(GlobalFactory.Value("respath", ConfigValues.Instance.RootPath, ValType.Text));
			globals.Add(GlobalFactory.Value("efiletestmode", ConfigValues.Instance.EfileTestMode, ValType.Flag));
			// Federal e-file needs the user's efile settings, and the one named "efile-" plus the
			// service's jurisdiction must hold the boxed value true. A missing or false setting
			// raises EFileSettingIncomplete.
			if (preLog == FilingType.EFILE && request.TaxType == TaxTypeEnum.FED)
			{
				globals.AddRange(xSettings.GetSettings(request.UserID, new[] { "efile" }));
				var check = globals.FirstOrDefault(q => q.Key == "efile-" + service.Jurisdiction);
				if (check == null || !check.Value.Equals(true))
				{
					throw new KnownException(ExceptionCodes.EFileSettingIncomplete, null);
				}
			}
			var returnData = results.GetReturn(request.ApplicantID, request.PlanID);
			// a little extra handling for specialty forms
			if (request.TaxType == TaxTypeEnum.AB)
			{
				var base64text = "";
				if (service.Name == "AT1")
				{
					returnData.Buffers.Remove("AlbertaAT1");
					try
					{
						// A failed expansion becomes an empty buffer instead of stopping the
						// submission.
						base64text = xReturn.ExpandBuffer(request, returnData, BufferType.AB, null);
					}
					catch
					{
						base64text = "";
					}
					returnData.Buffers.Add("AlbertaAT1", base64text);
				}
				else if (service.Name == "CO17")
				{
					returnData.Buffers.Remove("CO17PDF");
					returnData.Buffers.Remove("CO17PDFAnnex");
					Byte[] CO17bytes;
					Byte[] CO17Annexbytes;
					// The main PDF is rendered with EFILE and the annex with EFILE2 from the same
					// return data. A failed or null render becomes a one-byte array, so both
					// buffers always hold some Base64 text.
					var pdfOptions = new List<ReturnOptions> { ReturnOptions.EFILE };

					IEnumerable<Int32> filterSetIDs = null;
					try
					{
						CO17bytes = xReturn.RenderPDF(request, returnData, pdfOptions, filterSetIDs);
					}
					catch
					{
						CO17bytes = new byte[1];
					}
					if (CO17bytes == null) CO17bytes = new byte[1];
					pdfOptions.Remove(ReturnOptions.EFILE);
					pdfOptions.Add(ReturnOptions.EFILE2);
					try
					{
						CO17Annexbytes = xReturn.RenderPDF(request, returnData, pdfOptions, filterSetIDs);
					}
					catch
					{
						CO17Annexbytes = new byte[1];
					}
					if (CO17Annexbytes == null) CO17Annexbytes = new byte[1];
					returnData.Buffers.Add("CO17PDF", Convert.ToBase64String(CO17bytes));
					returnData.Buffers.Add("CO17PDFAnnex", Convert.ToBase64String(CO17Annexbytes));
				}
				else if (service.Name == "T2General")
				{
					returnData.Buffers.Remove("CRAdotCOR");
					try
					{
						base64text = xReturn.ExpandBuffer(request, returnData, BufferType.CRA, null);
					}
					catch
					{
						base64text = "";
					}
					returnData.Buffers.Add("CRAdotCOR", base64text);
				}
				else if (service.Name == "T2GeneralWAC")
				{
					returnData.Buffers.Remove("CRAdotCOR");
					try
					{
						base64text = xReturn.ExpandBuffer(request, returnData, BufferType.CRA, null);
					}
					catch
					{
						base64text = "";
					}
					returnData.Buffers.Add("CRAdotCOR", base64text);
				}

				// These three AB globals are always sent. A missing one is added with a default
				// (0, 0 or today), and one whose value is null gets the same default.
				var WhichQuestion = globals.FirstOrDefault(q => q.Key == "WhichQuestion");
				if (WhichQuestion == null)
				{
					WhichQuestion = GlobalFactory.Value("WhichQuestion", 0, ValType.Integer);
					globals.Add(WhichQuestion);
				}
				else if (WhichQuestion.Value == null)
				{
					WhichQuestion.Value = 0;
				}
				var AnswerToQuestion = globals.FirstOrDefault(q => q.Key == "AnswerToQuestion");
				if (AnswerToQuestion == null)
				{
					AnswerToQuestion = GlobalFactory.Value("AnswerToQuestion", 0, ValType.Decimal);
					globals.Add(AnswerToQuestion);
				}
				else if (AnswerToQuestion.Value == null)
				{
					AnswerToQuestion.Value = 0;
				}
				var DateofAssessment = globals.FirstOrDefault(q => q.Key == "DateofAssessment");
				if (DateofAssessment == null)
				{
					DateofAssessment = GlobalFactory.Value("DateofAssessment", DateTime.Today, ValType.Date);
					globals.Add(DateofAssessment);
				}
				else if (DateofAssessment.Value == null)
				{
					DateofAssessment.Value = DateTime.Today;
				}
			}
			// The transmission result and the service's balance become the filing event that is
			// logged below.
			var res = xOnline.ElectronicSubmission(request, preLog, service, returnData, globals, options);
			var filingLog = EventFactory.CreateFrom(res, results.Balance(service, request.ApplicantID));
            if (res.Success)
            {
                if (ConfigValues.Instance.IsProduction)
                {
                    xSubscription.NotifySubscriptionUsage(request.UserID, request.FilingID, request.ApplicantID,
                        applicant.Name, applicant.Date, applicant.Ident, results.IsFree(request.ApplicantID),
                        preLog == FilingType.EFILE ? SubscriptionType.Efile : SubscriptionType.Netfile,
                        preLog != FilingType.NETFILE);
                }
				// From 2018, a successful T1General or TP1General transmission saves, through the
				// session manager, a fixed keyword item marked as removed with a single unsigned
				// value of 1.
				if (request.TaxYear >= 2018)
                {
                    if (service.Name == "T1General")
                    {
                        List<IStructureData> myK16136 = new List<IStructureData>();

                        var mystructure = DataFactory.CreateItem(IDT.Parse("#K16136;", null), null,
                            new List<xVal>() { DataFactory.CreateValue(1, ValType.Unsigned, 1) });
                        mystructure.IsRemoved = true;
                        myK16136.Add(mystructure);
                        manager.UpdateData(request, myK16136);

                    }
                    else if (service.Name == "TP1General")
                    {
                        List<IStructureData> myK16419 = new List<IStructureData>();

                        var mystructure = DataFactory.CreateItem(IDT.Parse("#K16419;", null), null,
                            new List<xVal>() { DataFactory.CreateValue(1, ValType.Unsigned, 1) });
                        mystructure.IsRemoved = true;
                        myK16419.Add(mystructure);
                        manager.UpdateData(request, myK16419);
                    }
                }
				// Progress is recorded before the new event is added to the manager, so
				// RecordProgress compares it only against earlier events. A progress keyword that
				// was written raises the cache level to 5.
				if (RecordProgress(request, filingLog))
				{
                    manager.SetCacheLvel(request, 5);
				}
            }
			// Whatever the outcome, cached diagnostics and status are cleared, and the children of
			// the live TaxReturn group are removed. The next read therefore rebuilds them through
			// GetFilingData.
			manager.SetCachedDiagnostics(request, null);
			manager.ClearCachedStatus(request);
			var income = live.GetData().FirstOrDefault(q => IDT.CompareIdentPart(q.ID, PartKey.Special, StructureKey.TaxReturn)) as IStructureLive;
			if (income != null)
			{
				// ToList takes a snapshot of the children first, so removing children does not
				// change the collection while it is being enumerated.
				foreach (var item in income.Children.ToList()) { income.RemoveChild(item); }
			}
			manager.AddEvent(request, filingLog);
			// Failed returns are logged as events but get no snapshot and no saved calc buffer.
			if (res.Success)
			{
				// do not save failed returns to history.
				manager.AddSnapshot(request, SnapshotFactory.CreateFromEvent(filingLog, returnData, request.TaxType));
				manager.SaveCFBuffer(request, calcData);
			}
			// An automatic CRA e-file ends with ActionRequiredException even when the transmission
			// succeeded. The result travels inside the exception instead of being returned.
			if (!options.Contains(OnlineOption.ManualMode) &&
				preLog == FilingType.EFILE && service.Jurisdiction == FilingService.CRA)
			{
				throw new ActionRequiredException(RequiredAction.ShowRedirect, res, request);
			}
			return res;
		}

		#endregion

		#region Configuration

		/// <summary>
		/// Returns null when there is no store for the type and year. An unknown page throws Fail.
		/// </summary>
		internal static ILayoutArea
			GetPage(TaxTypeEnum taxType, Int16 taxYear,
				LanguageEnum language, String pageID)
		{
			ILayoutArea layout = null;
			var store = StoreFactory.GetStore(taxType, taxYear);
			if (store != null)
			{
				string id = pageID;
				IPageIndex page = null;
				// On a miss, the province suffixes are removed one after another and the lookup is
				// repeated each time. Each TryGetValue overwrites page, so the result comes from
				// the last lookup, with all suffixes removed. For example "S1-ON" fails, "S1" is
				// then found, and later lookups of "S1" keep it.
				if (!store.PageIndex.TryGetValue(id, out page))
				{
					id = id.Replace("-QC", string.Empty);
					store.PageIndex.TryGetValue(id, out page);
					id = id.Replace("-ON", string.Empty);
					store.PageIndex.TryGetValue(id, out page);
					id = id.Replace("-MB", string.Empty);
					store.PageIndex.TryGetValue(id, out page);
					id = id.Replace("-SK", string.Empty);
					store.PageIndex.TryGetValue(id, out page);
					id = id.Replace("-YT", string.Empty);
					store.PageIndex.TryGetValue(id, out page);
				}
				if (page == null) { throw new KnownException(ExceptionCodes.Fail, null); }
				// The indexer needs a layout for the requested language.
				layout = page.Layouts[language];
			}
			return layout;
		}

		internal static IDictionary<String, String>
			GetDescriptors(TaxTypeEnum taxType, Int16 taxYear,
				LanguageEnum language)
		{
			var response = new Dictionary<string, String>();
			var descriptors = StoreFactory.GetStore(taxType, taxYear).DiagnosticDescriptors;
			foreach (var additional in descriptors.Keys)
			{
				var descriptor = descriptors[additional];
				// Uses the title in the requested language when there is one, otherwise the first
				// title in the descriptor's Titles dictionary.
				response.Add(additional,
					(descriptor.Titles.ContainsKey(language) ?
					descriptor.Titles[language] :
					descriptor.Titles.First().Value));
			}
			return response;
		}

		internal static IEnumerable<IdentifierNode>
			GetIdentNodes(TaxTypeEnum taxType, Int16 taxYear, String node)
		{
			var store = StoreFactory.GetStore(taxType, taxYear);
			ITocIndex info = null;
			if (store != null)
				store.TocIndex.TryGetValue(node, out info);
			// Null, not an empty sequence, when the store or the TOC node is missing.
			if (info == null) { return null; }
			return info.Identifiers;
		}

		internal static IEnumerable<ITaxService>
			GetTaxServices(TaxTypeEnum taxType, Int16 taxYear)
		{
			var store = StoreFactory.GetStore(taxType, taxYear);
			return store.ServiceObjects;
		}

		/// <summary>
		/// Records the progress keyword for a successful filing event.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="eData"></param>
		private static bool RecordProgress(IDataRequest request, IEventData eData)
		{
			var manager = GetManager(request);
			bool exists = false;
			int? enumID = null;
			// Only active best-scenario events produce a progress keyword; any other event returns
			// false without writing.
			if (eData != null && eData.Status == EventStatus.Active)
			{
				if (eData.Type == EventType.CalcBestScenario)
				{
					// Builds the set of existing active events as progress events. If adding the
					// new one succeeds, no equal progress event existed, so it counts as a first
					// filing. That choice picks the first switch; a repeat picks the second.
					var upEvents = new HashSet<ProgressEvent>();
					foreach (var activeEvent in manager.GetEvents(request).Where(x => x.Status == EventStatus.Active))
					{
						upEvents.Add(ProgressEvent.AsProgressEvent(activeEvent));
					}
					
					var progressEvent = ProgressEvent.AsProgressEvent(eData);
					var added = upEvents.Add(progressEvent);
					if (added)
					{
						// First filings map each jurisdiction and service name to a progress enum
						// value. An unknown jurisdiction or CRA service throws
						// NotImplementedException.
						switch (progressEvent.Jurisdiction)
						{
							case FilingService.TRA:
								{
									enumID = 23;
									break;
								}
							case FilingService.MRQ:
								{
									enumID = 20;
									break;
								}
							case FilingService.CRA:
								{
									// T1 forms
									if (string.IsNullOrEmpty(progressEvent.ServiceName) || (
										progressEvent.ServiceName == "T1General") || (
										progressEvent.ServiceName == "T2General"))
									{
										enumID = 8;
										break;
									}
									// T1013
									else if (progressEvent.ServiceName == "T1013")
									{
										enumID = 33;
										break;
									}
									// T1135
									else if (progressEvent.ServiceName == "T1135")
									{
										enumID = 40;
										break;
									}
									else
									{
										throw new NotImplementedException();
									}
								}
							default:
								{
									throw new NotImplementedException();
								}
						}
					}
					else
					{
						// Repeat filings map only some CRA and MRQ services; any other combination
						// leaves enumID null, and nothing is written.
						switch (progressEvent.Jurisdiction)
						{
							case FilingService.CRA:
								{
									if (progressEvent.ServiceName == "T1135")
									{
										enumID = 42;
										break;
									}
									else if (string.IsNullOrEmpty(progressEvent.ServiceName) || progressEvent.ServiceName == "T1General")
									{
										enumID = 8;
										break;
									}
									// T1013
									else if (progressEvent.ServiceName == "T1013")
									{
										enumID = 33;
										break;
									}
									break;
								}
							case FilingService.MRQ:
								{
									if (string.IsNullOrEmpty(progressEvent.ServiceName) || progressEvent.ServiceName == "TP1General")
									{
										enumID = 20;

										break;
									}
									break;
								}
						}
					}
				}
				// add new keyword
				if (enumID.HasValue)
				{
					// The event's date stamp and the chosen enum value become the keyword's two
					// fields.
					exists = WriteProgressKeyword(request, eData.DateStamp, enumID.Value);
				}
			}
			return exists;
		}

		private static bool WriteProgressKeyword(IDataRequest request, DateTime? stamp, int enumID)
		{
			var manager = ManagerCore.GetManager(request);
			// Needs the store's keyword group whose header is the reserved PROGRESS keyword.
			// Without it nothing is written and false is returned.
			var groupDefinition = StoreFactory.GetStore(request.TaxType, request.TaxYear).KeywordDictionary.Groups.FirstOrDefault(x => x.GroupHeader.KeywordID == ReservedKeywordID.PROGRESS);
			if (groupDefinition != null)
			{
				var taxData = new TaxDataBuilder(
					new TaxDataBuilder.G(groupDefinition.GroupID,
						new TaxDataBuilder.K(groupDefinition.GroupHeader.KeywordID)
						{
							Field1 = stamp.ConvertToString(),
							Field2 = enumID.ConvertToString()
						})
					{
						EnumID = enumID
					});
				// The built tax data is deserialized and only structures belonging to the progress
				// group are kept before saving them to the plan.
				var structures = KeywordFactory.DeSerializeTaxData(request.TaxType, request.TaxYear, taxData)
					.Where(x => IDT.CompareIdentPart(x.GetID, PartKey.Special, groupDefinition.GroupID)).ToList();
				manager.UpdateData(request, structures);
				return true;
			}
			return false;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Gets the calc data either by executing the calc engine or 
		/// retrieving from the cached object.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="type">The event type.</param>
		/// <param name="cache">if set to <c>true</c> [cache].</param>
		/// <returns></returns>
		internal static ICalcData GetCalcData(IDataRequest request, EventType type, bool cache = true)
		{
			var manager = GetManager(request);
			// With cache set, a cached result is returned without taking any lock. Passing false
			// always runs the calculation path.
			var data = cache ? manager.GetCachedData(request, type, true) : null;
			if (data == null)
			{
				// Loads the complete filing and purges it before locking. The write lock on the
				// filing then makes concurrent callers for the same filing wait for one
				// calculation.
				IFiling filing = manager.GetFiling(request, complete: true);
				manager.PurgeData(request);
				filing.LockCalcData.EnterWriteLock();
				try
				{
					// Checks the cache again inside the lock (with false instead of true as the
					// last argument), so a caller that waited reuses the result the first one
					// produced.
					data = manager.GetCachedData(request, type, false);
					if (data != null) { return data; } // return out (within write lock to synchronize filing).
					// Run for its side effects: the all-applicants diagnostics fill the
					// diagnostics cache and apply DSGLB global updates before the globals are
					// generated.
					DDM.GetData(request, DDMEvaluationMode.AllApplicants);
					var globals = GenerateCalcGlobals(request);
					var dataRequest = new DataRequest(request);
					// The single dataRequest is reused, with only ApplicantID changed, for each
					// active applicant before their data is exported for the calc.
					foreach (var applicant in manager.GetApplicants(request).Where(q => !q.IsRemoved))
					{
						dataRequest.ApplicantID = applicant.ApplicantID;
						manager.RefreshApplicantValues(dataRequest);
					}
					var eDataset = DataExport.GetCalcSet(filing, manager, request);
					data = xCalc.RunCalc(request, globals, eDataset);
					manager.SetCachedData(request, data, false);
				}
				finally
				{
					filing.LockCalcData.ExitWriteLock();
				}
			}
			return data;
		}

		/// <summary>
		/// Builds the globals sent to the calc engine from the request, session capabilities,
		/// configuration, the user's efile settings and the primary plan's live globals.
		/// </summary>
		private static List<IGlobalValue> GenerateCalcGlobals(IDataRequest request)
		{
			var manager = GetManager(request);
			var session = manager.GetSession(request);
			var applicant = manager.GetApplicant(request);
			var response = new List<IGlobalValue>();
			response.Add(GlobalFactory.Value("TaxYear", request.TaxYear.ToString(), ValType.Text));
			response.Add(GlobalFactory.Value("Lang", request.LanguageString, ValType.Text));
			response.Add(GlobalFactory.Value("NF_OK", session.Capabilities.NF_OK, ValType.Flag));
			response.Add(GlobalFactory.Value("ProductType", session.Capabilities.ActiveTypeCode, ValType.Text));
			response.Add(GlobalFactory.Value("FilingName", manager.GetFilingName(request), ValType.Text));
			response.Add(GlobalFactory.Value("FilingType", session.Capabilities.GetEfileMode.ToString(), ValType.Text));
			response.Add(GlobalFactory.Value("Serial", session.Capabilities.Serial, ValType.Text));
			response.Add(GlobalFactory.Value("ApplicationKind", ConfigValues.Instance.ApplicationKind, ValType.Text));
			response.Add(GlobalFactory.Value("EfileTestMode", ConfigValues.Instance.EfileTestMode, ValType.Flag));
			// bcr_error is read from the requested plan's globals; a missing or non-numeric value
			// becomes 0.
			response.Add(GlobalFactory.Value("bcr_error", (GetGlobals(request).FirstOrDefault(x => x.Key == "bcr_error")?.Val).ConvertToInteger().GetValueOrDefault(), ValType.Integer));

			var settings = xSettings.GetSettings(request.UserID, new[] { "efile" });
			foreach (var global in settings) { response.Add(global); }

			// Calc metadata comes from the main plan (ID 1). Missing values are sent as empty
			// strings.
			var liveData = applicant?.Plans?.First(x => x.PlanID == 1)?.LiveData;
			response.Add(GlobalFactory.Value("BasedOnDate", liveData?.GetGlobal("BasedOnDate")?.Val ?? String.Empty, ValType.Text));
			response.Add(GlobalFactory.Value("RSIDieDate", liveData?.GetGlobal("RSIDieDate")?.Val ?? String.Empty, ValType.Text));
			response.Add(GlobalFactory.Value("VersionNumber", liveData?.GetGlobal("VersionNumber")?.Val ?? String.Empty, ValType.Text));
			response.Add(GlobalFactory.Value("ApprovalNumber", liveData?.GetGlobal("ApprovalNumber")?.Val ?? String.Empty, ValType.Text));

			// The data-table version is taken from the first five characters of the version with
			// the dots removed. For example "1.23.4" gives "1.23." and then "123". The version
			// needs at least five characters, and a value that still isn't numeric gives 0.
			var ver = liveData?.GetGlobal("ver")?.Val;
			if (ver == null) { ver = ConfigValues.Instance.Version; }
			var datatable = ver.Substring(0, 5).Replace(".", "");
			var intVer = 0;
			Int32.TryParse(datatable, out intVer);
			response.Add(GlobalFactory.Value("DTVersion", intVer, ValType.Integer));
			response.Add(GlobalFactory.Value("CalcTimeOut", ConfigValues.Instance.CalcTimeout, ValType.Integer));
			return response;
		}

		/// <summary>
		/// Rewrites each {fixlink ...} tag in calc text into a "family|tocPath[|fieldPath]" link
		/// inside the quotes. Tags that name no family, or that have neither page nor gate, or no
		/// matching TOC entry, are left untouched.
		/// </summary>
		private static string InterpretCalcLinks(IEnumerable<ITocLive> toc, string input)
		{
			if (input == null) { return null; }
			if (!input.Contains("{fixlink href=")) { return input; }
			// The href form is rewritten to path= first, so the loop only needs to search for one
			// spelling.
			var text = input.Replace("{fixlink href=", "{fixlink path=");
			var position = -1;
			// Each search begins one character past the previous tag. Because replacements only
			// change text after that position, no tag is skipped or processed twice.
			while ((position = text.IndexOf("{fixlink path", position + 1)) != -1)
			{
				var start = text.IndexOf("'", position);
				var end = text.IndexOf("'", start + 1);
				var content = text.Substring(start + 1, end - start - 1);
				string family = null;
				string gate = null;
				string page = null;
				string field = null;
				// The quoted content is a list of key=value pairs separated by '~'. A pair without
				// exactly one '=' raises ArgumentException, and unknown keys are ignored.
				foreach (var pair in content.Split('~'))
				{
					var parts = pair.Split('=');
					if (parts.Count() != 2) { throw new ArgumentException(); }
					switch (parts[0])
					{
						case "fam": family = parts[1]; break;
						case "gate": gate = parts[1]; break;
						case "page": page = parts[1]; break;
						case "field": field = parts[1]; break;
					}
				}
				if (family != null && (page != null || gate != null))
				{
					var match = FindFirstMatch(toc, gate, page);
					if (match != null)
					{
						var tocPath = IDT.PrintPath(match.Link.GetTocPath());
						string fieldPath = null;
						if (field != null)
						{
							var first = -1;
							var last = 0;
							// Takes the first run of digits in the field name. For "L12a", first =
							// 1, the 'a' at index 3 sets last = 2, and the keyword is "12". When
							// the digits run to the end, last stays 0 and the rest of the string
							// from first is used.
							for (int i = 0; i < field.Length; i++)
							{
								var isDigit = char.IsDigit(field[i]);
								if (first == -1)
								{
									if (isDigit) { first = i; }
								}
								else if (!isDigit)
								{
									last = i - 1;
									break;
								}
							}
							var keyword = int.Parse(last == 0 ? field.Substring(first) : field.Substring(first, last - first + 1));
							var builder = new IdentBuilder(IdentifierType.Keyword);
							builder.AddPart(PartKey.SpecialIndex, keyword);
							var kwID = builder.Complete();
							// Looks for a relevant, non-template keyword under the matched TOC
							// entry that fits the template built from the parsed keyword number.
							// When none is found, the link has no field part.
							var item = match.Link.FindKeywords(q => q.IsRelevant && IDT.CompareTemplate(q.ID, kwID, false))
								.FirstOrDefault(q => !q.Template) as IStructureLive;
							var path = item != null ? item.Link.GetStructurePath() : null;
							if (path != null) { fieldPath = IDT.PrintPath(path); }
						}
						var link = family + "|" + tocPath;
						if (fieldPath != null) { link = link + "|" + fieldPath; }
						// Only the text between the quotes is replaced, so the tag's braces and
						// the rest of the text stay as they were.
						text = text.Substring(0, start + 1) + link + text.Substring(end);
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Depth-first search in document order. Templates are skipped, and an invisible item is
		/// skipped together with all its children. A trailing '*' makes the name a prefix, so "T2*"
		/// matches "T2S1". The page name is tested before the gate name at each item.
		/// </summary>
		private static ITocLive FindFirstMatch(IEnumerable<ITocItem> source, string gateName, string pageName)
		{
			foreach (ITocLive item in source.Where(q => !q.Template))
			{
				if (!item.IsVisible) { continue; }
				var page = item.Page;
				if (pageName != null)
				{
					if (page == pageName || pageName.EndsWith("*") && page.StartsWith(pageName.Substring(0, pageName.Length - 1)))
					{
						return item;
					}
				}
				if (gateName != null)
				{
					if (page == gateName || gateName.EndsWith("*") && page.StartsWith(gateName.Substring(0, gateName.Length - 1)))
					{
						return item;
					}
				}
				if (item.Children.Any())
				{
					var found = FindFirstMatch(item.Children, gateName, pageName);
					if (found != null) { return found; }
				}
			}
			return null;
		}

		private static IEnumerable<IStructureItem> GetResultData(IDataRequest request)
		{
			var manager = GetManager(request);
			var response = new List<IStructureItem>();
			var ddmData = DDM.GetData(request, DDMEvaluationMode.ApplicantFiling);
			IResultHelper results = null;
			string timestamp = null;
			// Review output and the timestamp need a return that can be calculated. The debug
			// output, post-calc messages, tax tips and the Complete flag are always added.
			if (ddmData.CanCalc)
			{
				var filing = manager.GetFiling(request, complete: true);
				var calcData = GetCalcData(request, EventType.CalcReview, true);
				var applicant = manager.GetApplicant(request);
				var version = applicant?.Plans?.First(x => x.PlanID == 1)?.LiveData?.GetGlobal("ver")?.Val ?? String.Empty;
				results = manager.Results.Create(calcData, ddmData);
				// For example "<local time> (2019:<ver> - <serial>)". The current time stands in
				// when no calc data exists.
				timestamp = String.Format("{0} ({1}:{2} - {3})",
					calcData != null ? calcData.Timestamp.ToLocalTime() : DateTime.Now,
					request.TaxYear, version, manager.GetSession(request).Capabilities.Serial);
				response.AddRange(manager.Views.GenerateReview(request, results, filing));
			}
			// Without calc results, the debug view gets a results object created from null calc
			// data and the diagnostics.
			response.AddRange(manager.Views.GenerateDebug(request, results ?? manager.Results.Create(null, ddmData), GetGlobals(request)));
			response.Add(DDM.GetPostCalcMessages(request));
			response.AddRange(DDM.GenerateTaxTipFlags(DDM.GetData(request, DDMEvaluationMode.FilingSummary)));
			if (timestamp != null)
			{
				response.Add(StructureFactory.CreateCustom(IDT.FromString("CalcTimestamp"),
					new[] { StructureFactory.CreateValue(1, InputType.Text, timestamp) }));
			}
			// Complete is always the last item, after all other items have been added.
			response.Add(StructureFactory.CreateCustom(IDT.FromString("Complete"),
				new[] { StructureFactory.CreateValue(1, InputType.Flag, true) }));
			return response;
		}

		private static IEnumerable<IStructureItem> GetFilingData(IDataRequest request)
		{
			var manager = GetManager(request);
			var response = new List<IStructureItem>();
			var ddmData = DDM.GetData(request, DDMEvaluationMode.ApplicantTaxReturn);
			// Online filing items need a calculable tax return. Otherwise a single NoCalc flag
			// tells the view why there is nothing to file.
			if (ddmData.CanCalc)
			{
				var calcData = GetCalcData(request, EventType.CalcReview, true);
				var results = manager.Results.Create(calcData, ddmData);
				var filing = manager.GetFiling(request, complete: true);
				var mode = manager.GetSession(request).Capabilities.GetEfileMode;
				// Only active services are offered, together with the session's current e-file
				// mode.
				var services = ManagerTools.GetStore(request.TaxType, request.TaxYear).ServiceObjects.Where(q => q.Active).ToList();
				response.AddRange(manager.Views.GenerateOnline(request, results, filing, services, mode));
			}
			else
			{
				response.Add(StructureFactory.CreateCustom(IDT.FromString("NoCalc"),
					new[] { StructureFactory.CreateValue(1, InputType.Flag, true) }));
			}
			return response;
		}

		#endregion

		#region Diagnostics

		/// <summary>
		/// Diagnostics evaluation and reporting. Each mode builds on a lower one: ApplicantFiling
		/// adds calc diagnostics to AllApplicants, FilingSummary builds on ApplicantFiling,
		/// ApplicantInterview on FilingSummary, ApplicantTaxReturn on ApplicantInterview, and
		/// ApplicantFilingResults on ApplicantTaxReturn.
		/// </summary>
		internal static class DDM
		{
			internal static IDDMData GetData(IDataRequest request, DDMEvaluationMode evalMode)
			{
				var manager = GetManager(request);
				IDDMData finalResults = null;
				var analyzer = StoreFactory.GetStore(request.TaxType, request.TaxYear).DiagnosticAnalyzer;

				switch (evalMode)
				{
					case DDMEvaluationMode.Applicant:
					case DDMEvaluationMode.PreCalc:
						{
							finalResults = EvaluateSingle(request, evalMode);
							break;
						}
					case DDMEvaluationMode.AllApplicants:
						{
							// Evaluating all applicants also writes DSGLB diagnostic values back
							// into the plan's globals.
							finalResults = EvaluateAll(request, evalMode);
							UpdateGlobals(request, evalMode, finalResults);
							break;
						}
					case DDMEvaluationMode.ApplicantFiling:
						{
							IDDMData resultData = null;
							var appData = GetData(request, DDMEvaluationMode.AllApplicants);
							// Calc diagnostics are only added when the applicant diagnostics allow
							// a calculation. Fetching them may run the calc engine through
							// GetCalcData.
							if (appData.CanCalc)
							{
								var calcData = ManagerCore.GetCalcData(request, EventType.CalcDiagnostics, true);
								resultData = DDMDataBuilder.FromCalcData(analyzer, calcData);
							}
							finalResults = DDMDataBuilder.Combine(analyzer, appData, resultData);
							break;
						}
					case DDMEvaluationMode.FilingSummary:
						{
							// Reuses the cached result only when it is exactly a FilingSummary
							// evaluation, and caches the newly combined result otherwise.
							var response = manager.GetCachedDiagnostics(request);
							if (response != null && response.EvaluationMode == DDMEvaluationMode.FilingSummary)
							{
								finalResults = response;
							}
							else
							{
								var currData = GetData(request, DDMEvaluationMode.ApplicantFiling);
								var resData = currData.CanCalc ? EvaluateAll(request, evalMode) : null;
								finalResults = DDMDataBuilder.Combine(analyzer, currData, resData);
								manager.SetCachedDiagnostics(request, finalResults);
							}
							break;
						}
					case DDMEvaluationMode.ApplicantInterview:
						{
							var filingData = GetData(request, DDMEvaluationMode.FilingSummary);
							finalResults = DDMDataBuilder.Combine(analyzer, filingData, EvaluateSingle(request, DDMEvaluationMode.ApplicantInterview));
							break;
						}
					case DDMEvaluationMode.ApplicantTaxReturn:
						{
							var interviewData = GetData(request, DDMEvaluationMode.ApplicantInterview);
							finalResults = DDMDataBuilder.Combine(analyzer, interviewData, EvaluateSingle(request, DDMEvaluationMode.ApplicantTaxReturn));
							break;
						}
					case DDMEvaluationMode.ApplicantFilingResults:
						{
							// Evaluates filing results once per active applicant and merges the
							// diagnostics before combining them with the tax-return diagnostics.
							var resultData = EvaluateForAll(request, evalMode, analyzer, r => { return EvaluateFilingResults(r, evalMode); });
							var taxReturnData = GetData(request, DDMEvaluationMode.ApplicantTaxReturn);
							finalResults = DDMDataBuilder.Combine(analyzer, taxReturnData, resultData);
							break;
						}
				}
				// Modes with no case here (None, for example) get an empty result instead of null.
				if (finalResults == null)
				{
					finalResults = DDMDataBuilder.Empty(evalMode);
				}
				_TraceGetDataResults(request, finalResults);
				return finalResults;
			}

			/// <summary>
			/// Returns the cached diagnostics only when the cached mode is exactly the requested
			/// one. Otherwise it evaluates with the user's nag settings, the session settings, the
			/// plan globals, every active applicant's data and the current applicant, and the
			/// result replaces the manager's single cached entry.
			/// </summary>
			static IDDMData EvaluateSingle(IDataRequest request, DDMEvaluationMode evalMode)
			{
				var manager = GetManager(request);
				IDDMData response = null;
				if (evalMode == DDMEvaluationMode.None) { return response; }
				var filing = manager.GetFiling(request, complete: true);
				if (filing == null) { return response; }
				var cachedDiagnostics = manager.GetCachedDiagnostics(request);
				if (cachedDiagnostics != null && cachedDiagnostics.EvaluationMode == evalMode)
				{
					DataDiagnosticsManager.Trace.WriteVerbose(0,
						string.Format("Cached diagnsotics '{0}'", cachedDiagnostics.EvaluationMode));
					response = cachedDiagnostics;
				}
				else
				{
					var store = StoreFactory.GetStore(request.TaxType, request.TaxYear);
					if (store != null)
					{
						var dRequest = DataDiagnosticsManager.Instance.RequestBuilder
							.SetRules(store.DataRules)
							.AddSettings(ManagerCore.xSettings.GetSettings(request.UserID, new[] { "nag" }))
							.AddSettings(_GetSessionSettings(request))
							.AddGlobals(ManagerCore.GetGlobals(request))
							.AddApplicants(_GetApplicants(filing), _GetAllDataForApplicant)
							.SetEvaluationMode(evalMode)
							.SetCurrentApplicant(request.ApplicantID)
							.SetRelevanceContext(ManagerCore.GetRelevanceContext(request))
							.BuildRequest();
						IDiagnosticBag diags = null;
						using (var cts = new CancellationTokenSource())
						{
							// The evaluation runs on a task that is waited on for at most
							// EvaluationTimeout. On timeout the token is cancelled and diags may
							// still be null, which the builder is given as it is.
							if (!Task.Factory.StartNew(() => { diags = DataDiagnosticsManager.Instance.Evaluate(dRequest, cts.Token); },
								cts.Token).Wait(DataDiagnosticsManager.EvaluationTimeout)) { cts.Cancel(); }
						}
						response = DDMDataBuilder.FromDiagnostics(store.DiagnosticAnalyzer, diags, evalMode);
						manager.SetCachedDiagnostics(request, response);
					}
				}
				return response ?? DDMDataBuilder.Empty(evalMode);
			}

			/// <summary>
			/// Accepts a cached result from the same or a higher mode (by enum order). Otherwise it
			/// builds one request per active applicant and evaluates them in parallel into one
			/// shared bag.
			/// </summary>
			static IDDMData EvaluateAll(IDataRequest request, DDMEvaluationMode evalMode)
			{
				var manager = GetManager(request);
				IDDMData response = null;
				if (evalMode == DDMEvaluationMode.None) { return response; }
				var filing = manager.GetFiling(request, complete: true);
				if (filing == null) { return response; }
				var cachedDiagnostics = manager.GetCachedDiagnostics(request);
				if (cachedDiagnostics != null && cachedDiagnostics.EvaluationMode >= evalMode)
				{
					DataDiagnosticsManager.Trace.WriteVerbose(0,
						string.Format("Cached diagnsotics '{0}'", cachedDiagnostics.EvaluationMode));
					response = cachedDiagnostics;
				}
				else
				{
					var store = StoreFactory.GetStore(request.TaxType, request.TaxYear);
					if (store != null)
					{
						var allDiagnostics = new DiagnosticBag();
						var applicants = _GetApplicants(filing);
						var cts = new CancellationTokenSource();
						// At most one worker per processor and never more workers than applicants.
						var parallelOptions = new ParallelOptions
						{
							MaxDegreeOfParallelism = Math.Min(Environment.ProcessorCount, applicants.Length),
							CancellationToken = cts.Token
						};
						try
						{
							Parallel.ForEach(applicants.Select(a =>
							{
								var dataRequest = new DataRequest(request) { ApplicantID = a.ApplicantID };
								return DataDiagnosticsManager.Instance.RequestBuilder
								.SetRules(store.DataRules)
								.AddSettings(ManagerCore.xSettings.GetSettings(request.UserID, new[] { "nag" }))
								.AddSettings(_GetSessionSettings(request))
								.AddGlobals(ManagerCore.GetGlobals(dataRequest))
								.AddApplicants(applicants, _GetAllDataForApplicant)
								.SetEvaluationMode(evalMode)
								.SetCurrentApplicant(a.ApplicantID)
								.SetRelevanceContext(ManagerCore.GetRelevanceContext(dataRequest))
								.BuildRequest();
							}).ToArray(), parallelOptions, dRequest =>
							{
								// Each applicant's evaluation is waited on up to
								// EvaluationTimeout; a timeout cancels the shared token and stops
								// the rest of the loop.
								if (!Task.Factory.StartNew(() => { DiagnosticBag.Append(DataDiagnosticsManager.Instance.Evaluate(dRequest, parallelOptions.CancellationToken), allDiagnostics); },
												parallelOptions.CancellationToken).Wait(DataDiagnosticsManager.EvaluationTimeout)) { cts.Cancel(); }
							});
							response = DDMDataBuilder.FromDiagnostics(store.DiagnosticAnalyzer, allDiagnostics, evalMode);
							manager.SetCachedDiagnostics(request, response);
						}
						catch (OperationCanceledException) { }
						finally
						{
							cts.Dispose();
						}
					}
				}
				return response ?? DDMDataBuilder.Empty(evalMode);
			}

			/// <summary>
			/// Runs the evaluator sequentially for each active applicant with a copy of the request
			/// for that applicant, combines the results with the analyzer, and traces the elapsed
			/// time.
			/// </summary>
			private static IDDMData EvaluateForAll(IDataRequest request, DDMEvaluationMode evalMode, IDiagnosticAnalyzer analyzer,
				Func<IDataRequest, IDDMData> evaluator)
			{
				var stopwatch = DataDiagnosticsManager.Trace.StartedEvaluation(request, evalMode);
				var manager = GetManager(request);
				var filing = manager.GetFiling(request, complete: true);
				var dataForAll = _GetApplicants(filing);

				var dataList = new List<IDDMData>();
				for (int i = 0; i < dataForAll.Length; i++)
				{
					var applicant = dataForAll[i];
					var dataRequest = new DataRequest(request) { ApplicantID = applicant.ApplicantID };
					dataList.Add(evaluator(dataRequest));
				}
				var result = DDMDataBuilder.Combine(analyzer, dataList.ToArray());
				DataDiagnosticsManager.Trace.EndedEvaluation(stopwatch);
				return result;
			}

			private static IDDMData EvaluateFilingResults(IDataRequest request, DDMEvaluationMode evalMode)
			{
				// This evaluation determines the status of the transmission of current tax returns, as determined by the
				// filing service status records.
				var service = ManagerCore.GetManager(request).GetSession(request).Capabilities.GetEfileMode;
				// The relevance context supplies the jurisdictions that decide whether MRQ, CO17
				// and AT1 services apply.
				var calcData = ManagerCore.GetRelevanceContext(request);
				var response = new DiagnosticBag();
				var dda = GetData(request, DDMEvaluationMode.ApplicantTaxReturn);
				// Earlier diagnostics for this applicant decide some cases, for example an
				// existing A4 or A5 turns off the CRA or MRQ evaluation.
				var prevDiagnostics = dda.Diagnostics.Where(x => x.ApplicantID == request.ApplicantID).ToList();
				if (!dda.CanCalc)
				{
					response.Add(SimpleDiagnostic.Create(request.ApplicantID, "DI005"));
				}
				else
				{
					var results = ManagerCore.GetFilingResult(request);
					foreach (var svc in results.CurrentServices)
					{
						// From 2017 services are matched by full ID, before that by short ID, so
						// both spellings appear as cases below.
						var svcID = request.TaxYear >= 2017 ? svc.ID : svc.ShortID;
						var evalEnabled = false;
						switch (svcID)
						{
							case "CRA":
							case "CRA_T1General":
								evalEnabled = request.TaxType == TaxTypeEnum.FED && !prevDiagnostics.Any(x => x.DescriptorId == "A4");
								break;
							case "CRA_T1013":
								// T1013 and T1135 services are enabled by a global named "is" plus
								// the service ID, for example "isCRA_T1013". T1135 is additionally
								// turned off in CVITP mode.
								var globalName = "is" + svcID;
								evalEnabled = ManagerCore.GetGlobals(request).FirstOrDefault(x => x.Key == globalName)?.Val.ConvertToBooleanSafe() ?? false;
								break;
							case "CRA_T1135":
							case "T1135":
								globalName = "is" + svcID;
								evalEnabled = (ManagerCore.GetGlobals(request).FirstOrDefault(x => x.Key == globalName)?.Val.ConvertToBooleanSafe() ?? false) &&
									!ConfigValues.Instance.CVITPMode;
								break;
							case "MRQ":
							case "MRQ_TP1General":
								evalEnabled = request.TaxType == TaxTypeEnum.FED &&
									calcData != null && calcData.Jurisdictions.Contains(TaxJurisdiction.MRQ) &&
									!prevDiagnostics.Any(x => x.DescriptorId == "A5");
								break;
							case "CRA_T2General":
								evalEnabled = request.TaxType == TaxTypeEnum.AB;
								break;
							case "MRQ_CO17":
								evalEnabled = request.TaxType == TaxTypeEnum.AB && (calcData?.Jurisdictions.Contains(TaxJurisdiction.MRQ) ?? false);
								break;
							case "TRA_AT1":
								evalEnabled = request.TaxType == TaxTypeEnum.AB && (calcData?.Jurisdictions.Contains(TaxJurisdiction.AB) ?? false);
								break;
						}
						if (evalEnabled)
						{
							// A service that can be filed reports DS018 with the transmission time
							// when a successful result exists, and DS017 otherwise. A service that
							// cannot be filed reuses an earlier DS016 for its jurisdiction,
							// creates a new DS016 when the "<lowercase id>Print" global is set,
							// and falls back to DS017.
							if(dda.CanFile(request.ApplicantID, service, svc))
							{
								IFilingResult existingResult = null;
								// Unlimited services, and services with no recorded success, use
								// the first result with the same jurisdiction and name instead.
								if (!results.GetSuccesses.TryGetValue(svc, out existingResult) || svc.Unlimited)
								{
									existingResult = results.GetResults.FirstOrDefault(x => x.Jurisdiction == svc.Jurisdiction && x.Service == svc.Name);
								}
								if (existingResult != null && existingResult.Success)
								{
									response.Add(SimpleDiagnostic.Create(request.ApplicantID, "DS018", svc.Jurisdiction, svc.Name, existingResult.Transmitted));
								}
								else
								{
									response.Add(SimpleDiagnostic.Create(request.ApplicantID, "DS017", svc.Jurisdiction, svc.Name));
								}
							}
							else if (prevDiagnostics.Any(x => x.DescriptorId == "DS016" && x.Jurisdiction.MatchesJurisdiction(svc.Jurisdiction)))
							{
								var diag = prevDiagnostics.First(x => x.DescriptorId == "DS016" && x.Jurisdiction.MatchesJurisdiction(svc.Jurisdiction));
								response.Add(SimpleDiagnostic.Copy(diag).AddArguments(ManagerCore.GetApplicant(request).Name));
							}
							else if (ManagerCore.GetGlobals(request).FirstOrDefault(x => x.Key == svcID.ToLower() + "Print")?.Val.ConvertToBooleanSafe() ?? false)
							{
								var diagnostic = SimpleDiagnostic.Create(request.ApplicantID, "DS016", ManagerCore.GetApplicant(request).Name)
									.SetJurisdiction(svc.Jurisdiction.GetTaxJurisdiction());
								response.Add(diagnostic);
							}
							else
							{
								response.Add(SimpleDiagnostic.Create(request.ApplicantID, "DS017", svc.Jurisdiction, svc.Name));
							}
						}
					}
				}
				return DDMDataBuilder.FromDiagnostics(StoreFactory.GetStore(request.TaxType, request.TaxYear).DiagnosticAnalyzer, response, evalMode);
			}

			/// <summary>
			/// DSGLB diagnostics with at least two arguments set the live global named by the first
			/// argument to the second. Globals that do not exist are skipped.
			/// </summary>
			static void UpdateGlobals(IDataRequest request, DDMEvaluationMode evalMode, IDDMData results)
			{
				var analyzedGlobalDiagnostics = GetDiagnosticAnalyzer(request, evalMode).Analyze(results.Diagnostics)
					.Where(d => d.DescriptorId == "DSGLB" && d.Arguments?.Length >= 2);
				if (analyzedGlobalDiagnostics.Any())
				{
					var liveSession = ManagerCore.GetPlan(request)?.LiveData;
					if (liveSession != null)
					{
						analyzedGlobalDiagnostics.ToList().ForEach(d =>
						{
							var key = d.Arguments[0] as string;
							liveSession.GetGlobal(key)?.Link?.SetValue(d.Arguments[1], null);
						});
					}
				}
			}

			/// <summary>
			/// Message reports show applicant names ("?" when an ID is unknown) and include message
			/// identifiers in calc test mode. With a null request or null data the report is built
			/// without diagnostics.
			/// </summary>
			internal static IDDMReport BuildReport(IDataRequest request, IDDMData data, DDMReportType reportType)
			{
				var manager = ManagerCore.GetManager(request);
				var reportBuilder = GetReportBuilder(request, reportType);
				if (request != null && data != null)
				{
					if (reportType == DDMReportType.Message)
					{
						var applicants = _GetApplicants(manager.GetFiling(request, complete: true));
						reportBuilder.SetApplicantSelector(x => applicants.FirstOrDefault(y => y.ApplicantID == x)?.Name ?? "?");
						reportBuilder.MustIncludeMessageIdentifier = IsCalcTestMode(data);
					}
					reportBuilder.AddDiagnostics(data.Diagnostics);
				}
				return reportBuilder.Build();
			}

			/// <summary>
			/// Lazy iterator: each tax tip descriptor is emitted once, and only for FilingSummary
			/// data. A TTFOUND flag is always emitted last, telling whether any tip was found.
			/// </summary>
			internal static IEnumerable<IStructureItem> GenerateTaxTipFlags(IDDMData data)
			{
				var processed = new HashSet<String>();
				if (data != null && data.EvaluationMode == DDMEvaluationMode.FilingSummary)
				{
					foreach (var d in data.Diagnostics.OfType<IAnalyzedDiagnostic>())
                    { 
                        if (d.Type == DiagnosticType.TaxTip || d.DescriptorId.StartsWith("TT_"))
                        {
                            if (processed.Add(d.DescriptorId)) 
                            {
								yield return StructureFactory.CreateCustom(IDT.FromString(d.DescriptorId),
				new[] { StructureFactory.CreateValue(1, InputType.Flag, true) });
							}
                        }
					}
				}
				yield return StructureFactory.CreateCustom(IDT.FromString("TTFOUND"),
				new[] { StructureFactory.CreateValue(1, InputType.Flag, processed.Any()) });
			}

			/// <summary>
			/// A report factory registered under the tax type's name may supply its own analyzer.
			/// Otherwise the store's analyzer is used.
			/// </summary>
			internal static IDiagnosticAnalyzer
				GetDiagnosticAnalyzer(IDataRequest request, DDMEvaluationMode evalMode, DDMReportType reportType = DDMReportType.Normalized)
			{
				IDiagnosticAnalyzer analyzer = null;
				// Fetch filing specific diagnostic analyzer. 
				var factory = ResolveService<IDDMReportFactory>(request.TaxType.ToString()) as IDDMReportFactory;
				if (factory != null) { analyzer = factory.GetDiagnosticAnalyzer(request, evalMode, reportType); }

				return analyzer ?? StoreFactory.GetStore(request.TaxType, request.TaxYear).DiagnosticAnalyzer;
			}

			internal static IDDMReport GetDiagnostics(IDataRequest request, IDDMData source, IDiagnosticAnalyzer analyzer)
			{
				var results = DDMDataBuilder.Combine(analyzer, source);
				return BuildReport(request, results, DDMReportType.Normalized);
			}

			internal static IDDMReport GetPostCalcMessages(IDataRequest request)
			{
				var sourceType = DDMEvaluationMode.FilingSummary;
				var reportType = DDMReportType.Message;
				var source = GetData(request, sourceType);
				var results = DDMDataBuilder.Combine(GetDiagnosticAnalyzer(request, sourceType, reportType), source);
				return BuildReport(request, results, reportType);
			}

			private static IApplicant[] _GetApplicants(IFiling filing)
			{
				// A null filing gives an empty array. Removed applicants are always left out.
				if (filing == null) return new IApplicant[0];
				return filing.Applicants.Where(q => !q.IsRemoved).ToArray();
			}

			internal static IDDMReportBuilder
				GetReportBuilder(IDataRequest request, DDMReportType reportType)
			{
				var reportCtx = new DDMReportContext(request);
				// Descriptors are looked up in the store for the request's type and year, so a
				// report never mixes descriptors from another year.
				return DataDiagnosticsManager.Instance.GetReportBuilder(reportType, reportCtx)
						   .SetDescriptorSelector(x => SelectDescriptor(StoreFactory.GetStore(request.TaxType, request.TaxYear), x));
			}

			private static Boolean IsCalcTestMode(IDDMData data)
			{
				var isTestMode = false;

#pragma warning disable CS0162 // Unreachable code detected
				// Configured output mode turns on test mode directly. Otherwise, for modes after
				// ApplicantFiling, a DSCTM diagnostic turns it on.
				isTestMode = ConfigValues.Instance.IsOutput;

				if (!isTestMode && data != null && data.EvaluationMode > DDMEvaluationMode.ApplicantFiling)
				{
					isTestMode = data.Diagnostics.Any(x => x.DescriptorId == "DSCTM");
				}
#pragma warning restore CS0162 // Unreachable code detected

				return isTestMode;
			}

            /// <summary>
            /// Supplies diagnostics with an applicant's whole main plan (ID 1). It returns an empty
            /// sequence when plans, the main plan or its live data are missing.
            /// </summary>
            static IEnumerable<IStructureItem> _GetAllDataForApplicant(IApplicant applicant)
            {
                if (applicant != null && applicant.Plans != null)
                {
                    var mainPlan = applicant.Plans.FirstOrDefault(x => x.PlanID == 1);
                    if (mainPlan != null)
                    {
                        var liveSession = mainPlan.LiveData;
                        if (liveSession != null)
                        {
                            return liveSession.GetData() ?? Enumerable.Empty<IStructureItem>();
                        }
                    }
                }
                return Enumerable.Empty<IStructureItem>();
            }

			/// <summary>
			/// Same fallbacks as above, but limited to the items of one page of the main plan.
			/// </summary>
			private static IEnumerable<IStructureItem> _GetDataForApplicantOnPage(IApplicant applicant, IdentifierPath page)
			{
				if (applicant != null && applicant.Plans != null)
				{
					var mainPlan = applicant.Plans.FirstOrDefault(x => x.PlanID == 1);
					if (mainPlan != null)
					{
						var liveSession = mainPlan.LiveData;
						if (liveSession != null)
						{
							return liveSession.GetPage(page) ?? Enumerable.Empty<IStructureItem>();
						}
					}
				}

				return Enumerable.Empty<IStructureItem>();
			}

			/// <summary>
			/// Pushes the jurisdiction-specific ID last so that it is tried first. For example
			/// "A4-MRQ" is tried before "A4". SYS and no jurisdiction use the plain ID only. No
			/// match throws DescriptorNotFoundException, and the NullDescriptor is only returned
			/// when the store or the diagnostic is null.
			/// </summary>
			static IDiagnosticDescriptor SelectDescriptor(ILibraryStore libraryStore, IDiagnostic diagnostic)
			{
				IDiagnosticDescriptor descriptor = null;
				if (libraryStore != null && diagnostic != null)
				{
					Stack<String> diagDescIDs = new Stack<String>();
					diagDescIDs.Push(diagnostic.DescriptorId);

					if (diagnostic.Jurisdiction.HasValue && diagnostic.Jurisdiction.Value != TaxJurisdiction.SYS)
					{
						diagDescIDs.Push($"{diagnostic.DescriptorId}-{diagnostic.Jurisdiction.Value.ToString()}");
					}

					while (descriptor == null && diagDescIDs.Count > 0)
					{
						libraryStore.DiagnosticDescriptors.TryGetValue(diagDescIDs.Pop(), out descriptor);
					}

					if (descriptor == null) { throw new DescriptorNotFoundException(diagnostic.DescriptorId); }
				}
				return descriptor ?? DataDiagnosticsManager.Instance.NullDescriptor;
			}

			/// <summary>
			/// Lazy iterator: yields the filing type both as a byte and as its name, and yields
			/// nothing when the request, session or capabilities are missing.
			/// </summary>
			private static IEnumerable<IGlobalValue> _GetSessionSettings(IDataRequest request)
			{
				if (request != null)
				{
					var session = ManagerCore.GetManager(request).GetSession(request);
					if (session != null)
					{
						var capabilities = session.Capabilities;
						if(capabilities != null)
						{
							yield return GlobalFactory.Value("filingType", (byte) capabilities.GetEfileMode, ValType.Unsigned);
							yield return GlobalFactory.Value("filingTypeStr", capabilities.GetEfileMode.ToString(), ValType.Text);
						}
					}
				}
			}

			private static void _TraceGetDataResults(IDataRequest request, IDDMData results)
			{
				var sb = new StringBuilder();
				// Writes one header line with the applicant and mode, then one line per
				// diagnostic, at information level.
				sb.AppendLine($"GetData(cc:{request.ApplicantID}, {results.EvaluationMode.ToString()}) => {(results != null ? results.Diagnostics.Count : 0)} diags");
				results.Diagnostics.ToList().ForEach(d => sb.AppendLine($" A='{d.ApplicantID}' D='{d.DescriptorId}' J='{d.Jurisdiction}'"));
				DataDiagnosticsManager.Trace.WriteInformation(sb.ToString());
			}

			/// <summary>
			/// A minimal diagnostic built in this class with no actions and no location of its own.
			/// Its properties can only be changed through the members below.
			/// </summary>
			private class SimpleDiagnostic : IDiagnostic
			{
				public System.Collections.Generic.IEnumerable<IDiagnosticAction> GetActions
					=> System.Linq.Enumerable.Empty<IDiagnosticAction>();

				private SimpleDiagnostic() { }

				internal static SimpleDiagnostic Create(Int16 applicantID, string descriptorID, params object[] args)
				{
					var response = new SimpleDiagnostic()
					{
						ApplicantID = applicantID
					};
					// A null descriptor ID falls back to "DS002". Every created diagnostic is also
					// reported to the trace.
					response.DescriptorId = descriptorID ?? "DS002";
					response.Arguments = args;
					DataDiagnosticsManager.Trace.EmittedDiagnostic(response);
					return response;
				}

				/// <summary>
				/// The copy shares the original's Arguments array. AddArguments never writes into
				/// that array; it replaces it with a new one.
				/// </summary>
				internal static SimpleDiagnostic Copy(IDiagnostic diagnostic)
				{
					return new SimpleDiagnostic()
					{
						ApplicantID = diagnostic.ApplicantID,
						Arguments = diagnostic.Arguments,
						DescriptorId = diagnostic.DescriptorId,
						GetLocation = diagnostic.GetLocation,
						Jurisdiction = diagnostic.Jurisdiction
					};
				}

				internal SimpleDiagnostic AddArguments(params object[] args)
				{
					if (args != null)
					{
						// Appends to any existing arguments, or uses args alone when there were
						// none; null args leaves the diagnostic unchanged.
						Arguments = Arguments?.Concat(args).ToArray() ?? args;
					}
					return this;
				}

				internal SimpleDiagnostic SetJurisdiction(TaxJurisdiction? jurisdiction)
				{
					Jurisdiction = jurisdiction;
					return this;
				}

				public Int32 ApplicantID { get; private set; }
				public Object[] Arguments { get; private set; }
				public String DescriptorId { get; private set; }
				public ILocation GetLocation { get; private set; }
				public TaxJurisdiction? Jurisdiction { get; private set; }
			}
		}
		#endregion
	}
}
