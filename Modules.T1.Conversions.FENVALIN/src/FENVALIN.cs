using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Conversions.BRINEMEX;
using BRINEMEX.IO.Mapping;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Utilities;
using Modules.T1.Conversions.FENVALIN;
using Modules.T1.Conversions.FENVALIN.PInvoke;
using Modules.T1.Conversions.FENVALIN.Extensions;
using Modules.T1.Conversions.FENVALIN.MappingExtensions;
using BRINEMEX.IO.Extensions;

namespace Modules.T1.Conversions.FENVALIN
{
    /// <summary>
    /// Defines a <see cref="PartialImportFactory"/> for the Income Tax & Benefit Return Data Files
    /// placed within the <see cref="NewFormatCategory"/> by the <see cref="TaxContentImportFactory"/>.
    /// </summary>
    public class FENVALINImportFactory : BasePartialImportFactory
    {
        public FENVALINImportFactory(string name, string param1 = null) : base(name, () => FENVALINFileProvider.CreatePrototype(name), param1)
        {
            // Dispatch is two-level: first on the provider's root element name, then on the tax
            // year. An unrecognized root, or a provider that is not a FENVALINFileProvider, falls to
            // the default FENVALINExceptionMessage importer. An empty RootName is used instead of null
            // so the switch never receives null.
            var importer = PartialImporterSwitch<string>.Create(
                name: name, selector: p => (p as FENVALINFileProvider)?.RootName ?? String.Empty)
                .RegisterDefaultImporter(FENVALINExceptionMessage.CreatePrototype(name))
                .RegisterAll(() => FENVALINSpec.SupportedRootNames, root => PartialImporterSwitch<short>.Create(name, p => p.TaxYear)
                    .RegisterAll(() => FENVALINSpec.GetSupportedYearsByRoot(root), (yyyy) => ChooseImporter(name, yyyy, root)));
            _Importer = importer;
        }

        /// <summary>
        /// Builds an <see cref="IPartialImporter"/>: a <see cref="FENVALINMapImporter"/> for recent tax years,
        /// otherwise a <see cref="FENVALINDataImporter"/> concatenated with a <see cref="FENVALINMessageImporter"/> or,
        /// if not configured to reach prior year calculator flat-wrappers,
        /// a <see cref="FENVALINExceptionMessage"/> to signal the configuration reality.
        /// </summary>
        /// <param name="year">The tax year of the source FENVALIN</param>
        private IPartialImporter ChooseImporter(string name, short year, string rootName)
        {
            // Tax years 2020 and later always go through the mapping packages, whether or not the
            // native library is ready.
            if (year >= 2020)
            {
                return new FENVALINMapImporter(name);
            }
            // Earlier years depend on the native flat-wrapper. When it is not ready, the returned
            // importer reports the configuration state instead of converting.
            if (IsConfiguredForPriorYears)
            {
                // The data and message importers run as a pair over the same source, and each uses
                // its own XSL. The message transform always uses the "N" suffix, whatever the root
                // name is.
                return new PartialImporterConcat(name,
                    new FENVALINDataImporter(name, year, BuildTransformName("mrq2wigl", rootName, year)),
                    new FENVALINMessageImporter(name, year, BuildTransformName("mrq2msg", year, "N")));
            }
            return FENVALINExceptionMessage.CreatePrototype(name);
        }

        public override IPartialImporter GetImporter() => _Importer;

        private IPartialImporter _Importer { get; }

        #region Helpers:  BuildTransformName

        private static string BuildTransformName(string prefix, string rootName, short year) =>
            BuildTransformName(prefix, year, GetTransformSuffix(rootName));

        /// <summary>
        /// The layout is prefix, then suffix, then year, then ".xsl".
        /// </summary>
        private static string BuildTransformName(string prefix, short year, string suffix)
            => String.Format("{0}{1}{2}.xsl", prefix, suffix, year);

        /// <summary>
        /// Only the citizen root name has a suffix. Any other root gives null, which String.Format
        /// renders as empty. For example, prefix "mrq2wigl" and year 2018 give "mrq2wigl2018.xsl",
        /// while the citizen root gives "mrq2wiglN2018.xsl".
        /// </summary>
        private static string GetTransformSuffix(string rootName) => rootName switch
        {
            "ObtenirDonneesFiscalesCitoyenGPResponse" => "N",
            _ => default
        };

