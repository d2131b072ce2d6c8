/*
 * Imports a loaded provider's XML by running mapping programs from a per-year package that the
 * library provider supplies. ReadXml runs a down map into an intermediate form and then an up map
 * into structure XML checked against a schema, and the base class turns that XML into structure
 * data. The same package also backs a JSON view, which runs only the down map, and a string view
 * that selects a JSON path from it. Binary records come from structure data through an inner
 * StructureDataConverter. Both mapping paths pick the package from the year that the provider's
 * namespace maps to, not from the context's tax year.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Conversions.Converters;
using BRINEMEX.IO.Conversions.BRINEMEX;
using BRINEMEX.IO.Extensions;
using BRINEMEX.IO.Mapping;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords.Binary;

using Modules.T2.Conversions.AFR.Extensions;
using Modules.T2.Conversions.AFR.Helpers;

namespace Modules.T2.Conversions.AFR
{
    public class AFRMapImporter
        : StructureDataXmlPartialImporter
        , IConvertTo<IEnumerable<IBinaryRecord>>, IDataConverter<IFileProviderEx, IEnumerable<IBinaryRecord>>
        , IConvertTo<String>, IDataConverter<IFileProviderEx, String>
        , IConvertTo<JObject>, IDataConverter<IFileProviderEx, JObject>
        , IConvertTo<IEnumerable<IStructureData>>, IDataConverter<IFileProviderEx, IEnumerable<IStructureData>>
        , IDataConverter<IEnumerable<IStructureData>, IEnumerable<IBinaryRecord>>
    {
        /// <summary>
        /// Lazy&lt;T&gt; runs the supplied factory once, on first use of LibraryProvider, and
        /// caches the result.
        /// </summary>
        protected readonly Lazy<ILibraryProvider> LibraryProviderLoader;

        public AFRMapImporter(string name, Func<ILibraryProvider> getLibraryProvider)
            : base(name)
        {
            RemoveEmptyEntries = true;
            LibraryProviderLoader = new Lazy<ILibraryProvider>(getLibraryProvider);
            // Used only for the structure data to binary records step.
            _InnerConverter = new StructureDataConverter();
        }

        public TaxTypeEnum TaxType => TaxTypeEnum.T2;

        /// <summary>
        /// Restricts the base check to providers loaded as AFRFileProvider.
        /// </summary>
        public override Boolean IsSupported(IFileProviderEx provider) => base.IsSupported(provider) && (provider is AFRFileProvider);

        protected override XElement ReadXml(IFileProviderEx provider, IImportContext context)
        {
            if (!IsSupported(provider))
                throw new ConversionException(ConversionErrorCode.ProviderIsNotSupported);

            XElement data = null;
            // ConversionExceptions pass through unchanged, and any other exception is wrapped as
            // Unexpected.
            try
            {
                XDocument src = provider.GetData();
                String ns = provider.GetYearNamespace();
                // The year comes from the namespace again; with the current table every supported
                // namespace maps to 2023.
                short? year = AFRSpec.GetYear(ns);
                if (year == null)
                    throw new ConversionException(ConversionErrorCode.WrongData, $"'{ns}'");

                // For year 2023 the resource name is "T2-2023-AFR.DT".
                string resourceName = GetResourceName(year.Value);
                // A missing package throws WrongData, with the resource name as its detail.
                var file = LibraryProvider.GetMappingPackageFile(provider.TaxType, year.Value, context.Version, resourceName)
                    ?? throw new ConversionException(ConversionErrorCode.WrongData, resourceName);

                // The down and up steps both get the same context updater, and the up step's
                // output schema is loaded from the same package file.
                data = MappingCore.StartProgramFrom(file)
                    .StartDownStep(DownMapName)
                        .SetContextUpdater(ctx => UpdateContext(ctx, context))
                    .EndStep()
                    .StartUpStep(UpMapName)
                        .SetContextUpdater(ctx => UpdateContext(ctx, context))
                        .AddOutputSchema(String.Empty, MappingCore.LoadSchema(file, StructureXSD))
                    .EndStep()
                    .Transform(src);
            }
            catch (ConversionException) { throw; }
            catch (Exception ex) { throw new ConversionException(ConversionErrorCode.Unexpected, ex); }

            return data;
        }

        /// <summary>
        /// Map names inside the package: the down map gives the intermediate form, and the up map
        /// gives structure XML.
        /// </summary>
        const String DownMapName = @"AFRT2-XF";
        const String UpMapName = @"XF-BRINEMEX";
        const String StructureXSD = "Structure_.xsd";
        const String DotCorExtension = ".cor";

        /// <summary>
        /// Adds TaxType as text, TaxYear, and a .cor file name chosen in order from the
        /// "DotCorFileName" global, then the "K28856" global, then a random name.
        /// </summary>
        private static void UpdateContext(MappingContext context, IImportContext importContext)
        {
            context.AddGlobalParameter(@"TaxType", $"{importContext.TaxType}");
            context.AddGlobalParameter(@"TaxYear", importContext.TaxYear);

            // RandomDotCorFileName makes a new name on each read, so when neither global is set
            // the down and up steps each get a different name.
            var dotCorFileName
                = importContext.GetGlobalValue<String>(@"DotCorFileName") // param
                ?? importContext.GetGlobalValue<String>(@"K28856")
                ?? RandomDotCorFileName;
            context.AddGlobalParameter(@"DotCorFileName", dotCorFileName);
        }

        /// <summary>
        /// Turns the conversion context into an import context first, so that the JSON path uses
        /// the same parameters as ReadXml.
        /// </summary>
        private static void UpdateContext(MappingContext context, IConversionContext conversionContext)
        {
            var importContext = ConversionContext.ConvertToImportContext(conversionContext);
            UpdateContext(context, importContext);
        }

        private static String RandomDotCorFileName
            => FileNameGenerator.NewRandomFileName(DotCorExtension);

        /// <summary>
        /// Decided by the interfaces this class implements; the context is not consulted.
        /// </summary>
        public Boolean CanConvert(Type sourceType, Type destinationType, IConversionContext context) =>
            this.ImplementsConversion(sourceType, destinationType);

        public Boolean CanConvertTo(Type destinationType, IConversionContext context) =>
            CanConvert(typeof(IFileProviderEx), destinationType, context);

        /// <summary>
        /// Dispatches only IFileProviderEx sources to String, JObject or binary records. Any other
        /// source, and a destination of structure data, leaves the result null.
        /// </summary>
        public Object Convert(Type sourceType, Object source, Type destinationType, IConversionContext context)
        {
            Object result = default;
            if (CanConvert(sourceType, destinationType, context))
            {
                if (source is IFileProviderEx fp)
                {
                    if (destinationType.Matches<String>())
                        result = Convert(fp, Null.As<String>(), context);
                    else if (destinationType.Matches<JObject>())
                        result = Convert(fp, Null.As<JObject>(), context);
                    else if (destinationType.Matches<IEnumerable<IBinaryRecord>>())
                        result = Convert(fp, Null.As<IEnumerable<IBinaryRecord>>(), context);
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the base Import, which reads its XML through ReadXml. A null import result becomes
        /// an empty array.
        /// </summary>
        public IEnumerable<IStructureData> Convert(IFileProviderEx source, IEnumerable<IStructureData> destination, IConversionContext context)
        {
            if (CanConvertTo(typeof(IEnumerable<IStructureData>), context))
            {
                var ctx = ConversionContext.ConvertToImportContext(context);
                destination = Import(source, ctx);
            }

            return destination ?? new IStructureData[0];
        }

        /// <summary>
        /// Returns an empty array when the inner converter refuses the types or returns null.
        /// </summary>
        public IEnumerable<IBinaryRecord> Convert(IEnumerable<IStructureData> source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
        {
            if (_InnerConverter.CanConvert(typeof(IEnumerable<IStructureData>), typeof(IEnumerable<IBinaryRecord>), context))
                destination = _InnerConverter.Convert(source, destination, context);

            return destination ?? new IBinaryRecord[0];
        }

        /// <summary>
        /// Chains provider to structure data and then to binary records, so one ReadXml run feeds
        /// both steps.
        /// </summary>
        public IEnumerable<IBinaryRecord> Convert(IFileProviderEx source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
        {
            IEnumerable<IStructureData> sda = Convert(source, Null.As<IEnumerable<IStructureData>>(), context);
            destination = Convert(sda, destination, context);

            return destination ?? new IBinaryRecord[0];
        }

        /// <summary>
        /// Chooses the package the same way ReadXml does, but takes the version from
        /// context.GetVersion() and runs only the down map.
        /// </summary>
        public JObject Convert(IFileProviderEx source, JObject destination, IConversionContext context)
        {
            if (!IsSupported(source))
                throw new ConversionException(ConversionErrorCode.ProviderIsNotSupported);

            try
            {
                XDocument src = source.GetData();
                String ns = source.GetYearNamespace();
                short? year = AFRSpec.GetYear(ns);
                if (year == null)
                    throw new ConversionException(ConversionErrorCode.WrongData, $"'{ns}'");

                string resourceName = GetResourceName(year.Value);

                var program = MappingCore.StartProgramFrom(
                        LibraryProvider.GetMappingPackageFile(
                            source.TaxType,
                            year.Value,
                            context.GetVersion(),
                            resourceName)
                        ?? throw new ConversionException(ConversionErrorCode.WrongData, resourceName));

                // SerializeXNode writes the root element name as a top-level property, and the
                // string conversion later reads the "XF" property from it.
                destination = JObject.Parse(JsonConvert.SerializeXNode(program
                    .StartDownStep(DownMapName)
                        .SetContextUpdater(ctx => UpdateContext(ctx, context))
                    .EndStep()
                    .Transform(src)));
            }
            catch (ConversionException) { throw; }
            catch (Exception ex) { throw new ConversionException(ConversionErrorCode.Unexpected, ex); }

            return destination;
        }

        /// <summary>
        /// Requires a JSONPATH value in the context. With a null source, or with a null or empty
        /// path, the incoming destination is returned unchanged.
        /// </summary>
        public String Convert(IFileProviderEx source, String destination, IConversionContext context)
        {
            if ((source != null) && CanConvertTo(typeof(String), context))
            {
                var path = (String)context[@"JSONPATH"];
                if (!String.IsNullOrEmpty(path))
                {
                    try
                    {
                        // A missing "XF" property or a path that matches nothing gives null. Every
                        // exception here, including ConversionExceptions from the JSON conversion,
                        // is wrapped as Unexpected.
                        destination = Convert(source, Null.As<JObject>(), context)[@"XF"]?.SelectToken(path)?.ToString();
                    }
                    catch (Exception ex) { throw new ConversionException(ConversionErrorCode.Unexpected, ex); }
                }
            }
            return destination;
        }

        private ILibraryProvider LibraryProvider => LibraryProviderLoader.Value;

        IDataConverter<IEnumerable<IStructureData>, IEnumerable<IBinaryRecord>> _InnerConverter { get; }

        protected string GetResourceName(short year) =>
            GetResourceName(this.TaxType, year);

        /// <summary>
        /// TaxTypeEnum.T2 and 2023 give "T2-2023-AFR.DT".
        /// </summary>
        protected static string GetResourceName(TaxTypeEnum type, short year) =>
            $"{type}-{year}-AFR.DT";
    }
}
