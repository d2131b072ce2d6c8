/*
 * Loads diagnostic rules and descriptors into a LibraryStore and supplies the variable resolvers
 * and variables that rule expressions compile against. LoadDDMContent reads rules and descriptors
 * from a content container. When the container lacks an entry, it gathers the files listed in an
 * index XML, compiles or merges them, and saves the result back into the container for the next
 * load. Rule compilation registers two resolvers. The global resolver turns store globals into
 * typed values. The keyword resolver turns keyword-style identifiers into path query strings built
 * from a lazily filled trie of the store's structure. The analyzer built last maps raw diagnostics
 * to descriptors and holds the store's descriptor dictionary, so it is created only after that
 * dictionary is assigned.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using BRINEMEX.DDM;
using BRINEMEX.Factory.DDMFactoryExtensions;
using BRINEMEX.Factory.Source;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Misc;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.Trie;

namespace BRINEMEX.Factory
{
    public static class DDMFactory
    {
        #region Own Implementation

        /// <summary>
        /// Index location relative to the source root. The directory holding this index file is
        /// also the base for every relative path listed inside it.
        /// </summary>
        private const string fileIndex = @"DDM\_index.xml";
        
        /// <summary>
        /// Fills DataRules, DiagnosticDescriptors and DiagnosticAnalyzer on the store. For rules
        /// and descriptors alike, a container entry is preferred. Without one, the index files are
        /// read and the result is serialized back into the container, so a later load takes the
        /// first branch. filePath only picks the container location; the index fallback always
        /// reads from ConfigValues.Instance.RootPath.
        /// </summary>
        internal static void LoadDDMContent(LibraryStore store, string filePath = null)
        {
            // A null store is rejected before anything is opened.
            if(store == null)
            {
                throw new ArgumentNullException();
            }

            // The context carries only tax type and year, with no language. It selects the
            // container and, when needed, the keyword dictionary.
            ITaxContext context = TaxContext.Create(store.TaxType, store.TaxYear, LanguageEnum.Unknown);

            // The keyword dictionary is loaded only when absent. It must exist before rules
            // compile, because both the compilation context and the keyword resolver read it.
            if(store.KeywordDictionary == null)
            {
                store.KeywordDictionary = KeywordDictionaryFactory.LoadAll(context);
            }

            // The container is disposed when the block ends, after both entries have been read or
            // saved.
            using (DDMContentData container = DDMContentData.Open(context, filePath ?? ConfigValues.Instance.RootPath))
            {
                // A non-null stream means the rules were cached earlier; they are still compiled
                // again against the current store.
                Stream stream = container.GetEntry("RULES");
                if(stream != null)
                {
                    store.DataRules = LoadRules(stream, store);
                    stream.Close();
                }
                else
                {
                    // No cached rules: every RULES file in the index is parsed into one builder
                    // and compiled. The result is then serialized and stored under the same entry
                    // name.
                    store.DataRules = LoadRules(_GetIndexEntries(ConfigValues.Instance.RootPath, "RULES"), store);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (XmlWriter writer = XmlWriter.Create(ms))
                        {
                            DataDiagnosticsManager.Instance.SerializeRules(writer, store.DataRules);
                        }
                        // The buffer is rewound so Save reads the whole serialized document rather
                        // than starting at its end.
                        ms.Seek(0, SeekOrigin.Begin);
                        container.Save("RULES", ms);
                    }
                }

                // Both branches can yield null (for example, no readable files), in which case the
                // manager's default rules for this context are used.
                if(store.DataRules == null)
                {
                    store.DataRules = DataDiagnosticsManager.Instance.BuildDefaultRules(context);
                }

                Stream descriptorStream = container.GetEntry("DESC");
                if(descriptorStream != null)
                {
                    store.DiagnosticDescriptors = LoadDescriptors(descriptorStream);
                    descriptorStream.Close();
                }
                else
                {
                    // Starts from an empty dictionary. Descriptors from later index files
                    // overwrite earlier ones with the same ID, and each overwrite is traced.
                    store.DiagnosticDescriptors = LoadDescriptors(null);
                    foreach (string file in _GetIndexEntries(ConfigValues.Instance.RootPath, "DESC"))
                    {
                        if (TryFileOpenReadSafe(file, out descriptorStream))
                        {
                            IDictionary<string, IDiagnosticDescriptor> descriptors = LoadDescriptors(descriptorStream);
                            foreach (var kvp in descriptors)
                            {
                                if(store.DiagnosticDescriptors.ContainsKey(kvp.Key))
                                {
                                    DataDiagnosticsManager.Trace.WriteInformation("Duplicate descriptor ID '{0}'.", kvp.Key);
                                }
                                store.DiagnosticDescriptors[kvp.Key] = kvp.Value;
                            }
                            descriptorStream.Close();
                        }
                    }

                    // The container is written only when at least one descriptor was found. An
                    // empty result is therefore rebuilt from the index on every load.
                    if (store.DiagnosticDescriptors.Count > 0)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (XmlWriter writer = XmlWriter.Create(ms))
                            {
                                DataDiagnosticsManager.Instance.SerializeDescriptors(writer, store.DiagnosticDescriptors.Select(x => x.Value));
                            }
                            ms.Seek(0, SeekOrigin.Begin);
                            container.Save("DESC", ms);
                        }
                    }
                }
            }

            // The analyzer keeps a reference to store.DiagnosticDescriptors, so it must be built
            // after both descriptor branches have assigned that property.
            store.DiagnosticAnalyzer = new BasicDiagnosticAnalyzer(store);
        }

        /// <summary>
        /// Returns full paths for every child of the index root named elementName. For example,
        /// with sourcePath C:\root and an entry &lt;RULES&gt;a.xml&lt;/RULES&gt;, the result holds
        /// C:\root\DDM\a.xml. A missing index gives an empty list.
        /// </summary>
        private static IEnumerable<string> _GetIndexEntries(string sourcePath, string elementName)
        {
            IList<string> result = new List<string>();
            
            string indexFile = Path.Combine(sourcePath, fileIndex);
            if(File.Exists(indexFile))
            {
                string indexPath = Path.GetDirectoryName(indexFile);
                // Load or parse errors are swallowed. Paths added before the failure stay in the
                // result, so a partial list can come back.
                try
                {
                    foreach (string filePath in XDocument.Load(indexFile).Root.Elements(elementName)
                                                                                        .Select(x => Path.Combine(indexPath, x.Value)))
                    {
                        result.Add(filePath);
                    }
                }
                catch(Exception)
                {
                    // Error loading index file.
                }
            }

            return result;
        }

        /// <summary>
        /// Reads all descriptors from the stream into a dictionary keyed by ID; when an ID repeats,
        /// the last one read wins and the repeat is traced. A null stream gives an empty
        /// dictionary, which the index branch above relies on.
        /// </summary>
        private static IDictionary<string, IDiagnosticDescriptor> LoadDescriptors(Stream stream)
        {
            IDictionary<string, IDiagnosticDescriptor> result = new Dictionary<string, IDiagnosticDescriptor>();

            if(stream != null)
            {
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    foreach(IDiagnosticDescriptor descriptor in DataDiagnosticsManager.Instance.ReadDescriptors(reader))
                    {
                        if(result.ContainsKey(descriptor.ID))
                        {
                            DataDiagnosticsManager.Trace.WriteInformation("Duplicate descriptor ID '{0}'.", descriptor.ID);
                        }
                        result[descriptor.ID] = descriptor;
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// Compiles a single rules document. It returns null when either the stream or the store is
        /// null.
        /// </summary>
        private static IDataRules LoadRules(Stream stream, LibraryStore store)
        {
            IDataRules result = null;

            if(stream != null
                && store != null)
            {
                // Build compilation context
                IDDMCompilationContext compilationContext = DataDiagnosticsManager.Instance.CompilationContextBuilder.AddVariableResolver(new GlobalVariableResolver(store))
                                                                                                                     .AddVariableResolver(new KeywordVariableResolver(store))
                                                                                                                     .SetTaxContext(store.KeywordDictionary)
                                                                                                                     .BuildContext();

                IDataRulesBuilder builder = null;
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    builder = DataDiagnosticsManager.Instance.ParseRules(reader, compilationContext);
                }
                // The reader is disposed before compiling; only the parsed builder is needed from
                // here on.
                result = DataDiagnosticsManager.Instance.CompileRules(builder, compilationContext);
            }

            return result;
        }

        /// <summary>
        /// Merges the rules from several files into one builder and compiles them once. It returns
        /// null only when files or store is null; an empty file list still compiles an empty
        /// builder.
        /// </summary>
        private static IDataRules LoadRules(IEnumerable<string> files, ILibraryStore store)
        {
            IDataRules result = null;

            if (files != null && store != null)
            {
                // Build compilation context
                IDDMCompilationContext compilationContext = DataDiagnosticsManager.Instance.CompilationContextBuilder.AddVariableResolver(new GlobalVariableResolver(store))
                                                                                                                     .AddVariableResolver(new KeywordVariableResolver(store))
                                                                                                                     .SetTaxContext(store.KeywordDictionary)
                                                                                                                     .BuildContext();

                // Called with a null reader to obtain the builder that each file's parsed rules
                // are appended to.
                IDataRulesBuilder builder = DataDiagnosticsManager.Instance.ParseRules(null, compilationContext);

                foreach (string file in files)
                {
                    Stream s = null;
                    // Files that are missing or cannot be opened are skipped without error.
                    if (TryFileOpenReadSafe(file, out s))
                    {
                        // CloseInput makes disposing the reader also close the file stream opened
                        // just above.
                        using (XmlReader reader = XmlReader.Create(s, new XmlReaderSettings { CloseInput = true }))
                        {
                            IDataRulesBuilder readRules = DataDiagnosticsManager.Instance.ParseRules(reader, compilationContext);
                            builder.Append(readRules);
                        }
                    }
                }

                // Unlike the stream overload, compilation here goes through the builder itself
                // rather than through the manager.
                result = builder.CompileRules(compilationContext);
            }

            return result;
        }

        /// <summary>
        /// Opens a file for reading, or returns false with a null stream when the path is blank,
        /// the file is absent, or opening throws. On success the caller owns the stream and must
        /// close it.
        /// </summary>
        private static Boolean TryFileOpenReadSafe(String path, out Stream stream)
        {
            // Ensures that any assets are safely loaded or "denied" if dependant assets are missing.
            if (String.IsNullOrWhiteSpace(path) == false && File.Exists(path) == true)
            {
                try
                {
                    stream = File.OpenRead(path);

                    return (stream != null);
                }
                catch
                { }
            }

            stream = null;

            return false;
        }

        /// <summary>
        /// Maps a resolver identifier to a new resolver bound to the store. Only the global and
        /// keyword identifiers are recognised; any other identifier, or a null store, gives null.
        /// </summary>
        public static IDDMVariableResolver GetResolver(String resolverIdentifier, ILibraryStore store)
        {
            IDDMVariableResolver result = null;

            if (store != null)
            {
                switch (resolverIdentifier)
                {
                    case GlobalVariableResolver.ResolverIdentifier:
                        result = new GlobalVariableResolver(store);
                        break;
                    case KeywordVariableResolver.ResolverIdentifier:
                        result = new KeywordVariableResolver(store);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Default implementation of <see cref="IDiagnosticAnalyzer"/>.
        /// </summary>
        internal class BasicDiagnosticAnalyzer : IDiagnosticAnalyzer
        {
            /// <summary>
            /// Same dictionary instance as the store's DiagnosticDescriptors, so changes made to it
            /// through the store are seen here.
            /// </summary>
            private readonly IDictionary<String, IDiagnosticDescriptor> _Descriptors;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="store">The library store.</param>
            public BasicDiagnosticAnalyzer(ILibraryStore store)
            {
                if(store == null)
                {
                    throw new ArgumentNullException();
                }

                this._Descriptors = store.DiagnosticDescriptors;
            }

            /// <summary>
            /// Analyzes given diagnostics.
            /// </summary>
            /// 
            public IEnumerable<IAnalyzedDiagnostic> Analyze(IEnumerable<IDiagnostic> diagnostics)
            {
                // Lazy iterator: nothing runs until enumeration, and a null sequence yields
                // nothing. Each result is deduplicated by AnalyzedDiagnosticEqualityComparer, so
                // equal diagnostics appear once in the output.
                if (diagnostics != null)
                {
                    HashSet<IAnalyzedDiagnostic> done = new HashSet<IAnalyzedDiagnostic>(new AnalyzedDiagnosticEqualityComparer());

                    foreach (IDiagnostic d in diagnostics)
                    {
                        IAnalyzedDiagnostic analyzed = Analyze(d);
                        if (analyzed != null
                            && done.Add(analyzed) == true)
                        {
                            // Diagnostics whose descriptor carries the tag "null" are suppressed
                            // and only traced. Deduplication happens first, so a suppressed
                            // diagnostic also blocks later equal ones.
                            if (analyzed.DescriptorTags.Contains("null") == false)
                            {
                                yield return analyzed;
                            }
                            else
                            {
                                DataDiagnosticsManager.Trace.WriteVerbose(Thread.CurrentThread.ManagedThreadId, $"Diagnostic {analyzed.DescriptorId} set to null");
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Analyzes given diagnostic.
            /// </summary>
            /// 
            public IAnalyzedDiagnostic Analyze(IDiagnostic diagnostic)
            {
                // An input that is already analyzed is returned as is; a null input gives null.
                IAnalyzedDiagnostic result = diagnostic as IAnalyzedDiagnostic;
                if (result == null
                    && diagnostic != null)
                {
                    IDiagnosticDescriptor descriptor = null;

                    // Only non-federal diagnostics try a jurisdiction-specific key first. For
                    // DescriptorId E100 the key is E100- followed by the jurisdiction's enum name.
                    // When that key is missing, lookup falls back to plain E100.
                    if (diagnostic.Jurisdiction.HasValue == true)
                    {
                        if (diagnostic.Jurisdiction.Value != TaxJurisdiction.Federal)
                        {
                            this._Descriptors.TryGetValue(String.Format("{0}-{1}", diagnostic.DescriptorId, diagnostic.Jurisdiction), out descriptor);
                        }
                    }

                    if (descriptor == null)
                    {
                        this._Descriptors.TryGetValue(diagnostic.DescriptorId, out descriptor);
                    }

                    // With no matching descriptor, the manager's NullDescriptor is used, so the
                    // result is never left without a descriptor.
                    result = AnalyzedDiagnostic.Create(diagnostic, descriptor ?? DataDiagnosticsManager.Instance.NullDescriptor);

                    // A new TraceSource is created on each call to log the mapping from input to
                    // result.
                    TraceSource trace = new TraceSource("BRINEMEX.DDM");
                    trace.TraceEvent(TraceEventType.Verbose, 1, String.Format("Analyzed {0} {1} => {2} {3}", diagnostic.DescriptorId, diagnostic.Jurisdiction, result.DescriptorId, result.Type));
                }

                return result;
            }

            /// <summary>
            /// Gets DiagnosticType for given diagnostic.
            /// </summary>
            /// 
            public DiagnosticType GetDiagnosticType(IDiagnostic diagnostic)
            {
                // Runs the single-diagnostic analysis, so the type comes from the matched
                // descriptor or from the manager's null descriptor.
                return Analyze(diagnostic).Type;
            }

            /// <summary>
            /// Wraps a raw diagnostic, forwarding all of its properties and adding the descriptor's
            /// Type and Tags, which are captured once at construction.
            /// </summary>
            [DebuggerDisplay("{_DebuggerDisplay,nq}")]
            protected class AnalyzedDiagnostic : IAnalyzedDiagnostic
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private readonly String[] _DescriptorTags;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                protected readonly IDiagnostic _NestedDiagnostic;

                private AnalyzedDiagnostic(IDiagnostic diagnostic, IDiagnosticDescriptor descriptor)
                {
                    if (diagnostic == null)
                    {
                        throw new ArgumentNullException();
                    }

                    this._NestedDiagnostic = diagnostic;
                    // Type falls back to DiagnosticType.Other, and tags to an empty array, when no
                    // descriptor is given.
                    this.Type = descriptor != null ? descriptor.Type : DiagnosticType.Other;
                    // Tags are copied into an array, so later changes to the descriptor's tag
                    // collection do not affect this diagnostic.
                    this._DescriptorTags = descriptor != null ? descriptor.Tags.ToArray() : new String[0];
                }

                internal static IAnalyzedDiagnostic Create(IDiagnostic diagnostic, IDiagnosticDescriptor descriptor)
                {
                    return new AnalyzedDiagnostic(diagnostic, descriptor);
                }

                public Int32 ApplicantID
                {
                    get { return this._NestedDiagnostic.ApplicantID; }
                }

                public String DescriptorId
                {
                    get { return this._NestedDiagnostic.DescriptorId; }
                }

                public Object[] Arguments
                {
                    get { return this._NestedDiagnostic.Arguments; }
                }

                public TaxJurisdiction? Jurisdiction
                {
                    get { return this._NestedDiagnostic.Jurisdiction; }
                }

                public ILocation GetLocation
                {
                    get { return this._NestedDiagnostic.GetLocation; }
                }

                public IEnumerable<IDiagnosticAction> GetActions
                {
                    get { return this._NestedDiagnostic.GetActions; }
                }
                
                public DiagnosticType Type { get; private set; }

                public IEnumerable<String> DescriptorTags
                {
                    get
                    {
                        IEnumerable<String> result = this._DescriptorTags;
                        // Guards against a null array so callers such as the "null" tag check can
                        // enumerate safely.
                        return result ?? Enumerable.Empty<String>();
                    }
                }

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private String _DebuggerDisplay
                {
                    get
                    {
                        StringBuilder builder = new StringBuilder();

                        // Builds text like E100 3 and then appends the quoted arguments with no
                        // separator. For example, arguments a and b give E100 3'a', 'b'.
                        builder.AppendFormat("{0} {1}", this.DescriptorId, this.ApplicantID);

                        if (this.Arguments != null
                            && this.Arguments.Length > 0)
                        {
                            builder.Append(String.Join(", ", this.Arguments.Select(x => "'" + x + "'" ?? "null'").ToArray()));
                        }

                        return builder.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Resolves identifiers matching the pattern below into calculation result variables. It
        /// first returns any variable already held in _Resolved.
        /// </summary>
        internal sealed class CalcResultVariableResolver : IDDMVariableResolver
        {
            public const String ResolverIdentifier = "CalcResultsResolver";
            public String Identifier { get { return ResolverIdentifier; } }

            /// <summary>
            /// Matches FED or QUE, an underscore, then digits, with nothing else; for example
            /// FED_12 matches and FED_12x does not.
            /// </summary>
            private const String _CalcResultIDRegex = @"^(FED|QUE)_\d+$";

            /// <summary>
            /// Null identifiers give null. A known identifier is returned from _Resolved. Otherwise
            /// a pattern match creates a new variable, and anything else gives null.
            /// </summary>
            public IDDMVariable Resolve(String identifier, IDDMCompilationContext context)
            {
                IDDMVariable result = null;

                if (identifier != null
                    && this._Resolved.TryGetValue(identifier, out result) == false
                    && Regex.IsMatch(identifier, _CalcResultIDRegex) == true)
                {
                    result = CalcResultVariable.Create(identifier);
                }

                return result;
            }

            public Boolean TryResolve(String identifier, IDDMCompilationContext context, out IDDMVariable resolved)
            {
                resolved = this.Resolve(identifier, context);
                return resolved != null;
            }

            private readonly ConcurrentDictionary<String, IDDMVariable> _Resolved = new ConcurrentDictionary<String, IDDMVariable>();
            public CalcResultVariableResolver()
            {
            }
        }

        /// <summary>
        /// A numeric variable that carries only its identifier; it cannot be evaluated here.
        /// </summary>
        internal sealed class CalcResultVariable : IDDMVariable, ICloneable_<IDDMVariable>
        {
            private CalcResultVariable(String identifier)
            {
                if (String.IsNullOrWhiteSpace(identifier))
                {
                    throw new ArgumentNullException();
                }

                this.Identifier = identifier;
            }
            private CalcResultVariable(CalcResultVariable other)
                : this(other.Identifier)
            {   }

            /// <summary>
            /// Returns null for a null identifier. A blank identifier still reaches the
            /// constructor, which throws.
            /// </summary>
            internal static IDDMVariable Create(String identifier)
            {
                if (identifier == null)
                {
                    return null;
                }

                return new CalcResultVariable(identifier);
            }

            public IDDMVariable Clone()
            {
                return new CalcResultVariable(this);
            }

            public String Identifier { get; private set; }
            public DDMExpressionReturnType VariableType { get { return DDMExpressionReturnType.Numeric; } }

            /// <summary>
            /// Evaluation is not supported by this type and throws NotSupportedException on every
            /// call.
            /// </summary>
            public Object Evaluate(IDDMEvaluationContext context)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Resolves identifiers to the store's global items. The table is filled once at
        /// construction and only read afterwards.
        /// </summary>
        internal sealed class GlobalVariableResolver : IDDMVariableResolver
        {
            public const String ResolverIdentifier = "GlobalVariableResolver";
            public String Identifier { get { return ResolverIdentifier; } }

            private readonly ConcurrentDictionary<String, IDDMVariable> _Resolved = new ConcurrentDictionary<String, IDDMVariable>();

            internal GlobalVariableResolver(ILibraryStore store)
            {
                if (store != null)
                {
                    // The global keyed "mode" is left out. TryAdd keeps the first global when keys
                    // repeat.
                    foreach (IGlobalItem global in store.AllGlobals.Where(x => x.Key != "mode"))
                    {
                        this._Resolved.TryAdd(global.Key, GlobalVariable.FromGlobal(global));
                    }
                }
            }

            public IDDMVariable Resolve(String identifier, IDDMCompilationContext context)
            {
                IDDMVariable result = null;
                // ConcurrentDictionary.TryGetValue throws ArgumentNullException for a null
                // identifier, so callers pass non-null names.
                if (this._Resolved.TryGetValue(identifier, out result) == true)
                {
                    return result;
                }
                return null;
            }

            public Boolean TryResolve(String identifier, IDDMCompilationContext context, out IDDMVariable resolved)
            {
                resolved = this.Resolve(identifier, context);
                return resolved != null;
            }
        }

        /// <summary>
        /// Exposes one global item as a variable whose return type and conversion are chosen by the
        /// global's ValType.
        /// </summary>
        internal sealed class GlobalVariable : IDDMVariable, ICloneable_<IDDMVariable>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly Func<IDDMEvaluationContext, Object> _Evaluator;

            private GlobalVariable(IGlobalItem global)
            {
                if (global == null)
                {
                    throw new ArgumentNullException();
                }

                this.Identifier = global.Key;

                // Each evaluator captures the global item and converts its Val at evaluation time,
                // so a later change to Val is seen. The evaluation context is ignored.
                switch (global.Type)
                {
                    case ValType.Boolean:
                        this._Evaluator = _ => Conversion.ConvertToBooleanNull(global.Val);
                        this.VariableType = DDMExpressionReturnType.Boolean;
                        break;
                    case ValType.Currency:
                        this._Evaluator = _ => Conversion.ConvertToDecimal(global.Val);
                        this.VariableType = DDMExpressionReturnType.Numeric;
                        break;
                    case ValType.Double:
                        this._Evaluator = _ => Conversion.ConvertToFloat(global.Val);
                        this.VariableType = DDMExpressionReturnType.Numeric;
                        break;
                    case ValType.Integer:
                        this._Evaluator = _ => Conversion.ConvertToInteger(global.Val);
                        this.VariableType = DDMExpressionReturnType.Numeric;
                        break;
                    case ValType.Enum:
                        this._Evaluator = _ => Conversion.ConvertToUShort(global.Val);
                        this.VariableType = DDMExpressionReturnType.Numeric;
                        break;
                    default:
                        // Any ValType not listed above returns the raw value, typed as a string.
                        this._Evaluator = _ => global.Val;
                        this.VariableType = DDMExpressionReturnType.String;
                        break;
                }
            }

            private GlobalVariable(GlobalVariable other)
            {
                if (other == null)
                {
                    throw new ArgumentNullException();
                }

                this.Identifier = other.Identifier;
                this.VariableType = other.VariableType;
                // The clone shares the same evaluator delegate and therefore reads the same global
                // item.
                this._Evaluator = other._Evaluator;
            }

            internal static IDDMVariable FromGlobal(IGlobalItem global)
            {
                if (global == null)
                {
                    return null;
                }

                return new GlobalVariable(global);
            }

            public String Identifier { get; private set; }
            public DDMExpressionReturnType VariableType { get; private set; }

            public Object Evaluate(IDDMEvaluationContext context)
            {
                return this._Evaluator == null ? null : this._Evaluator.Invoke(context);
            }

            public IDDMVariable Clone()
            {
                return new GlobalVariable(this);
            }
        }

        /// <summary>
        /// Turns keyword identifiers into path query strings over /A and /S elements and compiles
        /// them into KeywordVariables. Lookups go through a trie of the store's structure that is
        /// built on first use, and each identifier is generated once and then cached.
        /// </summary>
        internal sealed class KeywordVariableResolver : IDDMVariableResolver
        {
            /// <summary>
            /// Fragments of the generated queries; a {0} in a value is replaced later, either by
            /// String.Format or by TransformValues.
            /// </summary>
            private const String _SelectA_1 = @"/A[{0}]";
            private const String _AAtt_CC = @"@id=$cc";
            private const String _AAtt_1 = @"@id='{0}'";
            private const String _SelectS_1 = @"/S[{0}]";
            private const String _GAtt_1 = @"@g='{0}'";
            private const String _KAtt_1 = @"@k='{0}'";
            private const String _EAtt_1 = @"@e='{0}'";
            private const String _EAtt = @"@e";
            private const String _KID_1 = @"K{0}";
            private const String _and_ = @" and ";
            private const String _pipe_ = @"|";
            /// <summary>
            /// Matches a leading cc only when followed by two dots; the dots are kept.
            /// </summary>
            private const String _RgxCCPrefix = @"^cc(?=\.\.)";
            private const String _RgxThisPrefix = @"^this\.\.";
            /// <summary>
            /// True for identifiers starting with cc.. or this.., which Resolve accepts regardless
            /// of letter case.
            /// </summary>
            private const String _RgxRootPrefix = @"^(cc|this)(?=\.\.)";
            private const String _RgxArg = @"\{0\}";

            public const String ResolverIdentifier = "KeywordVariableResolver";
            public String Identifier { get { return ResolverIdentifier; } }

            /// <summary>
            /// Replaced in the store constructor by a factory, so the trie is built on the first
            /// resolution rather than at construction.
            /// </summary>
            private readonly Lazy<KeywordTrie<String>> _Trie = new Lazy<KeywordTrie<String>>();
            /// <summary>
            /// Lazy values make each identifier's variable be generated at most once even under
            /// concurrent resolution; a failed (null) result is cached too.
            /// </summary>
            private readonly ConcurrentDictionary<String, Lazy<IDDMVariable>> _Resolved = new ConcurrentDictionary<String, Lazy<IDDMVariable>>();

            private KeywordVariableResolver()
            { }

            internal KeywordVariableResolver(ILibraryStore store) 
            {

                // The trie is built from store.AllStructure and store.KeywordDictionary as they
                // are when first needed, not when the resolver is created.
                this._Trie = new Lazy<KeywordTrie<String>>(() =>
                                                           {
                                                               KeywordTrie<String> trie = new KeywordTrie<String>();

                                                               // The root's reference child, under the default
                                                               // reference key, anchors the whole structure and
                                                               // holds the @id test template.
                                                               BaseTrieNode<String> ccNode = trie.Root.AddChild(KeywordTrie.DefaultKey(TrieNodeTermType.Reference));
                                                               ccNode.AddValue(_AAtt_1);

                                                               Add(ccNode, store.AllStructure, store.KeywordDictionary);

                                                               // In debug configuration the finished trie is
                                                               // written to a trace as text.
                                                               if(ConfigValues.Instance.IsDebug == true)
                                                               {
                                                                   StringBuilder builder = new StringBuilder();
                                                                   builder.AppendLine();
                                                                   using (StringWriter writer = new StringWriter(builder))
                                                                   {
                                                                       TrieWriter<String>.Write(writer, trie, x => x);
                                                                   }

                                                                   TraceSource trace = new TraceSource("BRINEMEX.DDM");
                                                                   trace.TraceEvent(TraceEventType.Verbose, 1, builder.ToString());
                                                               }

                                                               return trie;
                                                           });
            }

            /// <summary>
            /// Keyword names containing any of these characters are replaced by a K-prefixed ID in
            /// the trie.
            /// </summary>
            private static readonly Char[] _XMLProhibitedChars = { '%', '&', '#' };

            /// <summary>
            /// Walks structure items recursively and adds one trie branch per item under root.
            /// Items without a KeywordID are skipped together with their children. Only items with
            /// a KeywordPart recurse into their children, placed below the group node.
            /// </summary>
            private static void Add(BaseTrieNode<String> root, IEnumerable<IStructureItem> allStructure, IKeywordDictionary keywordDictionary)
            {
                if (root != null
                    && allStructure != null
                    && keywordDictionary != null)
                {
                    foreach (IStructureItem node in allStructure)
                    {
                        BaseTrieNode<String> subNode = root;
                        // A missing KeywordID means the item contributes nothing.
                        Int32? g = node.GetIntID(PartKey.KeywordID);

                        if (g != null)
                        {
                            IKeywordDefinition kwd = keywordDictionary.GetKeyword(g.Value);
                            // With no keyword definition, the name falls back to K followed by the
                            // numeric ID.
                            String kwdValue = kwd?.Name ?? String.Format(_KID_1, g.Value) ;

                            // Check if KeywordId contains invalid xml characters, replace with XX{keywordId}
                            if (kwdValue.IndexOfAny(_XMLProhibitedChars) > -1)
                            {
                                kwdValue = String.Format(_KID_1, kwd.KeywordID);
                                DataDiagnosticsManager.Trace.WriteVerbose(0, "Keyword '{0}' contains invalid XML characters. Remapped to '{1}'", kwd?.Name ?? "<null>", kwdValue);
                            }

                            Int32? k = node.GetIntID(PartKey.KeywordPart);
                            Int32? e = node.GetIntID(PartKey.KeywordIndex);

                            // An item counts as enum-like when it has an Enum value plus a
                            // non-enum value whose ID lies between 1 and 99, both bounds excluded.
                            Func<IStructureItem, Boolean> isEnumItem = x => x.Values.Any(v => v.Type == ValType.Enum)
                                                                            && x.Values.Any(v => v.Type != ValType.Enum && v.ID < 100 && v.ID > 0);

                            // Items with a part ID become group nodes keyed by part and name, and
                            // only these recurse into child items.
                            if (k != null)
                            {
                                BaseTrieNode<String> children = subNode.AddGroupChild(k, kwdValue);
                                
                                // AddDistinctValue keeps the node's value list free of repeats
                                // when several items share this group node.
                                children.AddDistinctValue(MakePath(k, g, null));

                                if (e != null)
                                {
                                    children = children.AddEnumChild(e);
                                    children.AddDistinctValue(MakePath(null, null, e));
                                }

                                // Children hang below the enum node when there is one, otherwise
                                // below the group node.
                                Add(children, node.Children, keywordDictionary);
                            }
                            else
                            {
                                subNode = subNode.AddKeywordChild(kwdValue);
                                subNode.AddDistinctValue(MakePath(null, g, null));

                                if (e != null)
                                {
                                    subNode = subNode.AddEnumChild(e);
                                    subNode.AddDistinctValue(MakePath(null, null, e));
                                }
                                else if( isEnumItem(node) == true)
                                {
                                    // An enum-like item without an explicit index gets an enum
                                    // child at 0, carrying the @e template that TransformValues
                                    // fills from the matched key.
                                    subNode = subNode.AddEnumChild(0);
                                    subNode.AddDistinctValue(_EAtt_1);
                                }
                            }
                        }
                    }
                }
            }

            private static String MakePath(Int32? g, Int32? k, Int32? e)
            {
                String result = null;

                if (g != null
                    || k != null
                    || e != null)
                {
                    String gAttOut = g != null ? String.Format(_GAtt_1, g.Value) : null;
                    String kAttOut = k != null ? String.Format(_KAtt_1, k.Value) : null;
                    String eAttOut = e != null ? (e.Value > 0 ? String.Format(_EAtt_1, e.Value) : _EAtt) : null;
                    result = String.Join(_and_, new[] { gAttOut, kAttOut, eAttOut }.Where(x => x != null));
                }

                return result;
            }

            /// <summary>
            /// Accepts identifiers whose first letter is uppercase, or that start with cc.. or
            /// this..; a string with no letters has '\0' as its first letter, so it is rejected.
            /// Others return null so other resolvers can try.
            /// </summary>
            public IDDMVariable Resolve(String identifier, IDDMCompilationContext context)
            {
                IDDMVariable result = null;

                if (identifier != null
                    && (Char.IsUpper(identifier.FirstOrDefault(c => Char.IsLetter(c)))
                        || Regex.IsMatch(identifier, _RgxRootPrefix) == true))
                {
                    // The context from the first call for an identifier is the one used to compile
                    // it; later calls reuse that result.
                    result = this._Resolved.GetOrAdd(identifier, x => new Lazy<IDDMVariable>(() => this._VariableGenerator(x, context))).Value;
                }

                return result;
            }

            /// <summary>
            /// Normalises the identifier prefix, matches it against the trie, builds a query from
            /// the match and compiles it. It returns null when no query can be built.
            /// </summary>
            private IDDMVariable _VariableGenerator(String identifier, IDDMCompilationContext context)
            {
                IDDMVariable result = null;

                DataDiagnosticsManager.Trace.WriteVerbose(0, "Resolving {0} ...", identifier);

                // For example, cc..Foo becomes the reference default key followed by ..Foo, and
                // this..Foo becomes Foo. The this.. form is still detected on the untouched
                // identifier in BuildQuery.
                String prefix = Regex.Replace(identifier, _RgxCCPrefix, KeywordTrie.DefaultKey(TrieNodeTermType.Reference));
                prefix = Regex.Replace(prefix, _RgxThisPrefix, String.Empty);

                // TransformValues fills each copied node's values as the matching subtrie is
                // built.
                KeywordTrie<String> subtrie = this._Trie.Value.SelectMatch(prefix, TransformValues);

                // Make path
                String e = BuildQuery(identifier, subtrie);

                // A blank query means nothing matched, so no expression is compiled.
                if (String.IsNullOrWhiteSpace(e) == false)
                {
                    // Compile
                    IDDMExpression expression = context.Compile(e.ToString());

                    // Construct var
                    result = KeywordVariable.Create(identifier, expression);
                }

                if (result != null)
                {
                    DataDiagnosticsManager.Trace.WriteVerbose(0, "Resolved '{0}' to '{1}'.", identifier, e);
                }
                else
                {
                    DataDiagnosticsManager.Trace.WriteWarning(0, "Failed to resolve '{0}'.", identifier);
                }

                return result;
            }

            /// <summary>
            /// Builds one path per leaf of the matched subtrie and joins the distinct ones with |.
            /// A subtrie whose root is a leaf matched nothing and gives null.
            /// </summary>
            private static String BuildQuery(String identifier, KeywordTrie<String> subtrie)
            {
                Boolean useDotX = true;
                String result = null;

                if (subtrie.Root.IsLeaf == false)
                {
                    Boolean startsAtThis = Regex.IsMatch(identifier, _RgxThisPrefix);
                    // Set once any leaf passes a reference node. Because the paths are formatted
                    // after the loop, a single rooted leaf leaves every path without the leading
                    // slash.
                    Boolean isRooted = startsAtThis;
                    IList<String> segments = new List<String>();
                    foreach (BaseTrieNode<String> subtrieLeaf in subtrie.Root.Descendants.Where(x => x.IsLeaf))
                    {
                        IList<String> steps = new List<String>();    // Holds a structure item level sub-segment
                        List<String> subSteps = new List<String>();  // Holds a keyword level sub-segment

                        foreach (BaseTrieNode<String> step in subtrieLeaf.FullPath)
                        {
                            switch (step.TermType)
                            {
                                case TrieNodeTermType.Reference:
                                    // A reference node becomes an /A step with all its values
                                    // combined by and.
                                    steps.Add(String.Format(_SelectA_1, String.Join(_and_, step.Values)));
                                    isRooted |= useDotX;
                                    break;
                                case TrieNodeTermType.KeywordEnum:
                                    // An enum node closes the pending keyword tests into an /S
                                    // step and starts a new one with its own values. For example,
                                    // @k='7' followed by enum @e='2' yields /S[@k='7']/S[@e='2'].
                                    if (subSteps.Count > 0)
                                    {
                                        steps.Add(String.Format(_SelectS_1, String.Join(_and_, subSteps)));
                                        subSteps.Clear();
                                    }
                                    subSteps.AddRange(step.Values);
                                    break;
                                default:
                                    subSteps.AddRange(step.Values);
                                    break;
                            }
                        }

                        // Flushes the tests still pending after the last node.
                        if (subSteps.Count > 0)
                        {
                            steps.Add(String.Format(_SelectS_1, String.Join(_and_, subSteps)));
                        }

                        if (steps.Count > 0)
                        {
                            segments.Add(String.Join(String.Empty, steps));
                        }
                    }

                    // Duplicates are removed while keeping order. A this.. identifier gets a
                    // leading . (relative). A rooted path is kept as is. Anything else gets a
                    // leading /, so /S[@k='7'] becomes //S[@k='7'].
                    var paths = segments.OrderedDistinct().Select(x => startsAtThis ? String.Format(".{0}", x) : isRooted ? x : String.Format("/{0}", x));

                    result = paths.Any() ? String.Join(_pipe_, paths) : null;
                }

                return result;
            }

            /// <summary>
            /// Copies values from a trie node into its counterpart in the matched subtrie,
            /// substituting the node's key.
            /// </summary>
            private static void TransformValues(BaseTrieNode<String> source, BaseTrieNode<String> destination)
            {
                if (source != null && destination != null)
                {
                    // The default reference node is given @id=$cc instead of its template, so cc..
                    // identifiers point at the current item.
                    if (destination.TermType == TrieNodeTermType.Reference
                        && destination.Key == KeywordTrie.DefaultKey(TrieNodeTermType.Reference))
                    {
                        destination.AddDistinctValue(_AAtt_CC);
                        return;
                    }

                    foreach (String value in source.Values)
                    {
                        // Each {0} is replaced by the destination key without its first character;
                        // for example, key x3 turns @id='{0}' into @id='3'.
                        destination.AddDistinctValue(Regex.Replace(value, _RgxArg, destination.Key.Substring(1)));
                    }
                }
            }

            public Boolean TryResolve(String identifier, IDDMCompilationContext context, out IDDMVariable resolved)
            {
                resolved = this.Resolve(identifier, context);
                return resolved != null;
            }
        }

        /// <summary>
        /// A variable backed by a compiled keyword query; its value comes from evaluating that
        /// expression in the caller's context.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        internal sealed class KeywordVariable : IDDMVariable, ICloneable_<IDDMVariable>
        {
            private readonly IDDMExpression _Expression;

            internal KeywordVariable(String identifier, IDDMExpression expression)
            {
                if (String.IsNullOrWhiteSpace(identifier))
                {
                    throw new ArgumentNullException();
                }

                this.Identifier = identifier;
                this._Expression = expression;
            }

            private KeywordVariable()
            { }
            private KeywordVariable(KeywordVariable other)
            {
                if (other != null)
                {
                    this.Identifier = other.Identifier;
                    this._Expression = other._Expression;
                }
            }

            /// <summary>
            /// Returns null for a blank identifier instead of throwing as the constructor does; the
            /// expression may be null.
            /// </summary>
            internal static KeywordVariable Create(String identifier, IDDMExpression expression)
            {
                KeywordVariable result = null;

                if (String.IsNullOrWhiteSpace(identifier) == false)
                {
                    result = new KeywordVariable(identifier, expression);
                }

                return result;
            }

            public String Identifier { get; private set; }
            public DDMExpressionReturnType VariableType { get { return DDMExpressionReturnType.GeneralNumber; } }

            /// <summary>
            /// A null context gives null; otherwise the evaluation context runs the stored
            /// expression.
            /// </summary>
            public Object Evaluate(IDDMEvaluationContext context)
            {
                return context == null ? null : context.Evaluate(this._Expression);
            }

            /// <summary>
            /// The clone shares the same compiled expression instance.
            /// </summary>
            public IDDMVariable Clone()
            {
                return new KeywordVariable(this);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private String _DebuggerDisplay
            {
                // Shows the identifier with a $ prefix and the source text of its expression.
                get { return String.Format("${0} -> '{1}'", this.Identifier, this._Expression.Expression); }
            }
        }

        #endregion
    }
}
