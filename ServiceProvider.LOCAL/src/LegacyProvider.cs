/*
 * Exposes the legacy conversion library for help search, carrying a previous year's file forward,
 * opening last year's file, and turning CRA or MRQ XML into structure data. Help search and the
 * three file conversions each run while holding one static lock, so only one of them executes at a
 * time across every instance. The XML conversions and the two import methods take no lock.
 * Carry-forward and open-last-year work through two temporary files in the configured temp folder,
 * which are deleted once the conversion returns.
 */
using BRINEMEX.Infrastructure;
using System.ComponentModel.Composition;

using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading;

namespace ServiceProvider.LOCAL
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ILegacyProvider))]
    [Export(typeof(IConversionProvider))]
    public class LegacyProvider : ILegacyProvider, IConversionProvider
    {
        // I don't believe the legacy flat file is thread-safe... hence the lock
        // even though some functions may SameInstance, I'm not comfortable making
        // that switch yet...

        private static readonly Object _FlatLock = new Object();

        /// <summary>
        /// Timeout.Infinite makes Monitor.TryEnter wait until the lock is free and then return
        /// true. The TimeoutException branches are reached only if this value is changed to a
        /// finite number of milliseconds.
        /// </summary>
        private const Int32 timeout = Timeout.Infinite; // Infinate timeout

        public string SearchHelp(string stringToFind)
        {
            string result = null;

            if (Monitor.TryEnter(LegacyProvider._FlatLock, timeout))
            {
                try
                {
                    result = ConvWrapperLibrary.LegacyHelp.SearchHelp(stringToFind);
                }
                finally
                {
                    // Releasing in finally frees the lock even when the help search throws, so
                    // later callers do not block forever.
                    Monitor.Exit(LegacyProvider._FlatLock);
                }
            }
            else
            {
                throw new System.TimeoutException();
            }

            return result;
        }

        public IFilingData CarryForward(TaxTypeEnum taxType, short taxYear, string oldFileName, string oldPassword = null)
        {
            string taxDataCacheFile = System.IO.Path.Combine(ConfigValues.Instance.TempPath, System.IO.Path.GetRandomFileName() + "-cache.cftmp");
            string forwardFile = System.IO.Path.Combine(ConfigValues.Instance.TempPath, System.IO.Path.GetRandomFileName() + "-forward.cftmp");
            IFilingData filingData = null;

            if (Monitor.TryEnter(LegacyProvider._FlatLock, timeout))
            {
                try
                {
                    filingData = ConvWrapperLibrary.Conversion.CarryForward(taxType, taxYear 
                                                                            , oldFileName, taxDataCacheFile, forwardFile 
                                                                            , oldPassword);

                    // File.Delete does not throw when a file does not exist, so these calls
                    // succeed even if the conversion never created one.
                    System.IO.File.Delete(taxDataCacheFile);
                    System.IO.File.Delete(forwardFile);
                }
                finally
                {
                    Monitor.Exit(LegacyProvider._FlatLock);
                }
            }
            else
            {
                throw new System.TimeoutException();
            }

            return filingData;
        }

        public IFilingData OpenLastYearFile(TaxTypeEnum taxType, short taxYear, string oldFileName, string oldPassword = null)
        {
            string taxDataCacheFile = System.IO.Path.Combine(ConfigValues.Instance.TempPath, System.IO.Path.GetRandomFileName() + "-cache.lgtmp");
            string forwardFile = System.IO.Path.Combine(ConfigValues.Instance.TempPath, System.IO.Path.GetRandomFileName() + "-forward.lgtmp");
            IFilingData filingData = null;

            if (Monitor.TryEnter(LegacyProvider._FlatLock, timeout))
            {
                try
                {
                    filingData = ConvWrapperLibrary.Conversion.OpenLastYearFile(taxType, taxYear, oldFileName,
                                                                                taxDataCacheFile, forwardFile,
                                                                                oldPassword);

                    System.IO.File.Delete(taxDataCacheFile);
                    System.IO.File.Delete(forwardFile);
                }
                finally
                {
                    Monitor.Exit(LegacyProvider._FlatLock);
                }
            }
            else
            {
                throw new System.TimeoutException();
            }

            return filingData;
        }

        public IFilingData CarryForwardTT(TaxTypeEnum taxType, short taxYear, string oldFileName, string newFileName, char cLang, int famIndx, string oldPassword = null)
        {
            IFilingData filingData = null;

            if (Monitor.TryEnter(LegacyProvider._FlatLock, timeout))
            {
                try
                {
                    // The caller names the output file here, so no temporary files are created or
                    // deleted.
                    filingData = ConvWrapperLibrary.Conversion.CarryForwardTT(taxType, taxYear, oldFileName, newFileName, cLang, famIndx, oldPassword);
                }
                finally
                {
                    Monitor.Exit(LegacyProvider._FlatLock);
                }
            }
            else
            {
                throw new System.TimeoutException();
            }

            return filingData;
        }

        public IEnumerable<IStructureData> GetStructureDataFromCraTDD(IDataRequest request, string craXml)
        {
            // returns null if the string passed in is null or empty
            if (string.IsNullOrEmpty(craXml))
                return null;

            // Conversion takes two steps. The CRA XML first becomes a WIGL buffer, which is then
            // parsed into structure data for the request's tax type, year and applicant.
            string wiglBuffer = ConvWrapperLibrary.TddConverter.ConvertCraToWigl(craXml);

            // returns null if the string is null or empty or invalid
            if (string.IsNullOrEmpty(wiglBuffer))
                return null;

            // ToArray runs the conversion now, so the caller gets a finished array rather than a
            // deferred sequence.
            return ConvWrapperLibrary.TddConverter.ConvertWiglToStructureData(request.TaxType, request.TaxYear, request.ApplicantID, wiglBuffer).ToArray();
        }

        public IEnumerable<IStructureData> GetStructureDataFromMrqFENVALIN(IDataRequest request, string mrqXml)
        {
            // returns null if the string passed in is null or empty
            if (string.IsNullOrEmpty(mrqXml))
                return null;

            // Same two steps as the CRA path, starting from MRQ XML.
            string wiglBuffer = ConvWrapperLibrary.TddConverter.ConvertMrqToWigl(mrqXml);

            // returns null if the string is null or empty or invalid
            if (string.IsNullOrEmpty(wiglBuffer))
                return null;

            return ConvWrapperLibrary.TddConverter.ConvertWiglToStructureData(request.TaxType, request.TaxYear, request.ApplicantID, wiglBuffer).ToArray();
        }

        /// <summary>
        /// The legacy provider imports no partial data: both give the empty result that means
        /// nothing was imported (its CRA and MRQ conversions are the calls above).
        /// </summary>
        public IEnumerable<IStructureData> ImportPartialDataFromText(IDataRequest request, string sourceName, string text) => Enumerable.Empty<IStructureData>();

        public IEnumerable<IStructureData> ImportPartialData(IDataRequest request, string sourceName, string content, IEnumerable<IGlobalValue> parameters) => Enumerable.Empty<IStructureData>();

        public IEnumerable<IStructureData> ExtractMessagesFromMrqFENVALIN(IDataRequest request, string mrqXml)
        {
            // Unlike the two conversions above, the XML is passed straight through with no empty
            // check.
            return ConvWrapperLibrary.TddConverter.ExtractMessagesFromMrqFENVALIN(request.TaxType, request.TaxYear, request.Language, mrqXml);
        }
    }
}