        #endregion

        #region Helpers:  ReadConfigOptions

        private static bool IsConfiguredForPriorYears => FlatWrapper.IsReady;
        
        #endregion
    }

    /// <summary>
    /// Base class for converting FENVALIN content to BRINEMEX.
    /// Will transform the FENVALIN into a key:value pairing intermediately to a text format
    /// to avoid the complexity related to changes in XSLT 1.0 data-types.
    /// </summary>
    public class FENVALINMapImporter : StructureDataXmlPartialImporter,
        IConvertTo<IEnumerable<IStructureData>>,
        IDataConverter<IFileProviderEx, IEnumerable<IStructureData>>
    {
        #region Fields

        private const string TDFT1CT_XF_Map = "TDFT1CT-XF";
        private const string TDFT1PR_XF_Map = "TDFT1PR-XF";
        private const string XF_BRINEMEX_Map = "XF-BRINEMEX";
        private const string StructureXSD = "Structure_.xsd";

        #endregion

        #region Constructor

        public FENVALINMapImporter(string name) : base(name)
        {
            RemoveEmptyEntries = true;
        }

        #endregion

        #region IProvider<IFileProviderEx, IEnumerable<IStructureData>> Support

        /// <summary>
        /// Gets the <see cref="TaxTypeEnum">TaxType</see> supported by the
        /// <see cref="FENVALINMapImporter"/>, which is always set to <see cref="TaxTypeEnum.T1"/>.
        /// </summary>
        public TaxTypeEnum TaxType => TaxTypeEnum.T1;

        /// <summary>
        /// Overrides to the base <see cref="IsSupported(IFileProviderEx)"/> by ensuring the
        /// <see cref="IFileProviderEx"/> is an instance of <see cref="FENVALINFileProvider"/>.
        /// </summary>
        /// <param name="provider">The <see cref="IFileProviderEx"/> conveying the import data</param>
        public override bool IsSupported(IFileProviderEx provider) => base.IsSupported(provider) && provider is FENVALINFileProvider;

        /// <summary>
        /// Overrides the default Import behavior to ensure the necessary parameter
        /// keys are available to the transform logic and <see cref="Mapping.Compiler"/>
        /// regardless if they are included in the incoming <see cref="IImportContext">import context</see>.
        /// </summary>
        /// <param name="provider">The <see cref="IFileProviderEx"/> conveying the import data</param>
        /// <param name="context">The <see cref="IImportContext"/> defining the parameters and configuration for the import</param>
        public override IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
        {
            // Parameters are only tried, so values already supplied by the caller's context are
            // kept and the configured defaults only fill gaps.
            context.TryAddParameters(Configure.Parameters);
            return base.Import(provider, context);
        }

        /// <summary>
        /// Reads the specified <see cref="IFileProviderEx"/> into an <see cref="XElement"/>.
        /// As part of the process, the FENVALIN content will be transformed to .NET <see cref="XDocument"/>
        /// applying the matching FENVALIN mapping package for the appropriate <see cref="IImportContext"/>
        /// defined tax year.
        /// </summary>
        /// <param name="provider">The <see cref="IFileProviderEx"/> conveying the import data</param>
        /// <param name="context">The <see cref="IImportContext"/> defining the parameters and configuration for the import</param>
        protected override XElement ReadXml(IFileProviderEx provider, IImportContext context)
        {
            // This check throws before the cast below, so the later null-conditional-free use of
            // source cannot see a non-FENVALIN provider.
            if (!IsSupported(provider))
                throw new ConversionException(ConversionErrorCode.ErrorInvalidSourceType);
            FENVALINFileProvider source = provider as FENVALINFileProvider;
            XElement root = null;

            try
            {
                XDocument doc = source.Document;
                string resourceName = GetResourceName(context.TaxYear);
                // The package is looked up by tax type, year and version. A missing package is
                // reported with the resource name, for example "T1-2021-FENVALIN.DT".
                MappingPackageFile package = MappingCore.GetMappingPackageFile(context.TaxType, context.TaxYear, context.Version, resourceName)
                                          ?? throw new ConversionException(ConversionErrorCode.PluginInvalidPath, resourceName);
                var compiler = MappingCore.NewDefaultMappingCompiler()
                                          .RegisterCustomFunctions(CustomFunctionFactory.Functions)
                                          .RegisterCustomMethods();
                // There are two steps. The down step turns FENVALIN XML into the intermediate key/text
                // form, and the up step turns that form into BRINEMEX, validated against the structure
                // schema. Both steps receive the same globals, so transforms in either step can
                // read TaxType, TaxYear and lang.
                root = MappingCore.StartProgramFrom(package, compiler)
                                  .StartDownStep(ChooseDownMap(source))
                                  .SetContextUpdater(ctx => UpdateContext(ctx, context, compiler))
                                  .EndStep()
                                  .StartUpStep(XF_BRINEMEX_Map)
                                  .SetContextUpdater(ctx => UpdateContext(ctx, context, compiler))
                                  .AddOutputSchema(string.Empty, package.GetSchemaFile(StructureXSD))
                                  .EndStep()
                                  .Transform(doc);
            }
            catch (ConversionException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ConversionException(ConversionErrorCode.InvalidImportInput, e);
            }
            return root;
        }

        /// <summary>
        /// Put the globals into the context for access by the nested scenarios even those in the transforms.
        /// </summary>
        private static void UpdateContext(MappingContext context, IImportContext importContext, IMappingCompiler compiler)
        {
            // Fixed globals are added first and TryAddParameters runs afterwards, so
            // import-context values and resource strings cannot replace TaxType, TaxYear or lang,
            // assuming TryAddParameters skips existing keys.
            context.AddGlobalParameter("TaxType", $"{importContext.TaxType}");
            context.AddGlobalParameter("TaxYear", importContext.TaxYear);
            // When the context has no language, English is used for both the lang global and the
            // resource strings lookup.
            context.AddGlobalParameter("lang", $"{importContext.GetLanguage() ?? LanguageEnum.English}");
            context.TryAddParameters(importContext.GlobalValues);
            context.TryAddParameters(compiler.GetResourceStrings(importContext.GetLanguage()));
        }

        /// <summary>
        /// Chooses the key-to-text map name to use for a downstep based on FENVALIN Root name.
        /// Some of the Quebec cases do not have an equivalent SlipType and thus align with the
        /// primary T1 Citizen form.
        /// </summary>
        private static string ChooseDownMap(FENVALINFileProvider provider)
        {
            // Every root other than the citizen response uses the TDFT1PR map.
            return provider.RootName switch
            {
                "ObtenirDonneesFiscalesCitoyenGPResponse" => TDFT1CT_XF_Map,
                _ => TDFT1PR_XF_Map
            };
        }

        #endregion

        #region IConvertTo<IEnumerable<IStructureData>> Support

        /// <summary>
        /// Defines whether this <see cref="IDataConverter"/> is able to convert the specified
        /// <see cref="IFileProviderEx"/> to the requested <see cref="IEnumerable{IStructureData}"/> destination.
        /// </summary>
        public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
            => DataConverterHelper.ImplementsConversion(this, sourceType, destinationType);

        /// <summary>
        /// Defines whether this <see cref="IDataConverter"/> is able to convert the specified
        /// <typeparamref name="TSource">provider</typeparamref> to the requested
        /// <typeparamref name="TDestination">destination</typeparamref>.
        /// </summary>
        /// <typeparam name="TSource">Explicitly restricted to <see cref="IFileProviderEx"/></typeparam>
        /// <typeparam name="TDestination">Explicitly restricted to <see cref="IEnumerable{IStructureData}"/></typeparam>
        protected bool CanConvert<TSource, TDestination>(IConversionContext context)
            => CanConvert(typeof(TSource), typeof(TDestination), context);

        /// <summary>
        /// Defines whether this <see cref="IDataConverter"/> is able to convert the specified
        /// <see cref="IFileProviderEx"/> to the requested <see cref="IEnumerable{IStructureData}"/> destination.
        /// </summary>
        public bool CanConvertTo(Type destinationType, IConversionContext context)
            => CanConvert(typeof(IFileProviderEx), destinationType, context);

        /// <summary>
        /// Defines whether this <see cref="IDataConverter"/> is able to convert the specified
        /// <typeparamref name="IFileProviderEx"/> to the requested
        /// <typeparamref name="TDestination">destination</typeparamref>.
        /// </summary>
        /// <typeparam name="TDestination">Explicitly restricted to <see cref="IEnumerable{IStructureData}"/></typeparam>
        protected bool CanConvertTo<TDestination>(IConversionContext context)
            => CanConvertTo(typeof(TDestination), context);

        /// <summary>
        /// Defines the general structure and validation side-effects for converting from one data-type
        /// to another using the <see cref="IConversionContext"/>.  The behavior identified by this method
        /// is represented by the <see cref="Convert(Type, object, Type, IConversionContext)"/> method which
        /// is the actual <see cref="IDataConverter"/> contract method.
        /// </summary>
        /// <param name="sourceType">The source data-type to be converted</param>
        /// <param name="source">The actual source data instance</param>
        /// <param name="destinationType">The destination data-type to convert toward</param>
        /// <param name="context">An <see cref="IConversionContext"/> defining supplemental information
        /// as a means to drive or configure the conversion responsibility.</param>
        /// <returns>An instance of the <paramref name="destinationType"/> containing the converted <paramref name="source"/>
        /// information for which the always returned type is <see cref="IEnumerable{IStructureData}"/></returns>
        /// <exception cref="NotImplementedException"></exception>
        public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
        {
            object result = default;
            // When conversion is not supported, the result is null rather than an exception. A
            // supported pair with an unexpected source or destination type throws
            // NotImplementedException.
            if (CanConvert(sourceType, destinationType, context))
            {
                if (source is not IFileProviderEx provider)
                    throw new NotImplementedException();
                else if (destinationType.Matches<IEnumerable<IStructureData>>())
                    result = Convert(provider, Null.As<IEnumerable<IStructureData>>(), context);
                else throw new NotImplementedException();
            }
            return result;
        }

        /// <summary>
        /// Converts the specified <see cref="IFileProviderEx">source</see> into the appropriate
        /// <see cref="IStructureData"/> implementation when and only when the <see cref="IConversionContext"/>
        /// conveys an appropriate <see cref="IConversionContext">connection value</see>, indicating the
        /// requested <see cref="IEnumerable{IStructureData}">destination</see> can be resolved using
        /// the <see cref="BaseStructureDataPartialImportFactory.Import(IFileProviderEx, IImportContext)"/>
        /// command logic.
        /// </summary>
        /// <param name="source">The <see cref="IFileProviderEx"/> instance to be converted</param>
        /// <param name="destination">The destination value (which should be null!!)</param>
        /// <param name="context">An <see cref="IConversionContext"/> defining supplemental information
        /// as a means to drive or configure the conversion responsibility.</param>
        public IEnumerable<IStructureData> Convert(IFileProviderEx source,
                                                   IEnumerable<IStructureData> destination,
                                                   IConversionContext context)
        {
            // When the context cannot resolve the destination, nothing is imported, and the caller
            // gets an empty sequence rather than null.
            if (this.CanConvertTo<IEnumerable<IStructureData>>(context))
            {
                IImportContext ctx = ConversionContext.ConvertToImportContext(context);
                destination = Import(source, ctx);
            }
            return destination ?? Enumerable.Empty<IStructureData>();
        }

        #endregion

        #region Helpers

        protected string GetResourceName(short year) => GetPackageName(TaxType, year);

        /// <summary>
        /// For example, T1 and 2021 give "T1-2021-FENVALIN.DT".
        /// </summary>
        private static string GetPackageName(TaxTypeEnum type, short year)
            => string.Format("{0}-{1}-FENVALIN.DT", type, year);

        #endregion
    }

