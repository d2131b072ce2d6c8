using System;
using System.Reflection;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Calc;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.Utilities;

namespace BRINEMEX.Manager
{
    /// <summary>
    /// Implements the standard functionality of the Manager project.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class ManagerSDK : IManagerSDK
    {
        #region Fields

        /// <summary>
        /// Resolved once per process when the type is first used; if resolution fails the field
        /// stays null for the life of the process, because ResolveService swallows the failure.
        /// </summary>
        private static readonly ISessionProvider xSession = (ISessionProvider)ResolveService<ISessionProvider>();
        private static readonly IAssistSDK xAssist = (IAssistSDK)ResolveService<IAssistSDK>();
        private static readonly IDataProvider storage = (IDataProvider)ResolveService<IDataProvider>();
        private static readonly IFileController controller = (IFileController)ResolveService<IFileController>();
        /// <summary>
        /// Per instance, unlike the static providers above, so each ManagerSDK gets its own
        /// SessionManager and diagnostics cache.
        /// </summary>
        private ISessionManager session;

        #endregion Fields

        /// <summary>
        /// Initializes an instance of the <see cref="ManagerSDK"/> class.
        /// </summary>
        public ManagerSDK()
        {
            // Each provider is resolved again here rather than reusing the static fields, so
            // SessionManager may receive null for any service the locator cannot supply.
            session = new SessionManager((ISessionProvider)ResolveService<ISessionProvider>(),
                (IDataProvider)ResolveService<IDataProvider>(),
                (ISecurityProvider)ResolveService<ISecurityProvider>(),
                (ISettingsProvider)ResolveService<ISettingsProvider>(),
                (IEventManager)ResolveService<IEventManager>(),
                (IViewManager)ResolveService<IViewManager>(),
                (IResultManager)ResolveService<IResultManager>());
        }

        #region Static Methods

        /// <summary>
        /// Returns null instead of throwing when the locator is not set up or the service is
        /// unregistered; callers must check for null themselves.
        /// </summary>
        private static object ResolveService<TService>()
        {
            try
            {
                // The result is boxed as object, so every caller casts it back to the interface it
                // asked for.
                return ServiceLocator.Current.GetInstance<TService>();
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new return file.
        /// </summary>
        /// <param name="path">The file path to create the return file.</param>
        /// <returns></returns>
        /// <exception cref="InvalidCastException">Thrown when the file controller is unavailable.</exception>
        public IDataRequest CreateReturn(string path = null)
        {
            // Only the controller is checked; a null xAssist or storage fails further down with a
            // NullReferenceException instead.
            if (controller == null) throw new InvalidCastException();
            var filingID = Guid.NewGuid();
            // Tax type and year come from global configuration, not from the caller, so every new
            // return uses the configured pair.
            var request = xAssist.CreateFile(filingID, ConfigValues.Instance.TaxType, ConfigValues.Instance.TaxYear, path);
            // The file provider must be registered under its filing ID before storage rows are
            // added, so later lookups by that ID can find it.
            controller.AddFileProvider(request.FilingID, request);

            // Guid.Empty fills the first identifier slot; only the filing ID, tax type and year
            // are carried over from the file request.
            var newRequest = new DataRequest(Guid.Empty, request.FilingID, request.TaxType, request.TaxYear);
            storage.AddFiling(newRequest);
            // Every new filing gets applicant 1 and plan 1 of that applicant, so a freshly created
            // return always has one applicant and one plan.
            storage.AddApplicant(new DataRequest(newRequest) { ApplicantID = 1 });
            // The plan is added after the applicant, which is the parent it belongs to.
            storage.AddPlan(new DataRequest(newRequest) { ApplicantID = 1, PlanID = 1 });

            return newRequest;
        }

        /// <summary>
        /// Opens a return file.
        /// </summary>
        /// <param name="path">The return path to open.</param>
        /// <param name="pass">The password to open the return.</param>
        /// <returns></returns>
        /// <exception cref="InvalidCastException">Thrown when the file controller is unavailable.</exception>
        public IDataRequest OpenReturn(string path, string pass = null)
        {
            // Unlike CreateReturn, nothing is added to storage here; the loaded file is only
            // registered with the controller.
            if (controller == null) throw new InvalidCastException();
            var request = xAssist.LoadFile(path, pass);
            controller.AddFileProvider(request.FilingID, request);
            return new DataRequest(Guid.Empty, request.FilingID, request.TaxType, request.TaxYear);
        }

        /// <summary>
        /// Saves a return file.
        /// </summary>
        /// <param name="filingID">The file to save.</param>
        /// <param name="path">The file path to save to.</param>
        /// <returns></returns>
        /// <exception cref="InvalidCastException">Thrown when the file controller is unavailable.</exception>
        public bool SaveReturn(Guid filingID, string path = null)
        {
            if (controller == null) throw new InvalidCastException();
            var provider = controller.GetFileProvider(filingID);
            // An unknown or already closed filing ID returns false rather than throwing.
            if (provider == null) return false;
            // With no path given, the file is saved back to its own permanent file name.
            provider.SavePermanentFile(path ?? provider.PermFileName);
            return true;
        }

        /// <summary>
        /// Closes a return file.
        /// </summary>
        /// <param name="filingID">The file to close.</param>
        /// <returns></returns>
        /// <exception cref="InvalidCastException">Thrown when the file controller is unavailable.</exception>
        public bool CloseReturn(Guid filingID)
        {
            if (controller == null) throw new InvalidCastException();
            var provider = controller.GetFileProvider(filingID);
            // An unknown filing ID returns false without touching the controller.
            if (provider == null) return false;
            // The provider is disposed before it is unregistered, so the result reflects only the
            // removal step.
            provider.Dispose();
            return controller.RemoveFileProvider(filingID);
        }

        /// <summary>
        /// Cleans up any remaining providers.
        /// </summary>
        /// <exception cref="InvalidCastException">Thrown when the file controller is unavailable.</exception>
        public void CleanProviders()
        {
            if (controller == null) throw new InvalidCastException();
            // Always takes index 0 again after each removal, so the loop drains the list without
            // tracking a shifting index; it ends when the controller reports no provider at index
            // 0.
            var provider = controller.GetIndexedProvider(0);
            while (provider != null)
            {
                // If removal does not shrink the list, index 0 keeps returning a provider and the
                // loop never ends.
                controller.RemoveFileProvider(provider.FilingID);
                provider.Dispose();
                provider = controller.GetIndexedProvider(0);
            }

            // Runs after every provider has been removed and disposed.
            controller.FlushAllProviders();
        }

        /// <summary>
        /// Runs the calc process for a return request.
        /// </summary>
        /// <param name="request">The data request to use.</param>
        /// <param name="cache">Flag to determine if the cached calc data should be used; otherwise, it is always reprocessed.</param>
        /// <returns></returns>
        public ICalcData RunCalc(IDataRequest request, bool cache = true)
        {
            // Caching for calc results is handled inside ManagerCore; this method only forwards
            // the flag.
            return ManagerCore.GetCalcData(request, EventType.ProcessCompute, cache);
        }

        /// <summary>
        /// Runs the DDM process for a return request.
        /// </summary>
        /// <param name="request">The data request to use.</param>
        /// <param name="evalMode">The evaluation mode to use.</param>
        /// <param name="cache">Flag to determine if the cached calc data should be used; otherwise, it is always reprocessed.</param>
        /// <returns></returns>
        public IDDMData RunDDM(IDataRequest request, DDMEvaluationMode evalMode, bool cache = true)
        {
            // With cache false, the session cache is never read, and the diagnostics are always
            // recomputed.
            var _return = cache ? session.GetCachedDiagnostics(request) : null;
            // A cached result is used only when it was produced in the same evaluation mode; a
            // mode change forces a rerun.
            if (_return == null || _return.EvaluationMode != evalMode)
            {
                // The freshly computed result is returned but not stored back into the session
                // cache here.
                _return = ManagerCore.DDM.GetData(request, evalMode);
            }
            return _return;
        }

        #endregion
    }
}
