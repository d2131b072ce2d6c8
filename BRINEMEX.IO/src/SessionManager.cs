/*
 * Mediates between an in-memory session cache of filings, applicants and plans and a persistent
 * storage provider. Most public operations first ask the security provider for read, write or
 * modify rights and throw UnauthorizedAccessException if refused. Reads walk filing, then
 * applicant, then plan. Each level is loaded from storage the first time it is missing from memory
 * and, when ConfigValues.SyncLevel is positive, rechecked against storage once that many seconds
 * have passed. Writes go to storage and then to the in-memory object, and parents are often
 * stamped through UpdateFiling or UpdateApplicant with null data. Plan live data is built lazily
 * and changed under each plan's LockData write lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Expression;
using BRINEMEX.Factory;
using BRINEMEX.Factory.Helpers;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Calc;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.IO.Domain;
using BRINEMEX.Keywords;
using BRINEMEX.Portable;
using BRINEMEX.Utilities.Parsers;

namespace BRINEMEX.IO
{
	/// <summary>
	/// Holds no cache of its own: every loaded filing lives in session.Current, and this class only
	/// decides when to fill, sync, mutate or drop it.
	/// </summary>
	public class SessionManager : ISessionManager
	{
		#region Fields
		/// <summary>
		/// Its Current session holds the loaded filings; every lookup goes through Current at call
		/// time rather than caching a session here.
		/// </summary>
		private readonly ISessionProvider session;
		/// <summary>
		/// Persistent backing store; in-memory objects are filled from it and written back to it.
		/// </summary>
		private readonly IDataProvider storage;
		private readonly ISecurityProvider security;
		private readonly ISettingsProvider settings;
		private readonly IEventManager events;
		private readonly IViewManager views;
		private readonly IResultManager results;
		#endregion

		#region Constructors
		public SessionManager(ISessionProvider session, IDataProvider storage, ISecurityProvider security, ISettingsProvider settings, IEventManager events, IViewManager views, IResultManager results)
		{
			this.session = session;
			this.storage = storage;
			this.security = security;
			this.settings = settings;
			this.events = events;
			this.views = views;
			this.results = results;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Only Events is used inside this class, by CreateSharedGlobals; the other managers are
		/// only exposed to callers.
		/// </summary>
		public ISettingsProvider Settings { get { return settings; } }
		public IEventManager Events { get { return events; } }
		public IViewManager Views { get { return views; } }
		public IResultManager Results { get { return results; } }
		#endregion

		#region ISessionManager
		/// <summary>
		/// Does nothing when the filing is not already loaded in the session, because it never
		/// loads from storage. A message is kept only when its Level is strictly below
		/// ConfigValues.LoggingLevel: with LoggingLevel 3, a Level 2 message is added and a Level 3
		/// message is dropped.
		/// </summary>
		public void AddMessage(IDataRequest request, IMessageBase message)
		{
			var filing = this.session.Current.GetFiling(request.FilingID);
			if (filing == null)
				return;
			if (ConfigValues.Instance.LoggingLevel <= message.Level)
				return;
			
			filing.AddMessage(message);
		}
		/// <summary>
		/// The request is ignored; the result is always the provider's current session.
		/// </summary>
		public ISession GetSession(IDataRequest request)
		{
			return this.session.Current;
		}
		public IRelevanceContext GetRelevanceContext(IDataRequest request)
		{
			return events.OnRequestRelevance(request, this);
		}

		/// <summary>
		/// Central loader that most other methods call. The first call for a FilingID in a session
		/// builds the Filing from storage, caches it and raises OnOpenFiling. Every call then
		/// re-reads the filing from the session, may sync it with storage, and with complete set
		/// loads all applicants plus each one's plan for request.PlanID.
		/// </summary>
		public IFiling GetFiling(IDataRequest request, bool complete = false)
		{
			// Security Check
			if(!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
						
			#region Validate Session
			// Get the current session
			var session = this.session.Current;

			// Get the filing
			IFiling filing = null;
			// This block runs only on first load in this session; later calls skip both storage
			// and the open event.
			if (!session.HasFiling(request.FilingID))
			{
				// Check storage
				var filingData = storage.GetFiling(request);
				if (filingData != null)
				{
					// When the stored row has a different tax type or year, a copy of the request
					// carrying the stored values replaces it for the rest of this call. The
					// caller's object is left unchanged.
					if (filingData.TaxType != request.TaxType || filingData.TaxYear != request.TaxYear)
						request = new DataRequest(request) { TaxYear = filingData.TaxYear, TaxType = filingData.TaxType };

					// The lazy globals capture their own copy, so CreateSharedGlobals runs later,
					// on first access of SharedGlobals, with the type and year as they are here.
					var local = new DataRequest(request);
					filing = new global::BRINEMEX.IO.Domain.Filing(filingData, new Lazy<IEnumerable<IGlobalLive>>(() => this.CreateSharedGlobals(local)));
					// The filing is cached before the open event runs, which is why a veto below
					// must clean it up and remove it again.
					session.StoreFiling(filing);
				}

                // Set Session Context ...
                string message = null;
                // The event is raised even when storage returned nothing and filing is null. In
                // that case the session lookup below throws FilingNotFound unless something else
                // has stored the filing.
                var result = this.events.OnOpenFiling(request, this, filing, out message);
                // Only an explicit false vetoes; null or true lets the load continue. The
                // null-conditional call skips cleanup when no filing was built.
                if (result.HasValue && result == false)
                {
                    ((ICleanable)filing)?.Cleanup();
                    session.RemoveFiling(request.FilingID);
                    throw new FilingClosedException(message);
                }
			}

			// Return the filing
			filing = session.GetFiling(request.FilingID);
			if (filing == null)
				throw new KnownException(ExceptionCodes.FilingNotFound);
			#endregion

			#region Only Sync if we are within our allowed time period
			// SyncLevel is a period in seconds, and 0 or less disables syncing. Example: with
			// SyncLevel 30 and the last check 45 s ago, the storage row is read again. A sync runs
			// only if memory is stale; otherwise just the check time is stamped.
			if (ConfigValues.Instance.SyncLevel > 0)
			{
				if ((DateTime.UtcNow - filing.LastSyncCheck).TotalSeconds >= ConfigValues.Instance.SyncLevel)
				{
					var filingData = storage.GetFiling(request);
					// A difference of -1 or less means memory is at least one second older than
					// storage. Memory at 10:00:00 and storage at 10:00:02 gives -2, so Sync merges
					// the stored filing and applicants, its return value becomes the new check
					// time, and the merged copy is written back.
					if ((filing.DateModified - filingData.DateModified).TotalSeconds <= -1)
					{
						filing.LastSyncCheck = filing.Sync(filingData, storage.GetApplicants(request));
						storage.UpdateFiling(request, filing.CopyFiling(false));
					}
					else
						filing.LastSyncCheck = DateTime.UtcNow;
				}
			}
			#endregion

			#region Get all the applicants if required and load their live plans...
			// Only do this for complete requests
			if (complete)
			{
				// Applicants are bulk-loaded from storage only when the filing holds none in
				// memory.
				if (!filing.HasApplicants())
				{
					var applicantDatas = storage.GetApplicants(request);
					foreach (var applicantData in applicantDatas)
						filing.AddApplicant(new global::BRINEMEX.IO.Domain.Applicant(applicantData));
				}

				// One request object is reused and only ApplicantID changes per applicant. GetPlan
				// throws InvalidPlanNotFound for any non-removed applicant without that plan, and
				// OnOpenPlan may throw FilingClosedException, so either one fails the complete
				// load.
				var local = new DataRequest(request) { PlanID = request.PlanID };
				foreach (var applicant in filing.Applicants.Where(q => !q.IsRemoved))
				{
					local.ApplicantID = applicant.ApplicantID;
					GetPlan(local);
				}
			}
			#endregion

			#region Return filing to caller
			return filing;
			#endregion
		}

		/// <summary>
		/// OnFilingImport runs before the security check and may replace the incoming filing
		/// through ref. An existing filing is first torn down, and the new filing row is written
		/// and reloaded. Its applicants, plans and plan data are then imported, or a default
		/// applicant 1 with plan 1 is created. The method returns true on every path that does not
		/// throw.
		/// </summary>
		public bool ImportFiling(IDataRequest request, IFilingData filing)
		{
			#region Set context...
			this.events.OnFilingImport(request, this, ref filing);
			var session = this.session.Current;
			#endregion

			#region Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			#endregion

			#region Is this an overwrite or new addition???
			var existingFiling = storage.GetFiling(request);
			// When storage already has this filing, it is loaded completely so every applicant is
			// known. Each applicant's storage rows are deleted, and then the filing is dropped
			// from the session.
			if (existingFiling != null)
			{
				// Unload the existing filing from memory
				// Get all the applicants
				var filingEx = this.GetFiling(request, true);
				
				// Delete Database Rows
				var local = new DataRequest(request);
				foreach (var applicant in filingEx.Applicants)
				{
					local.ApplicantID = applicant.ApplicantID;
					// PlanID is set to 1 for every applicant deletion.
					local.PlanID = 1;
					storage.DeleteApplicant(local);
				}

				// Removing the cached filing makes the GetFiling call below build a fresh Filing
				// from the newly written row; this requires modify rights as well as write rights.
				UnloadFiling(request);
			}
			#endregion

			#region Add filing row
			// The filing row must be written before GetFiling, which loads from storage when the
			// session lacks the filing.
			storage.UpdateFiling(request, filing);

			// Get new filing..
			GetFiling(request);
			#endregion

			#region Add applicant rows if they don't exist or for imports modify 'em accordingly
			// Applicants...
			if (filing.GetApplicants == null)
			{
				// An import with no applicant list gets a default applicant 1 with plan 1.
				// AddApplicant also stamps the filing's DateModified through UpdateFiling.
				AddApplicant(new DataRequest(request) { ApplicantID = 1, PlanID = 1 });
				GetApplicants(request);
			}
			else
			{
				// ImportApplicant throws ImportApplicantExists if the reloaded filing already
				// holds that applicant ID in memory. The copy is reused across plans, and only
				// PlanID changes.
				foreach (var aPlan in filing.GetApplicants)
				{
					var copy = new DataRequest(request);
					copy.ApplicantID = aPlan.ApplicantID;

					ImportApplicant(copy, aPlan);

					if (aPlan.GetPlans != null)
					{
						foreach (var importPlan in aPlan.GetPlans)
						{
							copy.PlanID = importPlan.PlanID;
							// Order matters: ImportPlan adds the plan to the applicant, and
							// PersistPlanData then needs GetPlan to find it and its live data.
							ImportPlan(copy, importPlan);
							PersistPlanData(copy, importPlan.GetData);
						}
					}
				}
			}
			#endregion

			#region Context...
			// Raised only after all rows are written; an exception earlier skips it.
			this.events.OnFilingImported(request, this);
			#endregion

			#region Return filing object to caller
			return true;
			#endregion
		}

		/// <summary>
		/// With null data the call is a "touch": the in-memory filing is copied, stamped with the
		/// current UTC time, and the same stamp is set in memory and written to storage. With data,
		/// only DateModified, NextFilingID, PrevFilingID and Version reach memory, while the whole
		/// data object goes to storage.
		/// </summary>
		public bool UpdateFiling(IDataRequest request, IFilingData data)
		{
			#region Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			#endregion

			// Load the filing
			var filing = GetFiling(request);
			if (data == null)
			{
				data = filing.CopyFiling(false);
				data.DateModified = DateTime.UtcNow;
				filing.DateModified = data.DateModified;
			}
			else
			{
				filing.DateModified = data.DateModified;
				filing.NextFilingID = data.NextFilingID;
				filing.PrevFilingID = data.PrevFilingID;
				filing.Version = data.Version;
			}

			// Update the entry
			return storage.UpdateFiling(request, data);
		}

		/// <summary>
		/// GetFiling may itself load the filing and raise OnOpenFiling just before it is cleaned
		/// up. Storage is deleted last, after the session entry is gone.
		/// </summary>
		public bool DeleteFiling(IDataRequest request)
		{
			// Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			var filing = GetFiling(request);
			filing.Cleanup();
			session.Current.RemoveFiling(request.FilingID);

			// Update the entry
			return storage.DeleteFiling(request);
		}

		/// <summary>
		/// Reading SharedGlobals evaluates the filing's lazy globals, so the first call runs
		/// CreateSharedGlobals.
		/// </summary>
		public IEnumerable<IGlobalLive> GetSharedGlobals(IDataRequest request)
		{
			return GetFiling(request).SharedGlobals;
		}

		/// <summary>
		/// Checks storage only, with no security check and no effect on the session cache.
		/// </summary>
		public bool FilingExists(IDataRequest request)
		{
			return storage.GetFiling(request) != null;
		}

		/// <summary>
		/// Returns false when the filing is not loaded. Storage is never touched, so unloading only
		/// forces the next GetFiling to rebuild from storage.
		/// </summary>
		public bool UnloadFiling(IDataRequest request)
		{
			// Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			// Unload the entry
			var session = this.session.Current;
			if(session.HasFiling(request.FilingID))
			{
				var filing = session.GetFiling(request.FilingID);
				filing.Cleanup();
				session.RemoveFiling(request.FilingID);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Applicants come from storage only when the filing holds none. The result is returned
		/// without filtering on IsRemoved.
		/// </summary>
		public IEnumerable<IApplicant> GetApplicants(IDataRequest request)
		{
			// Security Check
			if (!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			// Get the applicants
			var filing = GetFiling(request);
			if (!filing.HasApplicants())
			{
				var applicantDatas = storage.GetApplicants(request);
				foreach (var applicantData in applicantDatas)
					filing.AddApplicant(new global::BRINEMEX.IO.Domain.Applicant(applicantData));
			}
			return filing.Applicants;
		}

		/// <summary>
		/// A missing applicant is fetched in bulk when the filing has no applicants at all,
		/// otherwise singly. The lookup skips removed applicants, so this returns null for an
		/// absent or removed ID. The sync rules match GetFiling, but Sync receives the stored
		/// applicant and its plans.
		/// </summary>
		public IApplicant GetApplicant(IDataRequest request)
		{
			// Security Check
			if (!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			// Check that it is not deleted
			var filing = GetFiling(request);
			if (!filing.HasApplicant(request.ApplicantID))
			{
				// Fetch the whole shibang
				if (!filing.Applicants.Any())
				{
					var applicantDatas = storage.GetApplicants(request);
					foreach (var applicantData in applicantDatas)
						filing.AddApplicant(new global::BRINEMEX.IO.Domain.Applicant(applicantData));
				}
				// Fetch the single applicant
				else
				{
					var data = storage.GetApplicant(request);
					if (data != null)
						filing.AddApplicant(new global::BRINEMEX.IO.Domain.Applicant(data));
				}
			}
			var applicant = filing.Applicants.FirstOrDefault(q => q.ApplicantID == request.ApplicantID && !q.IsRemoved);

			#region Only Sync if we are within our allowed time period
			if (applicant != null && ConfigValues.Instance.SyncLevel > 0)
			{
				if ((DateTime.UtcNow - applicant.LastSyncCheck).TotalSeconds >= ConfigValues.Instance.SyncLevel)
				{
					var data = storage.GetApplicant(request);
					// Same one-second threshold as the filing sync: only a storage row newer by at
					// least a second triggers a merge and write-back.
					if ((applicant.DateModified - data.DateModified).TotalSeconds <= -1)
					{
						applicant.LastSyncCheck = applicant.Sync(data, storage.GetPlans(request));
						storage.UpdateApplicant(request, applicant.CopyApplicant(false));
					}
					else
						applicant.LastSyncCheck = DateTime.UtcNow;
				}
			}
			#endregion

			// Return the applicant
			return applicant;
		}

		/// <summary>
		/// Throws ApplicantExists for an ID already in memory, except ID 2, which passes the check.
		/// The filing is stamped first. The three steps then run with &amp;&amp;: if a storage
		/// write returns false, later steps are skipped and memory is not changed, but the filing
		/// stamp has already been saved.
		/// </summary>
		public bool AddApplicant(IDataRequest request)
		{
			// Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			// Check that it is not deleted
			var filing = GetFiling(request);
			if (filing.HasApplicant(request.ApplicantID) && request.ApplicantID != 2)
				throw new KnownException(ExceptionCodes.ApplicantExists);
			
			#region Persist to Database
			// Save the filings date-modified 
			UpdateFiling(request, null);
			return
				// Write applicant data to database
				storage.AddApplicant(request) &&
				// Write plan data to database
				storage.AddPlan(request) &&
				// Write applicant to memory
				filing.AddApplicant(new global::BRINEMEX.IO.Domain.Applicant(request.ApplicantID, new global::BRINEMEX.IO.Domain.Plan(request.ApplicantID, request.PlanID)));
			#endregion
		}

		/// <summary>
		/// Unlike AddApplicant, this writes the row through storage.UpdateApplicant, builds the
		/// in-memory applicant from the imported data, and does not stamp the filing.
		/// </summary>
		public bool ImportApplicant(IDataRequest request, IApplicantData data)
		{
			// Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			// Check that it is not deleted
			var filing = GetFiling(request);
			if (filing.HasApplicant(request.ApplicantID))
				throw new KnownException(ExceptionCodes.ImportApplicantExists);
			
			#region Persist to Database
			return
				// Write applicant data to database
				storage.UpdateApplicant(request, data) &&
				// Write applicant to memory
				filing.AddApplicant(new global::BRINEMEX.IO.Domain.Applicant(data));
			#endregion
		}

		/// <summary>
		/// Null data touches the applicant's DateModified in memory and storage. Otherwise
		/// DateModified, the identifiers and IsRemoved are copied into memory. Once IsRemoved is
		/// true, GetApplicant no longer returns this applicant.
		/// </summary>
		public bool UpdateApplicant(IDataRequest request, IApplicantData data)
		{
			// Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// Check that it is not deleted
			var applicant = GetApplicant(request);
			if (data == null)
			{
				data = applicant.CopyApplicant(false);
				data.DateModified = DateTime.UtcNow;
				applicant.DateModified = data.DateModified;
			}
			else
			{
				applicant.DateModified = data.DateModified;
				applicant.UpdateIdentifiers(data.Name, data.Ident, data.Date);
				applicant.IsRemoved = data.IsRemoved;
			}

			#region Persist to Database
			// Save the filings date-modified 
			return storage.UpdateApplicant(request, data);
			#endregion
		}

		/// <summary>
		/// The existence check is against the filing's in-memory applicants. The filing is stamped
		/// before the storage delete, and the in-memory removal runs only if the storage delete
		/// returns true.
		/// </summary>
		public bool DeleteApplicant(IDataRequest request)
		{
			// Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			#region Persist to Database
			var filing = GetFiling(request);
			if (!filing.HasApplicant(request.ApplicantID))
				throw new KnownException(ExceptionCodes.FailedToRemoveApplicant);

			// Save the filings date-modified 
			UpdateFiling(request, null);
			return storage.DeleteApplicant(request) && filing.RemoveApplicant(request.ApplicantID);
			#endregion
		}

		/// <summary>
		/// Plans are loaded from storage only when the applicant holds none in memory.
		/// </summary>
		public IEnumerable<IPlan> GetPlans(IDataRequest request)
		{
			// Security Check
			if (!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			// Get the applicant
			var applicant = GetApplicant(request);
			if (!applicant.HasPlans())
			{
				var plans = storage.GetPlans(request);
				foreach (var planData in plans)
					applicant.AddPlan(new global::BRINEMEX.IO.Domain.Plan(planData));
			}
			return applicant.Plans;
		}

		/// <summary>
		/// Resolves a plan in steps. The applicant must exist and not be removed, or
		/// InvalidApplicantNotFound is thrown. A plan missing from memory is fetched from storage,
		/// and a missing or removed plan throws InvalidPlanNotFound. The plan is then synced, and
		/// its events are loaded once. A live session is attached lazily and OnOpenPlan may veto
		/// it.
		/// </summary>
		public IPlan GetPlan(IDataRequest request)
		{
			// Security Check
			if (!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			// Check that it is not deleted
			var applicant = GetApplicant(request);
			if (applicant == null)
				throw new KnownException(ExceptionCodes.InvalidApplicantNotFound);

			IPlanData data = null;
			if (!applicant.HasPlan(request.PlanID))
			{
				data = storage.GetPlan(request);
				if (data != null)
					applicant.AddPlan(new global::BRINEMEX.IO.Domain.Plan(data));
			}
			var plan = applicant.Plans.FirstOrDefault(q => q.PlanID == request.PlanID && !q.IsRemoved);
            if (plan == null)
                throw new KnownException(ExceptionCodes.InvalidPlanNotFound);

			#region Only Sync if we are within our allowed time period            
            if (plan != null && ConfigValues.Instance.SyncLevel > 0)
			{
				if ((DateTime.UtcNow - plan.LastSyncCheck).TotalSeconds >= ConfigValues.Instance.SyncLevel)
				{
					var getData = storage.GetPlan(request);
					if ((plan.DateModified - getData.DateModified).TotalSeconds <= -1)
					{
						plan.LastSyncCheck = plan.Sync(getData, storage.GetEvents(request));
						storage.UpdatePlan(request, plan.CopyPlan());
					}
					else
						plan.LastSyncCheck = DateTime.UtcNow;
				}
			}

			// Events are read from storage only once per in-memory plan.
			if (!plan.HasEvents())
				plan.SetEvents(storage.GetEvents(request));

			// Only a Lazy is attached here; InitializePlan runs when the live data is first used.
			// The request copy matters because callers such as GetFiling's complete loop reuse one
			// request and change ApplicantID. Without the copy, every lazy session would later see
			// the last applicant's ID.
			if (!plan.HasLive())
			{				
				var copy = new DataRequest(request);
				plan.SetLiveSession(new Lazy<ILiveSession>(() =>
					{
						return InitializePlan(copy, plan);
					}));

                string message = null;
                // Unlike GetFiling, a veto here leaves the plan in memory; its lazy session is
                // dropped before throwing, so the next call asks the event again.
                var result = this.events.OnOpenPlan(request, this, plan, out message);
                if (result.HasValue && result == false)
                {
                    plan.SetLiveSession(null);
                    throw new FilingClosedException(message);
                }
            }
			#endregion

			// Return the plan
			return plan;
		}

        /// <summary>
        /// Runs inside the Lazy value factory. It reads the plan's structure data from storage and
        /// lets OnInitializePlan replace it through ref. It then builds the LiveSession with the
        /// filing's shared globals, which may itself trigger their lazy creation, and raises
        /// OnLoadedPlan.
        /// </summary>
        private LiveSession InitializePlan(IDataRequest request, IPlan x)
        {
            var getData = storage.GetPlanData(request);
            this.events.OnInitializePlan(request, this, ref getData);
            var plan = new LiveSession(request.TaxType, request.TaxYear, request.ApplicantID, request.PlanID, getData, GetFiling(request).SharedGlobals);
            this.events.OnLoadedPlan(request, x, plan);
            return plan;
        }

        /// <summary>
        /// Same flow, but the caller supplies the data and globals, so storage is not read;
        /// ImportPlan uses this for imported data.
        /// </summary>
        private LiveSession InitializePlan(IDataRequest request, IPlan x, IEnumerable<IStructureData> data, IEnumerable<IGlobalLive> globals)
        {
            this.events.OnInitializePlan(request, this, ref data);
            var plan = new LiveSession(request.TaxType, request.TaxYear, request.ApplicantID, request.PlanID, data, globals);
            this.events.OnLoadedPlan(request, x, plan);
            return plan;
        }

		/// <summary>
		/// Unlike AddApplicant, an existing plan returns false instead of throwing. The applicant
		/// is stamped before the storage write, and the in-memory plan is added only when the
		/// storage write returns true.
		/// </summary>
		public bool AddPlan(IDataRequest request)
		{
			// Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// Check that it is not deleted
			var applicant = GetApplicant(request);
			if (applicant.HasPlan(request.PlanID))
				return false;

			#region Persist to Database
			// Save the filings date-modified 
			UpdateApplicant(request, null);
			return
				// Write plan data to database
				storage.AddPlan(request) &&
				// Write applicant to memory
				applicant.AddPlan(new global::BRINEMEX.IO.Domain.Plan(request.ApplicantID, request.PlanID));
			#endregion
		}

		/// <summary>
		/// Requires write rights. Null data touches DateModified in memory and storage. Otherwise
		/// only DateModified and IsRemoved are copied into memory, and the full data object goes to
		/// storage.
		/// </summary>
		public bool UpdatePlan(IDataRequest request, IPlanData data)
		{
			// Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// Check that it is not deleted
			var plan = GetPlan(request);
			if (data == null)
			{
				data = plan.CopyPlan();
				data.DateModified = DateTime.UtcNow;
				plan.DateModified = data.DateModified;
			}
			else
			{
				plan.DateModified = data.DateModified;
				plan.IsRemoved = data.IsRemoved;
			}

			#region Persist to Database
			// Save the filings date-modified 
			return storage.UpdatePlan(request, data);
			#endregion
		}

		/// <summary>
		/// The plan row is written through storage.UpdatePlan, and the in-memory plan is added only
		/// when that returns true. When the import carries structure data, its non-null events are
		/// added through AddEvent, which goes through GetPlan. The plan's live session is then
		/// replaced with one built from the imported data and the filing's shared globals instead
		/// of storage.
		/// </summary>
		public bool ImportPlan(IDataRequest request, IPlanData data)
		{
			// Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// Check that it is not deleted
			var applicant = GetApplicant(request);
			if (applicant.HasPlan(request.PlanID))
				throw new KnownException(ExceptionCodes.ImportPlanExists);
			
			#region Persist to Database
			// Save the filings date-modified 
			var result = storage.UpdatePlan(request, data) && applicant.AddPlan(new global::BRINEMEX.IO.Domain.Plan(data));
			if (data.GetData != null)
			{
                var filing = GetFiling(request, false);
				if (data.GetEvents != null)
				{
					foreach (var evnt in data.GetEvents.Where(q => q != null))
						AddEvent(request, evnt);
				}

				// First throws InvalidOperationException when no non-removed plan with this ID is
				// in memory.
				var plan = applicant.Plans.First(q => q.PlanID == request.PlanID && !q.IsRemoved);
				plan.SetLiveSession(new Lazy<ILiveSession>(() =>
					{
						return InitializePlan(request, plan, data.GetData, filing.SharedGlobals);
					}));
			}

			// The applicant is stamped whatever happened above; the returned value reflects only
			// the storage write and the in-memory add.
			UpdateApplicant(request, null);
			return result;
			#endregion
		}

		/// <summary>
		/// Throws DataError when the plan has no live data. Under the plan's write lock, the given
		/// items are marked dirty, the whole live data set is written to storage, and dirty flags
		/// are cleared. The applicant's identity fields are refreshed after the lock is released.
		/// </summary>
		public void PersistPlanData(IDataRequest request, IEnumerable<IStructureData> data)
		{
			// Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// Check that it is not deleted
			var plan = GetPlan(request);
			if (plan.LiveData == null)
				throw new KnownException(ExceptionCodes.DataError);

			plan.LockData.EnterWriteLock();
			try
			{
				// Update plan in memory
				plan.LiveData.FlagDirty(data);
				// Update plan in storage
				storage.UpdateData(request, plan.LiveData.GetData());
				// Wipe dirty flag
				plan.LiveData.CleanData();
			}
			finally
			{
				plan.LockData.ExitWriteLock();
			}
			RefreshApplicantValues(request);
		}

		/// <summary>
		/// The applicant is stamped before the storage delete, and the in-memory removal runs only
		/// when the delete returns true.
		/// </summary>
		public bool DeletePlan(IDataRequest request)
		{
			// Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			#region Persist to Database
			var applicant = GetApplicant(request);
			if (!applicant.HasPlan(request.PlanID))
				throw new KnownException(ExceptionCodes.FailedToRemovePlan);

			// Save the filings date-modified 
			UpdateApplicant(request, null);
			return storage.DeletePlan(request) && applicant.RemovePlan(request.PlanID);
			#endregion
		}

		/// <summary>
		/// Reads storage directly and bypasses the plan's in-memory live data.
		/// </summary>
		public IEnumerable<IStructureData> GetPlanData(IDataRequest request)
		{
			// Security Check
			if (!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			// Get the plan data
			return storage.GetPlanData(request);
		}

		// Update dirty flagged data..
		public bool UpdateData(IDataRequest request, IEnumerable<IStructureData> data)
		{
			// Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			// Unlike PersistPlanData, live data is not checked for null here.
			var plan = GetPlan(request);
			var result = false;

			#region Persist to Database
			// MergeData's result is what this method returns. The whole live data set is written
			// each time, not just the merged items.
			plan.LockData.EnterWriteLock();
			try
			{
				// Update plan in memory
				result = plan.LiveData.MergeData(data);
				// Update plan in storage
				storage.UpdateData(request, plan.LiveData.GetData());
				// Wipe dirty flag
				plan.LiveData.CleanData();
				// Plan update detected.. we should update the applicants
				// required fields
				if (plan.LiveData.GlobalsChanged && request.PlanID == 1)
					RefreshApplicantValues(request);
			}
			finally
			{
				plan.LockData.ExitWriteLock();
			}
            // With syncing enabled, the plan is touched so its DateModified, which the sync checks
            // compare, is current in both memory and storage.
            if (ConfigValues.Instance.SyncLevel > 0)
                UpdatePlan(request, null);
			#endregion

			#region Return to caller
			return result;
			#endregion
		}

		/// <summary>
		/// Replaces an existing plan's live session with one built from the given data, writes the
		/// plan row and data, and returns true. If the plan cannot be fetched, the catch builds a
		/// new plan instead.
		/// </summary>
		public bool InitializePlan(IDataRequest request, IEnumerable<IStructureData> data)
		{
			// Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			#region Initialize the plan...
			try
			{
				var plan = GetPlan(request);
                // Built with null globals, unlike the GetPlan path, which passes the filing's
                // shared globals.
                plan.SetLiveSession(new Lazy<ILiveSession>(() => new LiveSession(request.TaxType, request.TaxYear, request.ApplicantID, request.PlanID, data, null)));
                plan.DateModified = DateTime.UtcNow;
                storage.UpdatePlan(request, plan.CopyPlan());
                // Reading LiveData forces the lazy session created above, so the data written is
                // exactly the supplied data.
                storage.UpdateData(request, plan.LiveData.GetData());
            }
			catch (Exception ex)
			{
				// Only a missing plan or an invalid operation leads to creating the plan; any
				// other exception is raised to the caller.
				if (ex is InvalidOperationException || (ex is KnownException known && known.Code == ExceptionCodes.InvalidPlanNotFound.Code))
				{
                    // An InvalidOperationException from any step inside the try, including the
                    // storage calls, also reaches this path. The new plan is written to storage
                    // before it is attached to the applicant.
                    var plan = new global::BRINEMEX.IO.Domain.Plan(request.ApplicantID, request.PlanID);
                    plan.DateModified = DateTime.UtcNow;
                    plan.SetLiveSession(new Lazy<ILiveSession>(() => new LiveSession(request.TaxType, request.TaxYear, request.ApplicantID, request.PlanID, data, null)));
                    storage.UpdatePlan(request, plan.CopyPlan());               
                    storage.UpdateData(request, plan.LiveData.GetData());
                    var applicant = GetApplicant(request);
                    applicant.AddPlan(plan);
                }
				else
					throw;
			}
			#endregion

			#region Return to caller
			return true;
			#endregion
		}

		/// <summary>
		/// Has no security check of its own. Plan 1 is the source: its "name", "identifier" and
		/// "date" globals are compared with the applicant's fields. Memory and storage are updated
		/// only when at least one differs. It returns silently when plan 1 is not loaded or has no
		/// live data.
		/// </summary>
		public void RefreshApplicantValues(IDataRequest request)
		{
			var applicant = GetApplicant(request);
            var plan = applicant.Plans.FirstOrDefault(q => q.PlanID == 1);
            if (plan == null || plan.LiveData == null)
                return;

            var name = plan.LiveData.GetGlobal("name").Val;
            var ident = plan.LiveData.GetGlobal("identifier").Val;
            var date = plan.LiveData.GetGlobal("date").Val;
            if(name != applicant.Name || ident != applicant.Ident || date != applicant.Date)
            {
                applicant.UpdateIdentifiers(name, ident, date);
                storage.UpdateApplicant(request, applicant.CopyApplicant(false));
            }
		}

		/// <summary>
		/// Returns the filing's in-memory messages, which AddMessage fills; nothing is read from
		/// storage.
		/// </summary>
		public IEnumerable<IMessageBase> GetMessages(IDataRequest request)
		{
			// Security Check
			if (!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// Get the applicant
			var filing = GetFiling(request);
			return filing.GetMessages();
		}

		public IEnumerable<IEventData> GetEvents(IDataRequest request)
		{
			// Security Check
			if (!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// Get the events
			var plan = GetPlan(request);
			// Goes through GetPlan, so the plan's events are loaded from storage on first use.
			return plan.Events;
		}

		/// <summary>
		/// Storage is written first; the in-memory event list is changed only when the storage add
		/// returns true.
		/// </summary>
		public bool AddEvent(IDataRequest request, IEventData data)
		{
			// Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			// Get the events
			var plan = GetPlan(request);
			return storage.AddEvent(request, data) && plan.AddEvent(data);
		}

		/// <summary>
		/// The snapshot methods pass straight to storage; deleting requires modify rights, adding
		/// write rights.
		/// </summary>
		public IEnumerable<ISnapshotData> GetSnapshots(IDataRequest request)
		{
			// Security Check
			if (!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// Get the events
			return storage.GetSnapshots(request);
		}
		public ISnapshotData GetSnapshot(IDataRequest request, Guid snapshotID)
		{
			// Security Check
			if (!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// Get the events
			return storage.GetSnapshot(request, snapshotID);
		}
		public bool AddSnapshot(IDataRequest request, ISnapshotData data)
		{
			// Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// Get the events
			return storage.AddSnapShot(request, data);
		}
		public bool DeleteSnapshot(IDataRequest request, Guid snapshotID)
		{
			// Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// Get the events
			return storage.DeleteSnapShot(request, snapshotID);
		}

		public IDDMData GetCachedDiagnostics(IDataRequest request)
		{
			// Security Check
			if (!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			// The complete load brings in every applicant and their plans before the filing's
			// cached diagnostics are returned.
			return GetFiling(request, true).DDMData;
		}

		/// <summary>
		/// Null always clears the cache. Otherwise only complete data whose EvaluationMode is at
		/// least the cached one replaces it. Example: with mode 2 cached, complete data in mode 1
		/// is ignored, mode 3 is stored, and incomplete data is always ignored.
		/// </summary>
		public void SetCachedDiagnostics(IDataRequest request, IDDMData data)
		{
			// Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			var filing = GetFiling(request);
			if (filing != null)
			{
				if (data == null || (data.IsComplete && (filing.DDMData == null || filing.DDMData.EvaluationMode <= data.EvaluationMode)))
					filing.DDMData = data;
			}
		}

		public ICalcData GetCachedData(IDataRequest request, EventType type, bool useLock)
		{
			// Security Check
			if (!security.CanReadData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
						
			// Maps the event type to the level passed to the filing's calc cache: EvalPlan gives
			// 5, PlanCalc gives 10, and every other type gives 1.
			byte level = 1;
			switch(type)
			{
				case EventType.EvalPlan:
					level = 5;
					break;
				case EventType.PlanCalc:
					level = 10;
					break;
			}
			return useLock ? GetFiling(request, true).GetCalcData(level) : GetFiling(request, true).GetCalcDataNoLock(level);
		}
		/// <summary>
		/// Data is always stored with level 10. The shared global keyed "calc" is then set to true
		/// when data is non-null and false when it is null. Reading SharedGlobals may trigger their
		/// lazy creation.
		/// </summary>
		public void SetCachedData(IDataRequest request, ICalcData data, bool useLock)
		{
			// Security Check
			if (!security.CanWriteData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			IFiling filing = GetFiling(request);            
			if (useLock)
				filing.SetCalcData(data, 10);
			else
				filing.SetCalcDataNoLock(data, 10);

            var live = filing.SharedGlobals.FirstOrDefault(q => q.Key == "calc");
            if (live != null && live.Link != null)
                live.Link.SetValue(data != null, null);
        }
		/// <summary>
		/// Clears diagnostics and calc data (level 0) and sets the "calc" global to false. Then,
		/// for each applicant's plan matching request.PlanID whose live session is already
		/// initialized, it empties five result groups. Plans without an initialized session are
		/// skipped, so no live session is created here.
		/// </summary>
		public void ClearCachedData(IDataRequest request)
		{
			// Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			IFiling filing = GetFiling(request);
			filing.DDMData = null;
			filing.SetCalcData(null, 0);

            var live = filing.SharedGlobals.FirstOrDefault(q => q.Key == "calc");
            if (live != null && live.Link != null)
                live.Link.SetValue(false, null);

			foreach (var applicant in filing.Applicants)
			{
				foreach (var plan in applicant.Plans.Where(q => q.PlanID == request.PlanID && q.LiveInitialized()))
				{
					// Each group is checked outside the lock and emptied under its own write lock
					// acquisition.
					var setItemsLevel = plan.LiveData.GetGroup(StructureKey.groupSetItemsLevel) as IStructureLive;
					if (setItemsLevel != null && setItemsLevel.Children.Any())
					{
						plan.LockData.EnterWriteLock();
						try
						{
							// ToList takes a snapshot so RemoveChild does not change the
							// collection being enumerated.
							foreach (var child in setItemsLevel.Children.ToList())
								setItemsLevel.RemoveChild(child);
						}
						finally
						{
							plan.LockData.ExitWriteLock();
						}
					}

					var currentSetItems = plan.LiveData.GetGroup(StructureKey.groupCurrentSetItems) as IStructureLive;
					if (currentSetItems != null && currentSetItems.Children.Any())
					{
						plan.LockData.EnterWriteLock();
						try
						{
							foreach (var child in currentSetItems.Children.ToList())
								currentSetItems.RemoveChild(child);
						}
						finally
						{
							plan.LockData.ExitWriteLock();
						}
					}

					var setItemsValErrors = plan.LiveData.GetGroup(StructureKey.groupSetItemsValErrors) as IStructureLive;
					if (setItemsValErrors != null && setItemsValErrors.Children.Any())
					{
						plan.LockData.EnterWriteLock();
						try
						{
							foreach (var child in setItemsValErrors.Children.ToList())
								setItemsValErrors.RemoveChild(child);
						}
						finally
						{
							plan.LockData.ExitWriteLock();
						}
					}

					var currentSetItemsValErrors = plan.LiveData.GetGroup(StructureKey.groupCurrentSetItemsValErrors) as IStructureLive;
					if (currentSetItemsValErrors != null && currentSetItemsValErrors.Children.Any())
					{
						plan.LockData.EnterWriteLock();
						try
						{
							foreach (var child in currentSetItemsValErrors.Children.ToList())
								currentSetItemsValErrors.RemoveChild(child);
						}
						finally
						{
							plan.LockData.ExitWriteLock();
						}
					}

					// Same pattern as the groups above, applied to the last calculation input
					// group.
					var lastCalcIn = plan.LiveData.GetGroup(StructureKey.groupLastCalcIn) as IStructureLive;
					if (lastCalcIn != null && lastCalcIn.Children.Any())
					{
						plan.LockData.EnterWriteLock();
						try
						{
							foreach (var child in lastCalcIn.Children.ToList())
								lastCalcIn.RemoveChild(child);
						}
						finally
						{
							plan.LockData.ExitWriteLock();
						}
					}
				}
			}
		}

		/// <summary>
		/// A narrower form of ClearCachedData: only the current set items group is emptied, and the
		/// calc and diagnostics caches are left alone.
		/// </summary>
		public void ClearCachedStatus(IDataRequest request)
		{
			// Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();

			foreach (var applicant in GetFiling(request).Applicants)
			{
				foreach (var plan in applicant.Plans.Where(q => q.PlanID == request.PlanID && q.LiveInitialized()))
				{
					var currentSetItems = plan.LiveData.GetGroup(StructureKey.groupCurrentSetItems) as IStructureLive;
					if (currentSetItems != null && currentSetItems.Children.Any())
					{
						plan.LockData.EnterWriteLock();
						try
						{
							foreach (var child in currentSetItems.Children.ToList())
								currentSetItems.RemoveChild(child);
						}
						finally
						{
							plan.LockData.ExitWriteLock();
						}
					}
				}
			}
		}
				
		/// <summary>
		/// Re-stores the current calc data, read with level 0, under the given level.
		/// </summary>
		public void SetCacheLvel(IDataRequest request, byte level)
		{
			// Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
						
			IFiling filing = GetFiling(request);
			filing.SetCalcData(filing.GetCalcData(0), level);
        }
				
		/// <summary>
		/// The complete load makes sure every applicant's plan for request.PlanID is in memory.
		/// Each matching, non-removed plan with live data is purged, persisted and cleaned under
		/// its write lock. The method returns true on every path that does not throw.
		/// </summary>
		public bool PurgeData(IDataRequest request)
		{
			// Security Check
			if (!security.CanModifyData(request.UserID, request.FilingID, request.TaxType))
				throw new UnauthorizedAccessException();
			
			var filing = GetFiling(request, true);
			foreach (var applicant in filing.Applicants)
			{
				foreach (var plan in applicant.Plans.Where(q => q.PlanID == request.PlanID && !q.IsRemoved && q.LiveData != null))
				{
					plan.LockData.EnterWriteLock();
					try
					{
						// Storage writes need this plan's own applicant and plan IDs, not the
						// caller's.
						var useRequest = new DataRequest(request) { ApplicantID = applicant.ApplicantID, PlanID = plan.PlanID };
						if (plan.LiveData != null)
						{
							plan.LiveData.Purge();
							storage.UpdateData(useRequest, plan.LiveData.GetData());
							plan.LiveData.CleanData();
						}
					}
					finally
					{
						plan.LockData.ExitWriteLock();
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Usually invoked through a filing's Lazy on first access of SharedGlobals. It therefore
		/// reads the session current at that moment, not when the filing was loaded. Every shared
		/// global of the tax type and year store is copied. Listed keys get values from session
		/// capabilities, the request or ConfigValues, and other keys keep the store's default
		/// value. OnSharedGlobalsCreated may then replace the list through ref.
		/// </summary>
		public IEnumerable<IGlobalLive> CreateSharedGlobals(IDataRequest request)
		{
			var session = this.session.Current;
			var store = StoreFactory.GetStore(request.TaxType, request.TaxYear);

			// Initialize shared globals
			var globals = store.AllGlobals.Where(q => q.Shared);
			var types = new List<IGlobalLive>();
			foreach (var global in globals)
			{
				var value = global.Val;
				switch (global.Key)
				{
					case "lic":
						value = session.Capabilities.ActiveTypeCode;
						break;
					case "app":
						value = session.Capabilities.ApplicantCode;
						break;
					case "serial":
						// A null serial becomes an empty string.
						value = session.Capabilities.Serial ?? "";
						break;
					case "lang":
						value = request.Language.ToString();
						break;
					case "ver":
						// The configured version is used only when the store gives no value; a
						// store default wins.
						if (!string.IsNullOrEmpty(value))
							break;
						value = ConfigValues.Instance.Version;
						break;
					case "nf_ok":
						value = ConfigValues.Instance.EfileTestMode.ToString();
						break;
					case "debug":
						value = ConfigValues.Instance.IsDebug.ToString();
						break;					
					case "online":
						// bool.ToString gives "True" or "False": any ApplicationKind other than
						// "Windows" yields "True".
						value = (ConfigValues.Instance.ApplicationKind != "Windows").ToString();
						break;
					case "systime":
						// The local time is built from the UTC time plus the machine's current UTC
						// offset. Example: 12:00 UTC with an offset of +2 h gives 14:00.
						value = Conversion.ConvertToString((DateTime.UtcNow.Add(TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now))));
						break;					
				}
				types.Add(GlobalFactory.Create(global, value));
			}
			Events.OnSharedGlobalsCreated(request, this, ref types);
			return types;
		}
		/// <summary>
		/// Storage pass-through with no security check.
		/// </summary>
		public string GetFilingName(IDataRequest request)
		{
			return storage.GetFilingName(request);
		}
		/// <summary>
		/// For each return data entry that carries a Confirmation buffer, the base64 text is
		/// decoded. A CalculationFinished/Succeeded event holding the configured version is added
		/// for that applicant, and the snapshot built from that event and the bytes is stored. Each
		/// call used here runs its own security check.
		/// </summary>
		public void SaveCFBuffer(IDataRequest request, ICalcData data)
		{
			if (data != null && data.GetReturnData != null)
			{
				foreach (var rdata in data.GetReturnData)
				{
					if (rdata == null)
						continue;
					
					if (rdata.Buffers.ContainsKey(BufferType.Confirmation.ToString()))
					{
						var change = false;
						var arr = Convert.FromBase64String(rdata.Buffers.First(q => q.Key == BufferType.Confirmation.ToString()).Value);
						if (arr != null)
						{
							// Only ApplicantID is replaced, so the events and snapshots go to the
							// caller's PlanID for that applicant.
							var useRequest = new DataRequest(request) { ApplicantID = rdata.ApplicantID };
							var evnt = EventFactory.CreateNew(
								EventType.CalculationFinished,
								EventStatus.Succeeded,
								string.Empty,
								null,
								ArraySeparator.CreateArray(ConfigValues.Instance.Version),
								null,
								null
							);

							// Need to remove any existing confirmation (In Progress Only) events...
							var remove = (from x in GetEvents(useRequest)
					              where x.Type == EventType.CalculationFinished && x.Status == EventStatus.Succeeded
					              select x.EventID).ToList();

							// Add new event..
							if (this.AddEvent(useRequest, evnt))
							{
								// The IDs were collected before AddEvent, so the new event is
								// never in the list. Snapshots whose SnapshotID equals one of
								// those earlier event IDs are deleted. Example: earlier events E1
								// and E2 remove snapshots E1 and E2.
								if (remove.Any())
									// Purge snapshots...
									(from x in this.GetSnapshots(useRequest)
									 where remove.Contains(x.SnapshotID)
									 select x.SnapshotID).ToList().ForEach(x =>
									     {
									         // Each deletion is isolated, so one failure neither
									         // stops the other deletions nor the new snapshot.
									         try { DeleteSnapshot(useRequest, x); }
									         catch { }
									     });
								// Create confirmation...
								this.AddSnapshot(useRequest, SnapshotFactory.CreateFromEvent(evnt, arr));
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Delegated to the event manager with no security check.
		/// </summary>
		public string SearchHelp(IDataRequest request, string searchText)
		{
			return this.events.OnSearchHelp(request, searchText);
		}
		#endregion
	}
}