    /// <summary>
    /// Base class for converting FENVALIN content into MRQ format
    /// Don't want to transform the BRINEMEX and not the T183 (which in fact is the MRQ)
    /// </summary>
    public class FENVALINMessageImporter : StructureDataXmlPartialImporter
    {
        #region Fields

        private const string _LanguageArg = "language";

        #endregion

        #region Constructor

        public FENVALINMessageImporter(string name, short year, string xslName) : base(name)
        {
            TaxYear = year;
            XSLName = xslName
                   ?? throw new ArgumentNullException(nameof(xslName));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the tax year provided to the constructor.
        /// This is not a year restriction but rather a documentation about which
        /// flat-wrapper call is about to take place.
        /// </summary>
        protected short TaxYear { get; }

        /// <summary>
        /// Gets the XSL transform name based on <see cref="TaxYear"/>.
        /// </summary>
        protected string XSLName { get; }

        #endregion

        #region BasePartialImporter s

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay => string.Format("{0} ({1})", Name, TaxYear);

        /// <summary>
        /// Overrides to the base <see cref="IsSupported(IFileProviderEx)"/> by ensuring the
        /// <see cref="IFileProviderEx"/> is an instance of <see cref="FENVALINFileProvider"/>.
        /// </summary>
        /// <param name="provider">The <see cref="IFileProviderEx"/> conveying the import data</param>
        public override bool IsSupported(IFileProviderEx provider) => base.IsSupported(provider) && provider is FENVALINFileProvider;

        /// <summary>
        /// Imports the FENVALIN <see cref="T183"/> turned into the MRQ format.
        /// </summary>
        /// <param name="provider">The <see cref="IFileProviderEx"/> conveying the import data</param>
        /// <param name="context">The <see cref="IImportContext"/> defining parameters and configuration driving the import responsibility</param>
        /// <returns>An <see cref="IEnumerable{IStructureData}"/></returns>
        public override IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
           => base.Import(provider, context).ToList();

        /// <summary>
        /// Transforms the FENVALIN <see cref="T183"/>.
        /// </summary>
        /// <param name="provider">The <see cref="IFileProviderEx"/> conveying the source data</param>
        /// <param name="context">The <see cref="IImportContext"/> defining parameters and configuration driving the import</param>
        /// <returns>The resulting <see cref="XElement"/></returns>
        /// <exception cref="ConversionException"></exception>
        protected override XElement ReadXml(IFileProviderEx provider, IImportContext context)
        {
            XElement root = null;
            try
            {
                // The result is not type-checked here. A provider that is not a FENVALINFileProvider
                // fails inside the try and is reported as InvalidImportInput.
                XDocument doc = (provider as FENVALINFileProvider).Document;

                XTransform xsl = Configure.LibraryProvider.LoadTransform(XSLName, context)
                    ?? throw new ConversionException(ConversionErrorCode.PluginInvalidPath, string.Format("{0} {1}", Name, TaxYear));

                XsltArgumentList args = new XsltArgumentList();
                // The GlobalValues "Language" entry must be a LanguageEnum or null. Any other type
                // fails the cast and surfaces as InvalidImportInput.
                args.AddParam(_LanguageArg, string.Empty, _ConvertLanguageToMRQFormat(context.GlobalValues["Language"]));

                // A transform with no output document yields a null root rather than an exception.
                root = xsl.Transform(doc, args)?.Root;
            }
            catch (Exception e)
            {
                // Every failure, including the missing transform ConversionException above, is
                // rewrapped as InvalidImportInput, with the original kept as the inner exception.
                throw new ConversionException(ConversionErrorCode.InvalidImportInput, e);
            }
            return root;
        }

        private static string _ConvertLanguageToMRQFormat(object language)
        {
            LanguageEnum enumLanguage = LanguageEnum.English;
            if (language != null)
                enumLanguage = (LanguageEnum)language;

            // Only French maps to "Fr". Every other language, and null, maps to "En".
            return LanguageEnum.French == enumLanguage ? "Fr" : "En";
        }

        #endregion
    }

