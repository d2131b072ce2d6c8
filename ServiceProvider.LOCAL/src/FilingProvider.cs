/*
 * Carries out the local electronic-filing operations by handing each call to FilingWrapperLibrary.
 * Submissions are dispatched by tax type and filing type, and only T1 reaches a wrapper call. CRA
 * TDD downloads run on a worker task whose cancellation source is registered in craPending under
 * the filing ID and SIN. CancelCRATDD, called from another thread with the same request and SIN,
 * can therefore end the wait. GetCRATDD's own cleanup reuses CancelCRATDD to unregister its
 * source.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Results;

using BRINEMEX.Utilities;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Online;

using System.Collections;
using FilingWrapperLibrary;
using System.Threading;
using System.Threading.Tasks;

namespace ServiceProvider.LOCAL
{
    [Export(typeof(IOnlineProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class FilingProvider : IOnlineProvider
    {
        /// <summary>
        /// Maps the key FilingID + "-" + SIN to the cancellation source of the GetCRATDD call in
        /// progress for it. Every read and write happens under a lock on the dictionary itself.
        /// </summary>
        private readonly Dictionary<string, CancellationTokenSource> craPending = new Dictionary<string, CancellationTokenSource>();

        /// <summary>
        /// The settings are the submission's globals (with the user's e-file settings for EFile);
        /// the e-file buffers travel in the return data.
        /// </summary>
        public IFilingResult ElectronicSubmission(IDataRequest request, FilingType type, ITaxService service, IReturnData data, IEnumerable<IGlobalValue> settings, IEnumerable<OnlineOption> options)
        {
            IFilingResult result = null;

            //Currently only T1 is implemented
            switch (request.TaxType)
            {
                case TaxTypeEnum.T1:

                    // One input object, built from the settings and the return data, serves all
                    // three T1 filing types.
                    var filingInputT1 = new xFilingInput { Globals = settings.CopyGlobalValues(), ReturnData = data.CopyResultData() };

                    switch (type)
                    {
                        case FilingType.NetFile:
                            result = FilingWrapperLibrary.ElectronicFiling.SubmitT1NetFile(request.TaxYear, service.Jurisdiction, service.Name, filingInputT1, options);
                            break;
                        case FilingType.EFile:
                            result = FilingWrapperLibrary.ElectronicFiling.SubmitT1EFile(request.TaxYear, service.Jurisdiction, service.Name, filingInputT1, options);
                            break;
                        case FilingType.CRATransmitRq:
                            result = FilingWrapperLibrary.ElectronicFiling.RQRequestFENVALIN(request.TaxYear, service.Jurisdiction, service.Name, filingInputT1, options);
                            break;
                        // Any other filing type for T1 throws NotImplementedException, as does
                        // every tax type other than T1 below.
                        default:
                            throw new System.NotImplementedException();
                    }

                    break;
                case TaxTypeEnum.Donations:
                    throw new System.NotImplementedException();
                case TaxTypeEnum.Estimation:
                    throw new System.NotImplementedException();
                case TaxTypeEnum.TaxTips:
                    throw new System.NotImplementedException();
                default:
                    throw new System.NotImplementedException();
            }

            return result;
        }

        public string AgreementCRA(FilingType type, LanguageEnum lang)
        {
            return FilingWrapperLibrary.ServiceHelper.CRATerms(type, lang);
        }

        public string GetCRATDD(IDataRequest request, string sin, bool isPro)
        {
            // Any language other than English is sent as 'F'.
            char lang = request.Language == LanguageEnum.English ? 'E' : 'F';
            bool testMode = ConfigValues.Instance.EfileTestMode;
            int year = request.TaxYear;

            string craXml = null;

            var cts = new CancellationTokenSource();
            try
            {
                Task t = Task.Factory.StartNew(() =>
                {
                    craXml = FilingWrapperLibrary.CraTddWrapper.GetCraTddData(sin, lang, year, isPro);
                }, cts.Token);

                lock (craPending)
                {
                    // Add throws ArgumentException if a download for the same filing ID and SIN is
                    // already registered. In that case the finally block finds the other call's
                    // source under the key and only disposes this one.
                    craPending.Add(request.FilingID + "-" + sin, cts);
                }

                // Waits with no time limit. If CancelCRATDD cancels this source, Wait throws
                // OperationCanceledException, and a failure inside the download surfaces as an
                // AggregateException.
                t.Wait(cts.Token);
            }
            finally
            {
                lock (craPending)
                {
                    CancellationTokenSource registeredCts;
                    // If this call's source is still registered, CancelCRATDD removes, cancels and
                    // disposes it. The lock is re-entrant, so calling it while holding craPending
                    // does not block. Otherwise the source was already removed by CancelCRATDD or
                    // never added, and only disposal remains; disposing a source twice is allowed.
                    if (craPending.TryGetValue(request.FilingID + "-" + sin, out registeredCts) && registeredCts == cts)
                    {
                        CancelCRATDD(request, sin);
                    }
                    else
                    {
                        cts.Dispose();
                    }
                }
            }

            return craXml;
        }

        public void CancelCRATDD(IDataRequest request, string sin)
        {
            lock (craPending)
            {
                string key = request.FilingID + "-" + sin;

                // Unknown keys are ignored, so cancelling a download that has already finished, or
                // was never registered, does nothing.
                if (craPending.ContainsKey(key))
                {
                    CancellationTokenSource cts = craPending[key];
                    cts.Cancel();
                    craPending.Remove(key);
                    cts.Dispose();
                }
            }
        }

        public string GetCRATDDRequestUrl(IDataRequest request, string sin)
        {
            char lang = request.Language == LanguageEnum.English ? 'E' : 'F';
            int year = request.TaxYear;
            // The URL is always requested for the non-professional case.
            bool isPro = false;

            return FilingWrapperLibrary.CraTddWrapper.GetCraTddUrl(sin, lang, year, isPro);
        }

        public string GetCRATDDResponseData(IDataRequest request, string token, string sin)
        {
            bool testMode = ConfigValues.Instance.EfileTestMode;
            bool isPro = false;

            return FilingWrapperLibrary.CraTddWrapper.GetCraTddResponse(token, sin, isPro);
        }

        /// <summary>
        /// The local provider has no online services of its own; nothing in the library calls
        /// these two.
        /// </summary>
        public string GetResponseFrom(TaxTypeEnum type, short year, LanguageEnum lang, string url, bool efiletestmode) => throw new System.NotSupportedException();

        public IServiceResponse GetServiceResponse(TaxTypeEnum type, short year, LanguageEnum lang, string serviceName, IEnumerable<IGlobalValue> settings) => throw new System.NotSupportedException();
    }
}
