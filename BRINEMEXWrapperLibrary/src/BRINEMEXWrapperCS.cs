/*
 * Loads an exchange file through the provider named "[BRINEMEX-WIN]", imports it and returns an
 * xFiling copy of the result; CloseFile later unloads the same file when given the FilingID that
 * LoadFile returned. The static helpers parse text for a named source into a temporary provider
 * and run a converter or a healer on it. The converter comes from the factory the service locator
 * holds under that same name. Each helper unloads the providers it parsed before returning. The
 * constructor writes the tax type and year into ConfigValues.Instance, which the rest of the
 * library reads, and checks that a library for them is installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Utilities.Parsers;
using BRINEMEXWrapperLibrary.Configuration;
using BRINEMEXWrapperLibrary.Extensions;
using BRINEMEXWrapperLibrary.Healers;

namespace BRINEMEXWrapperLibrary
{
    public class BRINEMEXWrapperCS
    {

        /// <summary>
        /// This method is for BRINEMEX-WIN
        /// </summary>
        /// <param name="filePath">Path + Name of EFILE conversion file to open</param>
        /// <param name="pwd">password to open the EFILE (Can be empty string if is no password)</param>
        /// <returns></returns>
        public xFiling LoadFile(string filePath, string pwd)
        {
            // Stays null when no provider loads, no importer is found or the import yields
            // nothing, so callers must check for null.
            xFiling xFilingData = null;

            try
            {
                IFileProviderEx fileProvider = null;
                // CloseFile also passes Guid.Empty as the first argument to GetProvider, so load
                // and close use the same import ID.
                Guid importID = Guid.Empty;

                var securePWD = StringFunc.SecureFrom(pwd);

                IFilingData filingData = null;

                // Windows will use the 1st Provider it finds for [BRINEMEX-WIN] because there's only one

                fileProvider = ConversionCore.LoadFileExact("[BRINEMEX-WIN]", importID, filePath, securePWD);

                if(fileProvider != null)
                {
                    // Each step hangs on the previous one: the importer is chosen for the loaded
                    // provider, and a fresh import context is built from that same provider.
                    IExternalImporter importer = ConversionCore.GetImporter(fileProvider);

                    if(importer != null)
                    {
                        IImportContext context = ConversionCore.SetupNewImportContext(fileProvider);

                        filingData = importer.Import(fileProvider, context);

                        if(filingData != null)
                        {
                            // The imported data is copied into an xFiling, which is what callers
                            // receive.
                            xFilingData = DomainPort.CopyFilingData(filingData);
                            // CloseFile finds the loaded file by its provider's ID, so that is the
                            // filing ID handed back (the data source answers with the file's own).
                            xFilingData.FilingID = fileProvider.ID;
                        }
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
            return xFilingData;
        }

        /// <summary>
        /// This method is for BRINEMEX-WIN
        /// Method to close an imported file
        /// </summary>
        /// <param name="sFilingID">Filing ID</param>
        public void CloseFile(string sFilingID)
        {
            try
            {
                // A null or non-GUID string makes the Guid constructor throw; that, and any
                // failure to find or unload the provider, ends in the empty catch, so the call
                // returns without error.
                ConversionCore.UnloadFile(ConversionCore.GetProvider(Guid.Empty, new Guid(sFilingID)));
            }
            catch(Exception)
            {

            }
        }


        public static IEnumerable<IBinaryRecord> ParseKeywordsExact(string sourceName, string text,
            IConversionContext context)
        {
            // Like every entry point, this needs the start-up done.
            Initializer.ThrowIfIncomplete();

            var records = new List<IBinaryRecord>();

            // A new GUID for every call gives each parse its own provider, so concurrent calls
            // don't share a loaded file.
            var provider = ConversionCore.ParseExact(sourceName, Guid.NewGuid(), text, null);

            if(provider != null)
            {
                // The factory is resolved under the name sourceName, so a source is only converted
                // if a factory was registered under exactly that name.
                var factory = ServiceLocator.Current.GetInstance<IDataConverterFactory>(sourceName);

                if(factory != null)
                {
                    // This writes into the caller's context, and the formatter entry stays there
                    // after the call returns.
                    context["ITaxDataFieldFormatter"] = new CRAFieldUnformatter();

                    var converter = factory.GetConverter<IFileProviderEx, IEnumerable<IBinaryRecord>>(context);

                    if(converter != null)
                    {
                        // When the factory or converter is missing, the empty list is returned
                        // rather than null.
                        records.AddRange(converter.Convert(provider, Null.As<IEnumerable<IBinaryRecord>>(), context));
                    }
                }
            }

            ConversionCore.UnloadFile(provider);

            return records;
        }

        public static string GetRawValue(string sourceName, string input, IConversionContext context)
        {
            // Like every entry point, this needs the start-up done.
            Initializer.ThrowIfIncomplete();

            string result = null;

            IFileProviderEx provider = ConversionCore.ParseExact(sourceName, Guid.NewGuid(), input, null);

            if(provider != null)
            {
                IDataConverterFactory factory = ServiceLocator.Current.GetInstance<IDataConverterFactory>(sourceName);

                if(factory != null)
                {
                    context["ITaxDataFieldFormatter"] = new CRAFieldUnformatter();
                    var converter = factory.GetConverter<IFileProviderEx, string>(context);

                    // A missing converter leaves the result null.
                    result = converter?.Convert(provider, Null.As<string>(), context);
                }
            }

            ConversionCore.UnloadFile(provider);

            return result;
        }

        public static bool PrepareBuffer(string sourceName, ref string text, int maxSize, IConversionContext context)
        {
            // Like every entry point, this needs the start-up done.
            Initializer.ThrowIfIncomplete();

            // Never changed, so the method returns true whenever it doesn't throw; success is seen
            // through whether text was replaced.
            bool result = true;

            IDataHealerContext healContext = DataHealerFactory.SetupContext(context);
            IDataHealer<IFileProviderEx> healer = DataHealerFactory.CreateFileHealer(sourceName, healContext);

            // With no healer, or a healer without rules, nothing is parsed and text stays as
            // given.
            if(healer != null && healer.Rules.Any())
            {
                IFileProviderEx prototype = null;
                List<IFileProviderEx> healedFiles = new List<IFileProviderEx>();
                try
                {
                    prototype = ConversionCore.ParseExact(sourceName, Guid.NewGuid(), text, null);
                    if(prototype != null)
                    {
                        // use the healer to generate healed versions of the file
                        healedFiles.AddRange(healer.Heal(prototype, healContext));

                        // Takes the first healed file, in the order Heal returned them, that is a
                        // different file from the prototype but has the same tax type, year and
                        // source identifier. Any preference among candidates therefore comes from
                        // the healer's ordering.
                        IFileProviderEx shortestVersion = healedFiles.Where(f =>
                                f.ID != prototype.ID
                                && f.TaxType == prototype.TaxType
                                && f.TaxYear == prototype.TaxYear
                                && f.SourceIdentifier == prototype.SourceIdentifier)
                            .FirstOrDefault();

                        if(shortestVersion != null)
                        {
                            // The chosen file is serialized back with the same source name, so the
                            // caller gets text in the format it passed in.
                            text = shortestVersion.SerializeToString(sourceName);
                        }
                    }
                }
                catch(Exception)
                {
                    throw;
                }
                finally
                {
                    // Runs whether healing succeeds or throws. It unloads the prototype and every
                    // healed file, including those not chosen, after the text has been copied out
                    // as a string. If parsing failed, prototype is still null here.
                    ConversionCore.UnloadFile(prototype);
                    // clean up excess files
                    healedFiles.ForEach(f => ConversionCore.UnloadFile(f));
                }
            }

            return result;
        }

        #region constructors

        /// <summary>
        /// Passes tax mode 1, which is cast to TaxTypeEnum like any other mode.
        /// </summary>
        public BRINEMEXWrapperCS(int yearYYYY)
            : this(1, yearYYYY)
        {
        }

        public BRINEMEXWrapperCS(int taxMode, int yearYYYY)
        {
            // Make sure the configuration is initialized
            Initializer.ThrowIfIncomplete();

            // Access the configuration's instance
            var config = ConfigValues.Instance;
            // The cast does no range check, so any integer becomes a TaxTypeEnum value. The values
            // go into the shared configuration object, not into this wrapper.
            config.TaxType = (TaxTypeEnum)taxMode;
            // A year outside the Int16 range, such as 40000, throws OverflowException here, before
            // the try, so it reaches the caller.
            config.TaxYear = Convert.ToInt16(yearYYYY);

            // Only the library-not-found error leaves the constructor. Any other exception from
            // resolving the provider or checking resources is swallowed, and construction then
            // succeeds.
            try
            {
                // The existance of a fully qualified keyword list proves the existance of a proper installation
                if(!ServiceLocator.Current.GetInstance<ILibraryProvider>().HasResources(config.TaxType, config.TaxYear, config.Version))
                {
                    throw new ConversionException(ConversionErrorCode.API_UFXWIN_Library_not_found);
                }
            }
            catch(ConversionException ex) when(ex.ErrorCode == ConversionErrorCode.API_UFXWIN_Library_not_found)
            {
                throw;
            }
            catch(Exception)
            {
            }
        }

        #endregion
    }
}