    /// <seealso cref="BRINEMEX.IO.Conversions.KeywordBufferImporter" />
    public class WiglTextImporter : KeywordBufferImporter
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WiglTextImporter"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public WiglTextImporter(string name) : base(name)
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the WIGL text from the incoming provider and converts it to bytes
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="context">The context.</param>
        protected override byte[] ReadBytes(IFileProviderEx provider, IImportContext context)
        {
            string wigl = ReadWiglString(provider, context);
            return ConvertWiglToBytes(wigl, context);
        }

        /// <summary>
        /// Reads the wigl string from the incoming provider.
        /// </summary>
        protected virtual string ReadWiglString(IFileProviderEx provider, IImportContext context)
        {
            if (!IsSupported(provider))
                throw new ConversionException(ConversionErrorCode.ErrorInvalidSourceType);

            string str = null;
            // The whole stream is decoded with the provider's own encoding and then converted to
            // bytes with the legacy encoding. Characters outside that encoding may not survive the
            // conversion. Disposing the reader also disposes the provider's underlying stream.
            using (StreamReader reader = new StreamReader(provider.UnderlyingStream, provider.UnderlyingStreamEncoding))
                str = reader.ReadToEnd();

            ConversionCore.TraceData("wigl", str);
            return str;
        }

        /// <summary>
        /// Converts the WIGL to bytes.
        /// </summary>
        protected byte[] ConvertWiglToBytes(string wigl, IImportContext context)
        {
            // convert the wigl to byte array
            byte[] wigBytes = BinaryHelper.LegacyDataEncoding.GetBytes(wigl);

            // call the flat wrapper function

            uint numberOfBytes = FlatWrapper.MAX_REC_LEN;
            // The buffer capacity is fixed and passed to the native call as buffLen. Output that
            // does not fit is not handled here.
            byte[] data = new byte[(int)numberOfBytes];
            uint bytesRead = 0;

            // ApplicantID must be present in GlobalValues and convertible to an int. A missing key
            // gives a null value, which Convert.ToInt32 turns into 0 rather than throwing.
            int applicantId = Convert.ToInt32(context.GlobalValues["ApplicantID"]);

            // The language argument is always English here, whatever language the import context
            // carries.
            int result = FlatWrapper.Web2DT_Xlat_Safe(chLang: CultureUtility.GetSingleCharLanguage(LanguageEnum.English),
                                                      nYearYYYY: context.TaxYear,
                                                      memberId: applicantId,
                                                      buff: wigBytes,
                                                      buffLen: (uint)wigBytes.Length,
                                                      buffOut: data,
                                                      maxCount: numberOfBytes,
                                                      cbLen: ref bytesRead);

            // Only a positive result counts as success. The fixed-size buffer is then trimmed to
            // bytesRead, so callers never see the unused tail. A zero or negative result discards
            // any partial output and surfaces as ErrorConvert.
            if (result > 0)
            {
                Array.Resize(ref data, (int)bytesRead);
            }
            else
                throw new ConversionException(ConversionErrorCode.ErrorConvert);
            return data;
        }

