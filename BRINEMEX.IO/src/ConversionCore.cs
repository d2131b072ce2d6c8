/*
 * Turns files, streams or text into file providers and finds the importers, partial importers and
 * carry-forward engines that can handle them. Each load offers the input to a list of provider
 * prototypes resolved lazily from the service locator; the first one that returns a provider wins,
 * and that provider is added to the shared file controller until UnloadFile removes it.
 * Registration helpers build factories from configuration and pass their prototypes and importers
 * to a caller-supplied delegate. Import contexts, keyword dictionaries and structure lists are
 * derived from tax type and year. TRACE-only helpers log each step.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Linq;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Configuration;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Configuration;
using BRINEMEX.IO.Extensions;
using BRINEMEX.IO.Tools;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords;
using BRINEMEX.Keywords.Dictionary;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Keywords.TXT;
using BRINEMEX.Utilities;


namespace BRINEMEX.IO
{
    public static class ConversionCore
    {
        /// <summary>
        /// Resolves one service from the locator. Any exception from the locator is swallowed and
        /// null is returned, so callers of FileControllerEx.Value must cope with a null controller
        /// rather than a thrown error.
        /// </summary>
        private static TService ResolveService<TService>() where TService : class
        {
            try
            {
                return ServiceLocator.Current.GetInstance<TService>();
            }
            catch
            {
                return default(TService);
            }
        }

        #region PUBLIC API

        /// <summary>
        /// Every lazy member below resolves on first use and then keeps that instance or list for
        /// the life of the process. Services registered after the first access are not picked up.
        /// </summary>
        private static Lazy<IFileControllerEx> FileControllerEx { get; } =
          new Lazy<IFileControllerEx>(() => ResolveService<IFileControllerEx>());

        /// <summary>
        /// Ordered list of provider prototypes used by LoadFile and LoadFromStream. An
        /// UnknownFileProvider is always placed first, so it gets the first chance to claim any
        /// input before the registered providers are tried in locator order.
        /// </summary>
        private static Lazy<List<IFileProviderEx>> FileProviderPrototypes { get; } =
          new Lazy<List<IFileProviderEx>>(() =>
          {
              var prototypes =
                new List<IFileProviderEx>() { new BRINEMEX.IO.Conversions.UnknownFileProvider("[?!]") };
              prototypes.AddRange(ServiceLocator.Current.GetAllInstances<IFileProviderEx>());

              prototypes.ForEach(x => TraceVerboseMessage($"Data source: {x.SourceIdentifier}"));

              return prototypes;
          });

        /// <summary>
        /// Full importers, searched in order by GetImporter. The first one whose IsSupported
        /// accepts a provider is returned.
        /// </summary>
        private static Lazy<List<IExternalImporter>> Importers { get; } =
          new Lazy<List<IExternalImporter>>(() =>
          {
              var importers = new List<IExternalImporter>(ServiceLocator.Current.GetAllInstances<IExternalImporter>());

              importers.ForEach(x => TraceVerboseMessage($"Importer: {x.Name}"));

              return importers;
          });

        /// <summary>
        /// Partial importers, searched by GetPartialImporter by support and by
        /// GetPartialImporterExact by name.
        /// </summary>
        private static Lazy<List<IPartialImporter>> PartialImporters { get; } =
          new Lazy<List<IPartialImporter>>(() =>
          {
              var importers = new List<IPartialImporter>(ServiceLocator.Current.GetAllInstances<IPartialImporter>());

              importers.ForEach(x => TraceVerboseMessage($"Partial: {x.Name}"));

              return importers;
          });

        /// <summary>
        /// Carry-forward engines, searched by GetCarryForwardEngine. RegisterFactory adds a factory
        /// here only when the factory itself implements ICarryForwardProvider.
        /// </summary>
        private static Lazy<List<ICarryForwardProvider>> CarryForwardProviders { get; } =
          new Lazy<List<ICarryForwardProvider>>(() =>
          {
              var providers = new List<ICarryForwardProvider>(ServiceLocator.Current.GetAllInstances<ICarryForwardProvider>());

              providers.ForEach(x => TraceVerboseMessage($"cf: {x.Name}"));

              return providers;
          });

        /// <summary>
        /// Looks up a loaded provider by ID and hides it from other users. A provider owned by a
        /// different userID comes back as null, exactly as if it were not loaded.
        /// </summary>
        public static IFileProviderEx GetProvider(Guid userID, Guid providerID)
        {
            var provider = FileControllerEx.Value.GetProvider(providerID);
            if (provider != null && provider.UserID != userID)
            {
                provider = null;
            }
            return provider;
        }

        /// <summary>
        /// Offers the file to each prototype in order and stops at the first non-null result. An
        /// exception from a prototype is not caught here and propagates to the caller, unlike
        /// LoadFromStream.
        /// </summary>
        public static IFileProviderEx LoadFile(Guid userID, string filePath, SecureString spwd = null)
        {
            IFileProviderEx result = null;

            TraceEnterMethod("LoadFile()");
            TraceLoadingFile(filePath, spwd);

            using (var e = FileProviderPrototypes.Value.GetEnumerator())
            {
                // Checking result before MoveNext stops the loop as soon as one prototype accepts
                // the file. With prototypes [unknown, A, B], if A accepts, B is never asked.
                while (result == null && e.MoveNext())
                {
                    TraceVerboseMessage("{0}:LoadFile()", e.Current.SourceIdentifier);
                    result = e.Current.LoadFile(userID, filePath, spwd);
                }
            }

            // Null after every prototype has declined means no source recognised the file.
            if (result == null)
            {
                throw new ConversionException(ConversionErrorCode.FileTypeNotSupported);
            }

            TraceLoadedFile(result, filePath);
            // The provider must be added to the controller before it is returned, so later
            // GetProvider calls with its ID can find it.
            FileControllerEx.Value.AddProvider(result);
            TraceLeaveMethod("LoadFile()");

            return result;
        }

        /// <summary>
        /// Loads a file with the provider whose SourceIdentifier equals sourceName, ignoring case.
        /// A fresh UnknownFileProvider is still tried first, and its result wins whenever it is
        /// non-null.
        /// </summary>
        public static IFileProviderEx LoadFileExact(string sourceName, Guid userID, string filePath, SecureString spwd = null)
        {
            TraceEnterMethod($"{sourceName}::LoadFileExact()");
            TraceLoadingFile(filePath, spwd);

            var unknown = new BRINEMEX.IO.Conversions.UnknownFileProvider();
            var match = FileProviderPrototypes.Value.FirstOrDefault(x => x.SourceIdentifier.Equals(sourceName, StringComparison.InvariantCultureIgnoreCase));

            // With sourceName "abc" and no prototype named like that, match is null. If the
            // unknown provider also returns null, result is null and the exception below is
            // thrown.
            var result = unknown.LoadFile(userID, filePath, spwd) ?? (match == null ? null : match.LoadFile(userID, filePath, spwd));

            if (result == null)
            {
                throw new ConversionException(ConversionErrorCode.FileTypeNotSupported);
            }

            TraceLoadedFile(result, filePath);
            FileControllerEx.Value.AddProvider(result);
            TraceLeaveMethod($"{sourceName}::LoadFileExact()");

            return result;
        }

        /// <summary>
        /// Same first-match loop as LoadFile, but over a stream. An exception thrown by one
        /// prototype is written to Trace and treated as a refusal, so the next prototype still gets
        /// its turn.
        /// </summary>
        public static IFileProviderEx LoadFromStream(Guid userID, Stream sourceStream, SecureString spwd = null)
        {
            TraceLoadingStream(sourceStream);

            IFileProviderEx result = null;

            using (var e = FileProviderPrototypes.Value.GetEnumerator())
            {
                while (result == null && e.MoveNext())
                {
                    try
                    {
                        Trace.WriteLine($"{e.Current.SourceIdentifier}:LoadFromStream()");

                        result = e.Current.LoadFromStream(userID, sourceStream, spwd);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.ToString());

                        // Clearing result keeps the loop going after a prototype throws.
                        result = null;
                    }
                }
            }

            if (result == null)
            {
                throw new ConversionException(ConversionErrorCode.FileTypeNotSupported);
            }

            TraceLoadedStream(result);
            FileControllerEx.Value.AddProvider(result);

            return result;
        }

        /// <summary>
        /// Stream form of LoadFileExact. A null stream skips loading entirely and returns null
        /// without throwing, while a stream that nobody accepts throws FileNotLoaded rather than
        /// FileTypeNotSupported.
        /// </summary>
        public static IFileProviderEx LoadFromStreamExact(string sourceName, Guid userId, Stream sourceStream, SecureString spwd = null)
        {
            TraceEnterMethod($"{sourceName}::LoadFromStreamExact");

            IFileProviderEx result = null;

            if (sourceStream != null)
            {
                TraceLoadingStream(sourceStream);

                // Rewinds the caller's stream so the provider reads from the start, even if the
                // caller had already read from it.
                sourceStream.Position = 0;

                var unknown = new BRINEMEX.IO.Conversions.UnknownFileProvider();
                var match = FileProviderPrototypes.Value.FirstOrDefault(x => x.SourceIdentifier.Equals(sourceName, StringComparison.InvariantCultureIgnoreCase));

                // As in LoadFileExact, a non-null result from the unknown provider takes
                // precedence over the named match.
                result = unknown.LoadFromStream(userId, sourceStream, spwd) ?? (match == null ? null : match.LoadFromStream(userId, sourceStream, spwd));

                if (result == null)
                {
                    throw new ConversionException(ConversionErrorCode.FileNotLoaded);
                }

                // Rewinds the provider's own stream after loading, so later readers of
                // UnderlyingStream start at offset 0.
                result.UnderlyingStream.Position = 0;

                TraceLoadedStream(result);
                FileControllerEx.Value.AddProvider(result);
            }

            TraceLeaveMethod($"{sourceName}::LoadFromStreamExact");

            return result;
        }

        /// <summary>
        /// Parses text with the named source by wrapping it in a stream and calling
        /// LoadFromStreamExact. Null or empty text returns null without loading anything; trace
        /// calls on a null provider log nothing.
        /// </summary>
        public static IFileProviderEx ParseExact(string sourceName, Guid userID, string text, SecureString spwd = null)
        {
            TraceEnterMethod($"{sourceName}::ParseExact()");

            IFileProviderEx provider = null;

            if (!string.IsNullOrEmpty(text))
            {
                //guard against a caller passing in a file path that would otherwise appear to 
                //load without actually loading a hydrated file
                if (PathSanitizer.IsLikelyFilePath(text))
                {
                    // Text that looks like a path is rejected with FileNotLoaded instead of being
                    // parsed as content.
                    TraceVerboseMessage("Text to parse is a path. Files should be loaded using LoadFileExact() instead.");
                    throw new ConversionException(ConversionErrorCode.FileNotLoaded);
                }

                if (provider == null)
                {
                    Stream stream = null;

                    try
                    {
                        // Text that PortableFile.Deserialize accepts is read through a
                        // PortableFileStream. Any other text becomes a MemoryStream of its UTF-8
                        // bytes, so "abc" turns into a three-byte stream.
                        var pf = PortableFile.Deserialize(text);

                        if (pf != null)
                        {
                            stream = new PortableFileStream(pf);
                        }
                        else
                        {
                            stream = new MemoryStream(Encoding.UTF8.GetBytes(text));
                        }

                        // LoadFromStreamExact rewinds the stream, registers the provider, and
                        // throws if no source accepts it.
                        provider = LoadFromStreamExact(sourceName, userID, stream, spwd);
                    }
                    finally
                    {
                        // The stream is disposed only when loading failed or threw. On success it
                        // is left open because it was handed to LoadFromStreamExact for the
                        // returned provider.
                        if (provider == null)
                        {
                            stream?.Dispose();
                        }
                    }
                }
            }

            TraceLoadedStream(provider);
            TraceLeaveMethod($"{sourceName}::ParseExact()");

            return provider;
        }

        /// <summary>
        /// Removes a provider from the controller by its ID. A null provider is ignored.
        /// </summary>
        public static void UnloadFile(IFileProviderEx fileProvider)
        {
            if (fileProvider != null)
            {
                TraceUnloadedFile(fileProvider);
                FileControllerEx.Value.RemoveProvider(fileProvider.ID);
            }
        }

        /// <summary>
        /// Returns the first full importer whose IsSupported accepts the provider, or null when the
        /// provider is null or no importer matches.
        /// </summary>
        public static IExternalImporter GetImporter(IFileProviderEx provider)
        {
            var importer = provider == null ? null : Importers.Value.FirstOrDefault(x => x.IsSupported(provider));

            TraceFoundImporter(provider, importer);

            return importer;
        }

        /// <summary>
        /// Same lookup as GetImporter, but over the partial importers.
        /// </summary>
        public static IPartialImporter GetPartialImporter(IFileProviderEx provider)
        {
            var importer = provider == null ? null : PartialImporters.Value.FirstOrDefault(x => x.IsSupported(provider));

            TraceFoundImporter(provider, importer);

            return importer;
        }

        /// <summary>
        /// Name match here is case-sensitive (InvariantCulture), unlike the case-insensitive source
        /// match used when loading.
        /// </summary>
        public static IPartialImporter GetPartialImporterExact(string sourceName)
        {
            return PartialImporters.Value.FirstOrDefault(i => i.Name.Equals(sourceName, StringComparison.InvariantCulture));
        }

        /// <summary>
        /// Runs the matching partial importer with a fresh import context. It returns an empty
        /// list, never null, when the provider is null or no partial importer supports it.
        /// </summary>
        public static IEnumerable<IStructureData> DoPartialImport(IFileProviderEx provider)
        {
            var result = new List<IStructureData>();

            if (provider != null)
            {
                var importer = GetPartialImporter(provider);

                if (importer != null)
                {
                    var context = SetupNewImportContext(provider);

                    result.AddRange(importer.Import(provider, context));
                }
            }

            return result;
        }

        /// <summary>
        /// First carry-forward engine whose IsSupported accepts the provider, or null.
        /// </summary>
        public static ICarryForwardProvider GetCarryForwardEngine(IFileProviderEx provider)
        {
            var result = provider == null ? null : CarryForwardProviders.Value.FirstOrDefault(x => x.IsSupported(provider));
            TraceFoundCF(provider, result);
            return result;
        }

        /// <summary>
        /// Builds a context from the provider's user, tax type and year. Only these three fields
        /// are copied into the request, so applicant, plan and language are whatever a new
        /// DataRequest holds. Stream encoding and the provider's SourceIdentifier are then added on
        /// top.
        /// </summary>
        public static IImportContext SetupNewImportContext(IFileProviderEx provider)
        {
            var context = SetupNewImportContext(new BRINEMEX.Infrastructure.DataRequest
            {
                UserID = provider.UserID,
                TaxType = provider.TaxType,
                TaxYear = provider.TaxYear,
            });
            context.StreamEncoding = provider.UnderlyingStreamEncoding;
            context.GlobalValues["SourceIdentifier"] = provider.SourceIdentifier;
            return context;
        }

        /// <summary>
        /// Copies user, tax type and year into a new ImportContext. Applicant, plan and language go
        /// into GlobalValues under fixed keys, which is where later code must read them back.
        /// </summary>
        public static IImportContext SetupNewImportContext(IDataRequest request)
        {
            var context = new BRINEMEX.IO.Conversions.ImportContext()
            {
                UserID = request.UserID,
                TaxType = request.TaxType,
                TaxYear = request.TaxYear,
                GlobalValues =
                {
                    ["ApplicantID"] = request.ApplicantID,
                    ["PlanID"] = request.PlanID,
                    ["Language"] = request.Language
                }
            };
            return context;
        }

        /// <summary>
        /// Creates a factory from configuration. It returns null, without throwing, when the
        /// configured type does not implement TFactory. A constructor failure is rethrown as
        /// InvalidOperationException with the original as inner exception.
        /// </summary>
        public static TFactory InstantiateFactory<TFactory>(ConversionElement conversion) where TFactory : class
        {
            TFactory result = default(TFactory);

            if (typeof(TFactory).IsAssignableFrom(conversion.Type))
            {
                // Constructor arguments are Name, Param1 and Param2 up to the first null or empty
                // value. Name "x", Param1 "" and Param2 "y" gives just ["x"], so Activator picks a
                // one-argument constructor and Param2 is dropped.
                var parms = new[] { conversion.Name, conversion.Param1, conversion.Param2 }
                  .TakeWhile(x => !string.IsNullOrEmpty(x)).ToArray();

                try
                {
                    result = Activator.CreateInstance(conversion.Type, parms) as TFactory;
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException($"InstantiateFactory", ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Registers a factory's parts through the delegate under factory.Name. The file-provider
        /// prototype goes in as IFileProviderEx, and the importer goes in as TImport when the type
        /// check passes. If the factory also implements ICarryForwardProvider, it is registered as
        /// one too. A null delegate or a null factory, such as one InstantiateFactory rejected,
        /// does nothing.
        /// </summary>
        public static void RegisterFactory<TImport>(RegisterInstanceDelegate registerInstance, IImportFactory<TImport> factory) where TImport : class
        {
            if (registerInstance != null && factory != null)
            {
                var prototype = factory.GetFileProviderPrototype();
                if (prototype != null)
                {
                    registerInstance(typeof(IFileProviderEx), factory.Name, prototype);
                }

                var importer = factory.GetImporter();
                if (importer != null)
                {
                    if (typeof(TImport).IsAssignableFrom(typeof(IExternalImporter)) || typeof(TImport).IsAssignableFrom(typeof(IPartialImporter)))
                    {
                        registerInstance(typeof(TImport), factory.Name, importer);

                        var cf = factory as ICarryForwardProvider;
                        // The carry-forward registration sits inside the importer branch, so a
                        // factory without an importer is never registered as a carry-forward
                        // engine.
                        if (cf != null)
                        {
                            registerInstance(typeof(ICarryForwardProvider), factory.Name, cf);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers every full import, then every partial import, from a configuration section. A
        /// null section does nothing.
        /// </summary>
        public static void RegisterConversions(RegisterInstanceDelegate registerInstance, ConversionsSection section)
        {
            if (section != null)
            {
                // ToList builds all factories of one kind before any of them is registered. An
                // exception from InstantiateFactory therefore stops that kind before any of its
                // registrations happen.
                section.Imports.Select(x => InstantiateFactory<IExternalImportFactory>(x))
                  .ToList()
                  .ForEach(x => RegisterFactory<IExternalImporter>(registerInstance, x));

                section.PartialImports.Select(x => InstantiateFactory<IPartialImportFactory>(x))
                  .ToList()
                  .ForEach(x => RegisterFactory<IPartialImporter>(registerInstance, x));
            }
        }

        /// <summary>
        /// Converts a conversion context to an import context and resolves the keyword dictionary
        /// from it.
        /// </summary>
        public static IKeywordDictionary GetKeywordDictionary(IConversionContext context)
        {
            return GetKeywordDictionary(BRINEMEX.IO.Conversions.ConversionContext.ConvertToImportContext(context));
        }
        /// <summary>
        /// Reads tax type, year, version and language from the context and resolves through the
        /// typed overload.
        /// </summary>
        public static IKeywordDictionary GetKeywordDictionary(IImportContext context)
        {
            var type = context.TaxType;
            var year = context.TaxYear;
            var version = context.Version;
            var lang = context.GetLanguage();

            return GetKeywordDictionary(type, year, version, lang);
        }
        /// <summary>
        /// Picks the localized dictionary when a language is given and the global store has one.
        /// Otherwise it uses the global dictionary, and when no store exists it falls back to a
        /// null-object dictionary, so the result is never null. The version argument is not used in
        /// the lookup.
        /// </summary>
        public static IKeywordDictionary GetKeywordDictionary(TaxTypeEnum type, short year, string version = null, LanguageEnum? lang = null)
        {
            var globalDict = StoreFactory.GetStore(type, year)?.KeywordDictionary;
            IKeywordDictionary keyDictionary = null;
            // No language gives the global dictionary. A language with no store makes the
            // comparison null != true, which is true, so the global (null) is taken and the null
            // instance is returned below. A language whose local lookup succeeds keeps that local
            // dictionary.
            if (!lang.HasValue || globalDict?.TryGetLocalDictionary(lang.Value, out keyDictionary) != true)
            {
                keyDictionary = globalDict;
            }
            // GetValueOrDefault gives the enum's default value when lang is null.
            return keyDictionary ?? globalDict ?? KeywordDictionaryNull.GetNullInstance(TaxContext.Create(type, year, lang.GetValueOrDefault()));
        }

        /// <summary>
        /// Every GetAllStructure overload returns an empty sequence rather than null when no store
        /// exists for the type and year.
        /// </summary>
        public static IEnumerable<IStructureItem> GetAllStructure(IConversionContext context)
        {
            return GetAllStructure(BRINEMEX.IO.Conversions.ConversionContext.ConvertToImportContext(context)) ?? Enumerable.Empty<IStructureItem>();
        }
        public static IEnumerable<IStructureItem> GetAllStructure(IImportContext context)
        {
            var type = context.TaxType;
            var year = context.TaxYear;
            var version = context.Version;

            return GetAllStructure(type, year, version) ?? Enumerable.Empty<IStructureItem>();
        }
        public static IEnumerable<IStructureItem> GetAllStructure(TaxTypeEnum type, short year, string version = null)
        {
            return StoreFactory.GetStore(type, year)?.AllStructure ?? Enumerable.Empty<IStructureItem>();
        }

        #endregion

        #region INTERNAL-ONLY API

        /// <summary>
        /// Adds one import event to every plan of every applicant in the imported filing. The
        /// event's status is set from whether any data item under that plan had a non-empty value.
        /// A null filing does nothing.
        /// </summary>
        internal static void AppendImportEvent(xFiling imported, IExternalImporter importer, IImportContext context)
        {
          if (imported != null)
          {
            foreach (xApplicant applicant in imported.Applicants)
            {
              foreach (xPlan plan in applicant.Plans)
              {
                // A new event is built for each plan, so plans never share an event instance.
                ImportEvent ev = ImportEvent.FromImporter(importer, context);
                bool? hasImportMarkers = AppendImportNote(plan.Data, ev);

                ev.SetStatus(hasImportMarkers);

                if (plan.Events == null)
                {
                  plan.Events = new List<xEvent>();
                }
                plan.Events.Add(ev);
              }
            }
          }
        }

        /// <summary>
        /// Walks a data tree depth-first. Each item with at least one non-empty value gets a note
        /// built from the event, and the method returns true if any item at any depth got one. A
        /// parent with only empty values but a child valued "5" gets no note itself, yet the call
        /// still returns true.
        /// </summary>
        private static bool AppendImportNote(IEnumerable<xData> data, ImportEvent importEvent)
        {
            // NOTE: we return a non-nullable bool here because in most cases if we are building the data 
            // tree we also have to iterate it, and there's no need to ternerary over and over while unwinding
            // the recursive operation
            var result = false;

            if (data != null)
            {
                foreach (var d in data)
                {
                    if (d.Values != null)
                    {
                        if (d.Values.Any(x => !string.IsNullOrEmpty(x.Value)))
                        {
                            result = true;
                            if (d.Notes == null)
                            {
                                d.Notes = new List<xNote>();
                            }
                            d.Notes.Add(ImportNote.FromEvent(importEvent));
                        }
                    }

                    // The recursion runs for every item, even one that just received a note, so
                    // notes are added at every depth.
                    result |= AppendImportNote(d.Children, importEvent);
                }
            }

            return result;
        }

        #endregion

        #region TRACING HELPERS

        /// <summary>
        /// General trace source. Most helpers write here through TraceEvent.
        /// </summary>
        private static readonly TraceSource _TraceSource = new TraceSource("BRINEMEX.IO");
        /// <summary>
        /// Separate trace source for data dumps, so bulky record and tree output can be switched
        /// apart from ordinary step tracing.
        /// </summary>
        private static readonly TraceSource _DataTraceSource = new TraceSource("KeywordFactory");

        /// <summary>
        /// Every helper marked Conditional("TRACE") is dropped from callers built without TRACE,
        /// and the arguments at those call sites are not evaluated.
        /// </summary>
        [Conditional("TRACE")]
        private static void TraceEvent(TraceEventType traceEventType, Func<string> getMessage)
        {
            TraceEvent(_TraceSource, traceEventType, getMessage);
        }

        [Conditional("TRACE")]
        private static void TraceEvent(TraceSource trace, TraceEventType traceEventType, Func<string> getMessage)
        {
            if (trace?.Switch.ShouldTrace(traceEventType) == true)
            {
                var message = getMessage.Invoke() ?? string.Empty;
                trace.TraceEvent(traceEventType, System.Threading.Thread.CurrentThread.ManagedThreadId, message);
            }
        }


        /// <summary>
        /// Error codes are logged at Error level, except Success, which is Verbose. This writes
        /// straight to the source without a switch check and also echoes the code to Trace.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceException(ConversionErrorCode errorCode)
        {
            var message = errorCode.ToString();
            var eventType = errorCode == ConversionErrorCode.Success ? TraceEventType.Verbose : TraceEventType.Error;

            _TraceSource.TraceEvent(eventType, System.Threading.Thread.CurrentThread.ManagedThreadId, message);
            Trace.WriteLine(message);
        }

        /// <summary>
        /// A password is only marked as present with the word "pwd"; its contents are never put in
        /// the message.
        /// </summary>
        [Conditional("TRACE")]
        private static void TraceLoadingFile(string filePath, SecureString spwd)
        {
            Func<string> getMessage = () =>
            {
                var pwd = spwd != null ? "pwd" : string.Empty;
                return $@"Loading '{filePath}' {pwd}";
            };

            TraceEvent(TraceEventType.Verbose, getMessage);
        }

        [Conditional("TRACE")]
        private static void TraceLoadedFile(IFileProviderEx provider, string filePath)
        {
            if (provider != null)
            {
                TraceEvent(TraceEventType.Verbose, () => $"Loaded '{filePath}' (Source='{provider.SourceIdentifier}' ID = '{provider.ID}'");
            }
        }

        [Conditional("TRACE")]
        private static void TraceUnloadedFile(IFileProviderEx provider)
        {
            if (provider != null)
            {
                TraceEvent(TraceEventType.Verbose, () => $"Unloaded '{provider.ID}' (Source='{provider.SourceIdentifier}')");
            }
        }

        /// <summary>
        /// Importer and carry-forward lookups are traced only when the configuration's debug flag
        /// is on.
        /// </summary>
        [Conditional("TRACE")]
        private static void TraceFoundImporter(IFileProviderEx provider, IExternalImporter importer)
        {
            if (provider != null && ConfigValues.Instance.IsDebug)
            {
                TraceEvent(TraceEventType.Verbose, () => $"Importer for Source='{provider.SourceIdentifier}' ID='{provider.ID}' is: '{importer?.Name ?? "not found"}");
            }
        }

        [Conditional("TRACE")]
        private static void TraceFoundImporter(IFileProviderEx provider, IPartialImporter importer)
        {
            if (provider != null && ConfigValues.Instance.IsDebug)
            {
                TraceEvent(TraceEventType.Verbose, () => $"Importer for Source='{provider.SourceIdentifier}' ID='{provider.ID}' is '{importer?.Name ?? "not found"}'");
            }
        }

        [Conditional("TRACE")]
        private static void TraceFoundCF(IFileProviderEx provider, ICarryForwardProvider cf)
        {
            if (provider != null && ConfigValues.Instance.IsDebug)
            {
                TraceEvent(TraceEventType.Verbose, () => $"CF for Source='{provider.SourceIdentifier}' ID='{provider.ID}' is: '{cf?.Name ?? "not found"}'");
            }
        }

        [Conditional("TRACE")]
        public static void TraceEnterMethod(string methodName)
        {
            TraceEvent(TraceEventType.Verbose, () => $"Entering '{methodName}'");
        }
        [Conditional("TRACE")]
        public static void TraceLeaveMethod(string methodName)
        {
            TraceEvent(TraceEventType.Verbose, () => $"Leaving '{methodName}'");
        }

        /// <summary>
        /// Dumps binary records as text under the label, to the data source, only in debug
        /// configuration.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceRecordCollection(string label, IEnumerable<IBinaryRecord> records)
        {
            if (records != null && ConfigValues.Instance.IsDebug)
            {
                Func<string> getMessage = () =>
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(label);
                    using (var writer = new StringWriter(sb))
                    {
                        TXTWriter.WriteRecords(writer, records);
                    }
                    return sb.ToString();
                };

                TraceEvent(_DataTraceSource, TraceEventType.Verbose, getMessage);
            }
        }

        /// <summary>
        /// Dumps one tax item as text. Keyword names are shown only when a dictionary is supplied.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceTaxData(string label, ITaxDataItem taxdata, IKeywordDictionary keywordDictionary)
        {
            if (taxdata != null && ConfigValues.Instance.IsDebug)
            {
                Func<string> getMessage = () =>
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(label);
                    using (var writer = new StringWriter(sb))
                    {
                        TXTWriter.Write(writer, taxdata, keywordDictionary, new TXTWriterSettings()
                        {
                            ShowKeywordName = keywordDictionary != null,
                        });
                    }
                    return sb.ToString();
                };

                TraceEvent(_DataTraceSource, TraceEventType.Verbose, getMessage);
            }
        }

        /// <summary>
        /// Logs a filing's ID, tax type and year at Information level to the general source.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceDataSummary(IFilingData filing, string label = null)
        {
            TraceDataSummary(_TraceSource, filing, label);
        }

        [Conditional("TRACE")]
        private static void TraceDataSummary(TraceSource source, IFilingData filing, string label = null)
        {
            if (filing != null)
            {
                Func<string> getMessage = () =>
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(label);
                    sb.AppendLine($"Filing: '{filing.FilingID}' {filing.TaxType} {filing.TaxYear}");
                    return sb.ToString();
                };

                TraceEvent(source, TraceEventType.Information, getMessage);
            }
        }

        /// <summary>
        /// Logs a summary of the filing on both sources, then descends into each applicant and
        /// plan.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceData(IFilingData filing)
        {
            if (filing != null)
            {
                TraceDataSummary(filing);
                TraceDataSummary(_DataTraceSource, filing);

                foreach (var a in filing.GetApplicants)
                {
                    TraceData(a);
                }
            }
        }

        [Conditional("TRACE")]
        public static void TraceData(IApplicantData applicant)
        {
            if (applicant != null)
            {
                TraceDataSummary(_TraceSource, applicant);
                TraceDataSummary(_DataTraceSource, applicant);

                // A removed applicant gets only its summary line, with [REMOVED] appended; its
                // plans are not walked.
                if (!applicant.IsRemoved)
                {
                    foreach (var p in applicant.GetPlans)
                    {
                        TraceData(p);
                    }
                }
            }
        }

        [Conditional("TRACE")]
        private static void TraceDataSummary(TraceSource trace, IApplicantData applicant)
        {
            if (applicant != null)
            {
                Func<string> getMessage = () =>
                {
                    var removed = applicant.IsRemoved ? "[REMOVED]" : string.Empty;

                    return $"Applicant: '{applicant.ApplicantID}' {removed}";
                };

                TraceEvent(trace, TraceEventType.Information, getMessage);
            }
        }

        [Conditional("TRACE")]
        public static void TraceData(IPlanData plan, string label = null)
        {
            if (plan != null)
            {
                TraceDataSummary(_TraceSource, plan, label);
                TraceDataSummary(_DataTraceSource, plan, label);
                // A removed plan's data is not dumped, only its summary line.
                if (!plan.IsRemoved)
                {
                    TraceData(plan.GetData, label);
                }
            }
        }

        [Conditional("TRACE")]
        private static void TraceDataSummary(TraceSource trace, IPlanData plan, string label = null)
        {
            if (plan != null)
            {
                Func<string> getMessage = () =>
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(label);
                    var removed = plan.IsRemoved ? "[REMOVED]" : string.Empty;
                    sb.Append($"Plan: '{plan.PlanID}' {removed}");

                    return sb.ToString();
                };

                TraceEvent(trace, TraceEventType.Information, getMessage);
            }
        }

        /// <summary>
        /// Serializes a data tree to XML for the data source, in debug configuration only. The
        /// serializer works on the output of DataPort.CopyDatas rather than on the data passed in.
        /// An exception is appended to the text instead of propagating, and the text is built
        /// before any switch check.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceData(IEnumerable<IStructureData> data, string label = null)
        {
            if (data != null && ConfigValues.Instance.IsDebug)
            {
                var sb = new StringBuilder();
                sb.AppendLine(label);

                try
                {
                    var copies = DataPort.CopyDatas(data);
                    _KLUDGE_MakeSerializable(copies);

                    XElement arr = KeywordFactory.SerializeData(copies);
                    sb.Append(arr.ToString());
                }
                catch (Exception ex)
                {
                    sb.Append(ex.ToString());
                }

                _DataTraceSource.TraceInformation(sb.ToString());
            }
        }

        /// <summary>
        /// Replaces every null value with an empty string throughout a tree, children first, before
        /// serialization.
        /// </summary>
        private static void _KLUDGE_MakeSerializable(List<xData> source)
        {
            foreach (var d in source)
            {
                _KLUDGE_MakeSerializable(d.Children);

                foreach (var v in d.Values)
                {
                    if (v.Value == null)
                    {
                        v.Value = string.Empty;
                    }
                }
            }
        }

        [Conditional("TRACE")]
        public static void TraceData(string label, string data)
        {
            if (data != null)
            {
                Func<string> getMessage = () =>
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(label);
                    sb.Append(data);
                    return sb.ToString();
                };

                TraceEvent(_DataTraceSource, TraceEventType.Verbose, getMessage);
            }
        }

        /// <summary>
        /// The formatter is optional. A null formatter, or one that returns null, logs the raw
        /// data.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceData(string label, string data, Func<string, string> formatter)
        {
            if (ConfigValues.Instance.IsDebug)
            {
                Func<string> getMessage = () =>
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(label);
                    var output = formatter?.Invoke(data) ?? data;
                    sb.Append(output);
                    return sb.ToString();
                };

                TraceEvent(_DataTraceSource, TraceEventType.Verbose, getMessage);
            }
        }

        /// <summary>
        /// Numbers lines from 1, right-aligned in five characters, so the first line prints as "
        /// 1 " followed by its text.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceDTFields(string label, string[] lines)
        {
            if (ConfigValues.Instance.IsDebug && lines != null)
            {
                Func<string> getMessage = () =>
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(label);
                    for (int i = 0; i < lines.Length; ++i)
                    {
                        sb.AppendFormat("{0,5} {1}", i + 1, lines[i]);
                        sb.AppendLine();
                    }
                    return sb.ToString();
                };

                TraceEvent(_DataTraceSource, TraceEventType.Verbose, getMessage);
            }
        }

        /// <summary>
        /// Formatting is deferred into the lambda, so string.Format runs only when verbose tracing
        /// is enabled.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceVerboseMessage(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Verbose, () => string.Format(format, args));
        }

        /// <summary>
        /// Lists each event's date stamp, type and status. A null or empty list logs "No event
        /// found".
        /// </summary>
        [Conditional("TRACE")]
        internal static void TraceEventData(List<IEventData> events)
        {
            Func<string> getMessage = () =>
            {
                var sb = new StringBuilder().AppendLine();
                if (events?.Any() == true)
                {
                    events.ForEach(e => sb.AppendLine($"Event: {e.DateStamp} {e.Type} {e.Status}"));
                }
                else
                {
                    sb.AppendLine($"No event found");
                }

                return sb.ToString();
            };

            TraceEvent(TraceEventType.Verbose, getMessage);
        }

        [Conditional("TRACE")]
        internal static void TraceSnapshot(ISnapshotData snapshot)
        {
            TraceEvent(TraceEventType.Verbose, () => snapshot != null ? $"Snapshot Found ({snapshot.Buffer.Length} bytes)" : "Snapshot not found");
        }

        [Conditional("TRACE")]
        public static void TraceRequest(IDataRequest request)
        {
            TraceEvent(TraceEventType.Verbose, () => $"{request.TaxType} {request.TaxYear}, U={request.UserID}, F={request.FilingID}, A={request.ApplicantID}, P={request.PlanID}");
        }

        [Conditional("TRACE")]
        public static void TraceVerboseMessage(string message)
        {
            TraceEvent(TraceEventType.Verbose, () => message);
        }

        /// <summary>
        /// Describes a heal attribute being applied. Year range prints as "[from-to]", or as
        /// "from+" when open-ended. Version prints as a range when ToVersion is set, or as
        /// "v.from+" unless FromVersion is "0.0". The target is tagged K for a keyword or G for a
        /// group.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceDataHeal(ConversionSpecAttribute attribute, bool applying)
        {
            // The switch is checked here because the message is built eagerly, not inside a
            // lambda.
            if (attribute != null && applying && _TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                var sb = new StringBuilder();
                sb.AppendFormat("Applying fix: {0}", attribute.TaxType.ToString());
                if (attribute.ToYear.HasValue == true)
                {
                    sb.AppendFormat(" [{0}-{1}]", attribute.FromYear, attribute.ToYear.Value);
                }
                else
                {
                    sb.AppendFormat(" {0}+", attribute.FromYear);
                }
                if (attribute.ToVersion != null)
                {
                    sb.AppendFormat(" [v.{0}-v.{1}]", attribute.FromVersion, attribute.ToVersion);
                }
                else if (attribute.FromVersion != "0.0")
                {
                    sb.AppendFormat(" v.{0}+", attribute.FromVersion);
                }
                var ka = attribute as KeywordHealSpecAttribute;
                if (ka != null)
                {
                    sb.AppendFormat(" on K{0}", ka.KeywordID);
                }
                else
                {
                    var ga = attribute as GroupHealSpecAttribute;
                    if (ga != null)
                    {
                        sb.AppendFormat(" on G{0}", ga.GroupID);
                    }
                }
                sb.AppendFormat(": '{0}'", attribute.Description ?? "?!");
                TraceEvent(TraceEventType.Verbose, () => sb.ToString());
            }
        }

        [Conditional("TRACE")]
        public static void TraceDataHeal(string fix, string target = null)
        {
            TraceEvent(TraceEventType.Verbose, () => "Applying fix: " + fix + " on '" + (target ?? string.Empty) + "'");
        }

        /// <summary>
        /// A null stream is reported as 0 bytes.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceLoadingStream(Stream stream, SecureString spwd = null)
        {
            TraceEvent(TraceEventType.Verbose, () => $"Loading stream ({stream?.Length ?? 0} bytes)");
        }

        [Conditional("TRACE")]
        public static void TraceLoadedStream(IFileProviderEx provider)
        {
            if (provider != null)
            {
                TraceEvent(TraceEventType.Verbose, () => $"Loaded stream '{provider.ID}' (Source='{provider.SourceIdentifier}')");
            }
        }

        #endregion
    }
}
