/*
 * Exposes filing operations as a facade that turns each call's filing identifier and optional
 * applicant, plan and page arguments into a DataRequest and passes it to ManagerCore. A shared
 * GetRequest helper fetches the request from the session provider, sets its language from the
 * current thread's culture, and copies tax type, year and language into ThreadContext before the
 * core runs. Most results from the core go through copy or export helpers into Domain or Data
 * objects before being returned. Lookups keyed only by tax type and year skip the session and pass
 * their arguments straight through.
 */
using System;
using System.Linq;
using System.Threading;
using BRINEMEX.Utilities;
using System.Reflection;
using System.Collections.Generic;
using BRINEMEX.DDM;
using BRINEMEX.Factory.Helpers;
using BRINEMEX.Portable;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.DDM;
using Domain = BRINEMEX.Portable.Domain;
using Data = BRINEMEX.Portable.Data;
using System.ComponentModel.Composition;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Manager
{
    /// <summary>
    /// Every public method except GetPage, GetDescriptors, GetIdentNodes, GetTaxServices and
    /// SearchHelp starts with GetRequest, so ThreadContext is set on the calling thread before
    /// ManagerCore is reached.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ManagerAPI : IManagerAPI
    {
        /// <summary>
        /// The static readonly field is filled from ServiceLocator.Current when the type is
        /// initialized, so the locator must already be configured before any member of this class
        /// is first used.
        /// </summary>
        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private static readonly ISessionProvider xSession = ServiceLocator.Current.GetInstance<ISessionProvider>();

        /// <summary>
        /// The request comes from the session provider and is then changed in place; callers go on
        /// to set ApplicantID, PlanID or Page on the same object.
        /// </summary>
        private static DataRequest GetRequest(Guid filingID)
        {
            var request = xSession.GetRequest(filingID);
            // The language is always recomputed from the thread culture and never kept from the
            // session: a culture such as fr-CA has the two-letter name "fr" and gives French,
            // while en-US or de-DE give English.
            request.Language = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName
                                   == "fr"
                                       ? LanguageEnum.French
                                       : LanguageEnum.English;
            // ThreadContext is written after Language is set, so it receives the language just
            // chosen rather than the session's value.
            ThreadContext.Type = request.TaxType;
            ThreadContext.Year = request.TaxYear;
            ThreadContext.Language = request.Language;
            return request;
        }

        /// <summary>
        /// Returns the same prepared request, so calling it also sets ThreadContext for the current
        /// thread.
        /// </summary>
        public IDataRequest GetDataRequest(Guid filingId)
        {
            return GetRequest(filingId);
        }

        /// <summary>
        /// No session lookup happens here, so ThreadContext is left as it was and the language
        /// comes only from the argument.
        /// </summary>
        public ILayoutArea GetPage(TaxTypeEnum taxType, short taxYear, LanguageEnum language, string pageID)
        {
            return ManagerCore.GetPage(taxType, taxYear, language, pageID);
        }

        public IDictionary<string, string> GetDescriptors(
            TaxTypeEnum taxType, 
            short taxYear,
            LanguageEnum language)
        {
            return ManagerCore.GetDescriptors(taxType, taxYear, language);
        }

        public IEnumerable<IdentifierNode> GetIdentNodes(TaxTypeEnum taxType, short taxYear, string node)
        {
            return ManagerCore.GetIdentNodes(taxType, taxYear, node);
        }

        public IEnumerable<BRINEMEX.Infrastructure.ITaxService> GetTaxServices(TaxTypeEnum taxType, short taxYear)
        {
            return ManagerCore.GetTaxServices(taxType, taxYear);
        }

        /// <summary>
        /// Even this existence check goes through GetRequest, so the session provider is asked for
        /// a request for the id before the core is queried.
        /// </summary>
        public bool FilingExists(Guid filingID)
        {
            return ManagerCore.FilingExists(GetRequest(filingID));
        }

        public void ImportFiling(Guid filingID, IFilingData file)
        {
            ManagerCore.ImportFiling(GetRequest(filingID), file);
        }

        public Domain.xFiling ExportFiling(Guid filingID, bool anon = false)
        {
            // The core's filing is first converted into a Domain filing; with anon true the
            // converted copy goes through AnonymizeReference and that result is returned,
            // otherwise the conversion is returned as is.
            var exported = DomainPort.ExportFilingData(ManagerCore.ExportFiling(GetRequest(filingID)));
            return anon ? FilingFactory.AnonymizeReference(exported) : exported;
        }

        public void UnloadFiling(Guid filingID)
        {
            ManagerCore.UnloadFiling(GetRequest(filingID));
        }

        public void CancelPending(Guid filingID, short applicantID)
        {
            // The applicantID argument is written to the request, so cancellation applies to that
            // applicant.
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            ManagerCore.CancelPending(request);
        }

        public IEnumerable<ILinkItem> GetLinks(Guid filingID)
        {
            return ManagerCore.ReturnLinks(GetRequest(filingID));
        }

        public IEnumerable<IHelpObject> GetHelp(Guid filingID, string[] types)
        {
            return ManagerCore.ReturnHelp(GetRequest(filingID), types);
        }

        public List<Domain.xApplicant> GetApplicants(Guid filingID)
        {
            // The core's applicants are returned as copies made by CopyApplicants rather than as
            // the core's own objects.
            return ManagerCore.GetApplicants(GetRequest(filingID)).CopyApplicants();
        }

        public Domain.xApplicant GetApplicant(Guid filingID, short applicantID)
        {
            // Applicant-scoped methods set ApplicantID after GetRequest and before the core call;
            // plan-scoped methods also set PlanID, and page-scoped ones also set Page.
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            return ManagerCore.GetApplicant(request).CopyApplicant(true);
        }

        public bool AddApplicant(Guid filingID, short applicantID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            return ManagerCore.AddApplicant(request);
        }

        public bool DeleteApplicant(Guid filingID, short applicantID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            return ManagerCore.DeleteApplicant(request);
        }

        public List<Domain.xPlan> GetPlans(Guid filingID, short applicantID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            return ManagerCore.GetPlans(request).CopyPlans();
        }

        public Domain.xPlan GetPlan(Guid filingID, short applicantID, short planID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            return ManagerCore.GetPlan(request).CopyPlan();
        }

        public bool AddPlan(Guid filingID, short applicantID, short planID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            return ManagerCore.AddPlan(request);
        }

        public bool DeletePlan(Guid filingID, short applicantID, short planID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            return ManagerCore.DeletePlan(request);
        }

        public Data.xToc AddPage(Guid filingID, short applicantID, short planID, IdentifierPath page)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            request.Page = page;
            // The core returns the table-of-contents entry for the added page, and
            // DataPort.CopyItem turns it into a Data.xToc.
            return DataPort.CopyItem(ManagerCore.AddPage(request));
        }

        public bool DeletePage(Guid filingID, short applicantID, short planID, IdentifierPath page)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            request.Page = page;
            return ManagerCore.DeletePage(request);
        }

        public List<Data.xToc> GetToc(Guid filingID, short applicantID, short planID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            return ManagerCore.GetToc(request).CopyItems();
        }

        public List<Data.xGlobal> GetGlobals(Guid filingID, short applicantID, short planID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            return ManagerCore.GetGlobals(request).CopyGlobals();
        }

        public List<Data.xStructure> GetXiglData(Guid filingID, short applicantID, short planID, IdentifierPath page)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            request.Page = page;
            // The structures are copied with a RelevanceContext built from the core's relevance
            // context for this same request, marked StructureType.Initial.
            return ManagerCore.GetXiglData(request).CopyStructures(new RelevanceContext(ManagerCore.GetRelevanceContext(request), StructureType.Initial));
        }

        public List<Data.xStructure> GetPlanData(Guid filingID, short applicantID, short planID, IEnumerable<IStructureData> data)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            // GetPlanData and GetData both call ManagerCore.GetData with the same inputs; this one
            // returns structures copied with relevance context, while GetData flattens them
            // through ExportStructures.
            return ManagerCore.GetData(request, data).CopyStructures(new RelevanceContext(ManagerCore.GetRelevanceContext(request), StructureType.Initial));
        }

        public List<Data.xData> GetData(Guid filingID, short applicantID, short planID, IEnumerable<IStructureData> data)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            // Returns flat xData items instead of structures, with no relevance context applied.
            return ManagerCore.GetData(request, data).ExportStructures();
        }

        public bool SubmitForm(Guid filingID, short applicantID, short planID, string form, IEnumerable<IStructureData> data)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            return ManagerCore.SubmitForm(request, form, data);            
        }

        public bool UpdateData(Guid filingID, short applicantID, short planID, IEnumerable<IStructureData> data)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            return ManagerCore.UpdateData(request, data);
        }

        /// <summary>
        /// Only filing-scoped: no applicant or plan is set on the request.
        /// </summary>
        public bool PurgeData(Guid filingID)
        {
            return ManagerCore.PurgeData(GetRequest(filingID));
        }

        public List<Domain.xEvent> GetEvents(
            Guid filingID,
            short applicantID,
            short planID,
            EventType? filterType = null,
            EventStatus? filterStatus = null)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            // Events are read from the plan that the core returns for this applicant and plan.
            IEnumerable<IEventData> events = ManagerCore.GetPlan(request).Events;
            // The two filters combine as AND and each applies only when given; with filterType set
            // and filterStatus null, only the type is checked, and with both null every event of
            // the plan is copied.
            if (filterType.HasValue) events = events.Where(q => q.Type == filterType);
            if (filterStatus.HasValue) events = events.Where(q => q.Status == filterStatus);
            return DomainPort.CopyEventDatas(events);
        }

        public Domain.xSnapshot GetSnapshot(Guid filingID, Guid snapshotID)
        {
            // The snapshot is chosen by its own identifier, while the filing identifier only
            // selects the request.
            return ManagerCore.GetSnapshot(GetRequest(filingID), snapshotID).CopySnapshotData();
        }

        public ITaxReturn GetTaxReturn(Guid filingID, short applicantID, short planID, IEnumerable<ReturnOptions> options)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            return ManagerCore.GetTaxReturn(request, options);
        }

        public byte[] GetTaxPDF(Guid filingID, short applicantID, short planID, IEnumerable<int> filter, IEnumerable<ReturnOptions> options)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            // The page filter and options are forwarded untouched, and the PDF bytes come straight
            // from the core.
            return ManagerCore.GetTaxPDF(request, filter, options);
        }

        public IFilingSummary GetFilingResult(Guid filingID, short applicantID, short planID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            return ManagerCore.GetFilingResult(request);
        }

        public IFilingResult SubmitFiling(Guid filingID, short applicantID, short planID, string serviceID, IEnumerable<OnlineOption> options, IEnumerable<IGlobalValue> values = null)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            // The service list is looked up by the request's tax type and year, which come from
            // the session and not from the arguments.
            var service =
                ManagerCore.GetTaxServices(request.TaxType, request.TaxYear)
                           .FirstOrDefault(q => q.ID == serviceID || q.ShortID == serviceID);
            return ManagerCore.SubmitFiling(request, service, options, values);
        }

        public IEnumerable<IDisplayableDiagnostic> GetDdm(Guid filingID, short applicantID, short planID, IdentifierPath page, DDMEvaluationMode evalMode)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            request.Page = page;
            // Only the Diagnostics of the evaluation result are returned; the page set on the
            // request scopes the evaluation together with evalMode.
            return ManagerCore.GetDDM(request, evalMode).Diagnostics;
        }

        public IEnumerable<IMessageBase> GetMessages(Guid filingID)
        {
            return ManagerCore.GetMessages(GetRequest(filingID));
        }

        public bool? CheckFreeReturn(Guid filingID, short applicantID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            // The nullable result is passed through unchanged, so callers must handle a null
            // answer as well as true and false.
            return ManagerCore.CheckFreeReturn(request);
        }

        public byte? CheckOfferReturn(Guid filingID, short applicantID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            // Like CheckFreeReturn, this is applicant-scoped only and hands back the core's
            // nullable value as is.
            return ManagerCore.CheckOfferReturn(request);
        }

        public bool? SubscriptionCheck(Guid filingID, short applicantID, short planID)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            // Plan-scoped counterpart of the checks above, again returning the core's nullable
            // result unchanged.
            return ManagerCore.SubscriptionCheck(request);
        }

        public string RequestForm(Guid filingID, short applicantID, short planID, string key)
        {
            var request = GetRequest(filingID);
            request.ApplicantID = applicantID;
            request.PlanID = planID;
            // The key is forwarded together with the applicant and plan, and the core's string is
            // returned without conversion.
            return ManagerCore.RequestForm(request, key);
        }

        public string SearchHelp(TaxTypeEnum taxType, short taxYear, LanguageEnum language, string searchText)
        {
            // A fresh request is built here instead of going through the session, with ApplicantID
            // and PlanID fixed at zero and type, year and language taken from the arguments;
            // ThreadContext is not set.
            return ManagerCore.SearchHelp(new DataRequest()
            {
                ApplicantID = 0,
                PlanID = 0,
                Language = language,
                TaxType = taxType,
                TaxYear = taxYear
            }, searchText);
        }
    }
}
