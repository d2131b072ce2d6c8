using System;
using System.Collections.Generic;
using System.Reflection;
using PCL = BRINEMEX.Portable.Data;
using DAL = BRINEMEX.Portable.Domain;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Modules;

namespace BRINEMEX.Manager
{
    /// <summary>
    /// Defines common API calls for the Manager.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface IManagerAPI
    {
        /// <summary>
        /// Determines if the filing exists.
        /// </summary>
        /// <param name="filingID">The filing to check.</param>
        bool FilingExists(Guid filingID);

        /// <summary>
        /// Imports the filing provided.
        /// </summary>
        /// <param name="filingID">The filing reference to import to.</param>
        /// <param name="file">The filing to import</param>
        void ImportFiling(Guid filingID, IFilingData file);

        /// <summary>
        /// Exports a filing from the storage provider.
        /// </summary>
        /// <param name="filingID">The filing to export.</param>
        /// <param name="anon">Flag to determine on whether or not to ignore password protection.</param>
        DAL.xFiling ExportFiling(Guid filingID, bool anon = false);

        /// <summary>
        /// Unloads a filing.
        /// </summary>
        /// <param name="filingID">The filing to unload.</param>
        void UnloadFiling(Guid filingID);

        /// <summary>
        /// Cancels pending calcs and runtime operations.
        /// </summary>
        /// <param name="filingID">The filing to cancel.</param>
        /// <param name="applicantID">The applicant to cancel.</param>
        void CancelPending(Guid filingID, short applicantID);

        /// <summary>
        /// Gets a list of active links.
        /// </summary>
        /// <param name="filingID">The filing to get links for.</param>
        IEnumerable<ILinkItem> GetLinks(Guid filingID);

        /// <summary>
        /// Gets the help documents requested.
        /// </summary>
        /// <param name="filingID">The filing to get help for.</param>
        /// <param name="types">The list of help items.</param>
        IEnumerable<IHelpObject> GetHelp(Guid filingID, string[] types);

        /// <summary>
        /// Searches help by text for the filing provided.
        /// </summary>
        /// <param name="taxType">The tax type to search help for.</param>
        /// <param name="taxYear">The tax year to search help for.</param>
        /// <param name="language">The language to search help for.</param>
        /// <param name="searchText">The text to search.</param>
        string SearchHelp(TaxTypeEnum taxType, short taxYear, LanguageEnum language, string searchText);

        #region Applicants

        /// <summary>
        /// Lists every applicant recorded on the filing.
        /// </summary>
        List<DAL.xApplicant> GetApplicants(Guid filingID);

        /// <summary>
        /// Gets one applicant by its ID within the filing.
        /// </summary>
        DAL.xApplicant GetApplicant(Guid filingID, short applicantID);

        /// <summary>
        /// Adds an applicant with the given ID; the result reports whether the add succeeded.
        /// </summary>
        bool AddApplicant(Guid filingID, short applicantID);

        /// <summary>
        /// Removes the applicant with the given ID; the result reports whether the removal
        /// succeeded.
        /// </summary>
        bool DeleteApplicant(Guid filingID, short applicantID);

        /// <summary>
        /// Lists the plans that belong to one applicant of the filing.
        /// </summary>
        List<DAL.xPlan> GetPlans(Guid filingID, short applicantID);

        /// <summary>
        /// Gets one plan, found by filing, applicant and plan ID together.
        /// </summary>
        DAL.xPlan GetPlan(Guid filingID, short applicantID, short planID);

        /// <summary>
        /// Adds a plan under an existing applicant; the result reports whether the add succeeded.
        /// </summary>
        bool AddPlan(Guid filingID, short applicantID, short planID);

        /// <summary>
        /// Removes one plan from an applicant; the result reports whether the removal succeeded.
        /// </summary>
        bool DeletePlan(Guid filingID, short applicantID, short planID);

        /// <summary>
        /// Gets the global values for one plan.
        /// </summary>
        List<PCL.xGlobal> GetGlobals(Guid filingID, short applicantID, short planID);

        /// <summary>
        /// Gets the table of contents for one plan.
        /// </summary>
        List<PCL.xToc> GetToc(Guid filingID, short applicantID, short planID);

        /// <summary>
        /// Adds the page at the given identifier path and returns its table-of-contents entry.
        /// </summary>
        PCL.xToc AddPage(Guid filingID, short applicantID, short planID, IdentifierPath page);

        /// <summary>
        /// Removes the page at the given identifier path from the plan.
        /// </summary>
        bool DeletePage(Guid filingID, short applicantID, short planID, IdentifierPath page);

        /// <summary>
        /// Gets the structure data for a single page of a plan.
        /// </summary>
        List<PCL.xStructure> GetXiglData(Guid filingID, short applicantID, short planID, IdentifierPath page);

        /// <summary>
        /// Gets structure data for a plan, limited to the requested structure items.
        /// </summary>
        List<PCL.xStructure> GetPlanData(Guid filingID, short applicantID, short planID, IEnumerable<IStructureData> data);

        /// <summary>
        /// Gets the data values for the requested structure items of a plan.
        /// </summary>
        List<PCL.xData> GetData(Guid filingID, short applicantID, short planID, IEnumerable<IStructureData> data);

        /// <summary>
        /// Submits the named form with the given data for a plan; the result reports success.
        /// </summary>
        bool SubmitForm(Guid filingID, short applicantID, short planID, string form, IEnumerable<IStructureData> data);

        /// <summary>
        /// Writes the given structure data into the plan; the result reports success.
        /// </summary>
        bool UpdateData(Guid filingID, short applicantID, short planID, IEnumerable<IStructureData> data);

        /// <summary>
        /// Purges data for the whole filing; the result reports success.
        /// </summary>
        bool PurgeData(Guid filingID);

        #endregion Data

        /// <summary>
        /// Requests a return to dump the form data.
        /// </summary>
        /// <param name="filingID">The filing to request.</param>
        /// <param name="applicantID">The applicant to request.</param>
        /// <param name="planID">The plan to request.</param>
        /// <param name="key">The XML key to use.</param>
        /// <returns></returns>
        string RequestForm(Guid filingID, short applicantID, short planID, string key);

        /// <summary>
        /// Gets the data request associated with a filing.
        /// </summary>
        /// <param name="filingId">The filing to request.</param>
        /// <returns></returns>
        IDataRequest GetDataRequest(Guid filingId);

        #region Events

        /// <summary>
        /// Either filter left null is not applied, so passing neither returns all events for the
        /// plan.
        /// </summary>
        List<DAL.xEvent> GetEvents(Guid filingID, short applicantID, short planID,
            EventType? filterType = null, EventStatus? filterStatus = null);

        /// <summary>
        /// Snapshots are looked up by filing and snapshot ID only, with no applicant or plan.
        /// </summary>
        DAL.xSnapshot GetSnapshot(Guid filingID, Guid snapshotID);

        #endregion Events

        /// <summary>
        /// Gets the data set for the DDM.
        /// </summary>
        /// <param name="filingID">The filing to request</param>
        /// <param name="applicantID">The applicant to request</param>
        /// <param name="planID">The plan to request</param>
        /// <param name="page">The form to request</param>
        /// <param name="evalMode">Determines evaluation mode of the diagnostics.</param>
        /// <returns>A <see cref="IDisplayableDiagnostic"/> instance.</returns>
        IEnumerable<IDisplayableDiagnostic> GetDdm(Guid filingID, short applicantID, short planID, IdentifierPath page, DDMEvaluationMode evalMode);

        /// <summary>
        /// Retrieves the messages for the filing displayable in a panel.
        /// </summary>
        /// <param name="filingID">The filing to request</param>
        /// <returns>A <see cref="IMessageBase"/> instance.</returns>
        IEnumerable<IMessageBase> GetMessages(Guid filingID);

        /// <summary>
        /// Reports on the affirmation stats.
        /// </summary>
        /// <param name="filingID">The filing to request.</param>
        /// <param name="applicantID">The applicant to request.</param>
        /// <returns></returns>
        bool? CheckFreeReturn(Guid filingID, short applicantID);

        /// <summary>
        /// Reports on the offer stats.
        /// </summary>
        /// <param name="filingID">The filing to request.</param>
        /// <param name="applicantID">The applicant to request.</param>
        /// <returns></returns>
        byte? CheckOfferReturn(Guid filingID, short applicantID);

        /// <summary>
        /// Checks the subscriptions for the plan provided.
        /// </summary>
        /// <param name="filingID">The filing to request.</param>
        /// <param name="applicantID">The applicant to request.</param>
        /// <param name="planID">The plan to request.</param>
        /// <returns></returns>
        bool? SubscriptionCheck(Guid filingID, short applicantID, short planID);

        /// <summary>
        /// Gets a <see cref="ITaxReturn"/> instance for the filing provided.
        /// </summary>
        /// <param name="filingID">The filing to request.</param>
        /// <param name="applicantID">The applicant to request.</param>
        /// <param name="planID">The plan to request.</param>
        /// <param name="options">The list of options to provide.</param>
        /// <returns></returns>
        ITaxReturn GetTaxReturn(Guid filingID, short applicantID, short planID,
            IEnumerable<ReturnOptions> options);

        /// <summary>
        /// Returns a PDF of the return processed for upload.
        /// </summary>
        /// <param name="filingID">The filing to request.</param>
        /// <param name="applicantID">The applicant to request.</param>
        /// <param name="planID">The plan to request.</param>
        /// <param name="filter">The form to filter.</param>
        /// <param name="options">The list of options to provide.</param>
        /// <returns></returns>
        byte[] GetTaxPDF(Guid filingID, short applicantID, short planID, IEnumerable<int> filter,
            IEnumerable<ReturnOptions> options);

        /// <summary>
        /// Returns the filing results for an applicant.
        /// </summary>
        /// <param name="filingID">The filing to request.</param>
        /// <param name="applicantID">The applicant to request.</param>
        /// <param name="planID">The plan to request.</param>
        /// <returns></returns>
        IFilingSummary GetFilingResult(Guid filingID, short applicantID, short planID);

        /// <summary>
        /// Submits the filing for processing.
        /// </summary>
        /// <param name="filingID">The filing to request.</param>
        /// <param name="applicantID">The applicant to request.</param>
        /// <param name="planID">The plan to request.</param>
        /// <param name="serviceID">The service ID to submit to.</param>
        /// <param name="options">The list of options to submit with.</param>
        /// <param name="values">The list of values to update with.</param>
        /// <returns></returns>
        IFilingResult SubmitFiling(Guid filingID, short applicantID, short planID, string serviceID,
            IEnumerable<OnlineOption> options, IEnumerable<IGlobalValue> values = null);

        /// <summary>
        /// Requests a page data be returned.
        /// </summary>
        /// <param name="taxType">The tax type to request.</param>
        /// <param name="taxYear">The tax year to request.</param>
        /// <param name="language">The language to request.</param>
        /// <param name="pageID">The page ID.</param>
        /// <returns></returns>
        ILayoutArea GetPage(TaxTypeEnum taxType, short taxYear, LanguageEnum language, string pageID);

        /// <summary>
        /// Gets the descriptors for a specific language.
        /// </summary>
        /// <param name="taxType">The tax type to request.</param>
        /// <param name="taxYear">The tax year to request.</param>
        /// <param name="language">The language to request.</param>
        /// <returns></returns>
        IDictionary<string, string> GetDescriptors(TaxTypeEnum taxType, short taxYear,
            LanguageEnum language);

        /// <summary>
        /// Gets the identity nodes provided.
        /// </summary>
        /// <param name="taxType">The tax type to request.</param>
        /// <param name="taxYear">The tax year to request.</param>
        /// <param name="node">The node to request.</param>
        /// <returns></returns>
        IEnumerable<IdentifierNode> GetIdentNodes(TaxTypeEnum taxType, short taxYear, string node);

        /// <summary>
        /// Gets the services configured.
        /// </summary>
        /// <param name="taxType">The tax type to request.</param>
        /// <param name="taxYear">The tax year to request.</param>
        /// <returns></returns>
        IEnumerable<ITaxService> GetTaxServices(TaxTypeEnum taxType, short taxYear);
    }
}