        /// <summary>
        /// Wigl Beautifier. It will beautify the WIGL into a parsable WIGL text.
        /// </summary>
        public static string WiglBeautifier(string unformatted)
        {
            // Only text starting with "~" is split. Anything else, including null, empty or
            // whitespace text, is returned unchanged.
            if (!string.IsNullOrWhiteSpace(unformatted) && unformatted.StartsWith("~"))
            {
                // Paired ~K…~/K and ~U…~/U blocks are matched lazily so each pair stays on one
                // line. Any other "~" token runs up to the next "~". Each match is written as its
                // own line.
                MatchCollection matches = Regex.Matches(unformatted, @"~NN(^~NN)*|~K.*?~/K|~U.*?~/U|~[^~]*");
                StringBuilder beautified = new StringBuilder();
                foreach (Match match in matches)
                {
                    beautified.AppendLine(match.Value);
                }
                return beautified.ToString();
            }
            return unformatted;
        }

        #endregion
    }

    /// <summary>
    /// The module context
    /// </summary>
    /// <seealso cref="IConversionContext" />
    public class ModuleContext : IConversionContext, IEnumerable<KeyValuePair<string, object>>
    {
        #region Items

        /// <summary>
        /// A ConcurrentDictionary lets the context be shared across threads. Each single Add,
        /// AddOrUpdate or Get is atomic, but a sequence of calls is not.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> Items = new ConcurrentDictionary<string, object>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(string key, object value)
        {
            // On an existing key, a non-null stored value wins and the new value is ignored. A
            // second Add can only fill a key whose current value is null.
            Items.AddOrUpdate(key, value, (k, current) => current != null ? current : value);
        }

        /// <summary>
        /// Adds or updates in the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void AddOrUpdate(string key, object value)
        {
            // On an existing key, a null argument leaves the stored value in place, so neither
            // AddOrUpdate nor the indexer setter can clear a key. On a new key, null is stored as
            // given.
            Items.AddOrUpdate(key, value, (k, current) => value != null ? value : current);
        }

        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public object Get(string key) => Items.GetOrAdd(key, (object)null);

        #endregion

        #region IEnumerable Support

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerator{KeyValuePair}" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => Items.GetEnumerator();

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();

        #endregion

        #region Instance Indexer

        /// <summary>
        /// The setter goes through AddOrUpdate, so assigning null never overwrites an existing
        /// value.
        /// </summary>
        public object this[string key]
        {
            set => AddOrUpdate(key, value);
            get => Get(key);
        }

        #endregion
    }
}
