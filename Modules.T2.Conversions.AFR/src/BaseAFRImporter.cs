/*
 * Picks a year-specific importer from the context's tax year and forwards imports and conversions
 * to it. Tax years from 2020 up get a new AFRMapImporter on each call, built with
 * Configure.GetLibraryProvider, and earlier years get none. Import clamps the year first and maps
 * errors to ConversionExceptions. The conversion members select a converter the same way, from the
 * conversion context's tax year, and return false or null when none applies.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.Keywords.Binary;

using Modules.T2.Conversions.AFR.Extensions;

namespace Modules.T2.Conversions.AFR
{
    public class BaseAFRImporter
        : BasePartialImporter
        , IConvertTo<IEnumerable<IBinaryRecord>>, IDataConverter<IFileProviderEx, IEnumerable<IBinaryRecord>>
        , IConvertTo<JObject>, IDataConverter<IFileProviderEx, JObject>
        , IConvertTo<String>, IDataConverter<IFileProviderEx, String>
    {
        public BaseAFRImporter(string name)
            : base(name)
        {
        }

        public override Boolean IsSupported(IFileProviderEx provider) => 
            base.IsSupported(provider) && provider is AFRFileProvider;

        public override IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
        {
            // With a maximum of 2023, year 2024 is lowered to 2023 on the context itself, and 2025
            // or later throws WrongData. Years before 2020 are not rejected here; they end in
            // ProviderIsNotSupported below.
            if (context.TaxYear == AFRSpec.MaxSupportedYear + 1)
                context.TaxYear = AFRSpec.MaxSupportedYear;
            else if (context.TaxYear > AFRSpec.MaxSupportedYear)
                throw new ConversionException(ConversionErrorCode.WrongData, $"{context.TaxYear}");

            IPartialImporter importer = SelectImporter(this.Name, context.TaxYear);
            if ((importer == null) || !importer.IsSupported(provider))
                throw new ConversionException(ConversionErrorCode.ProviderIsNotSupported);

            IEnumerable<IStructureData> result = null;
            try
            {
                // WrongData errors from the inner importer are rethrown as they are. Any other
                // exception, including other ConversionExceptions, is wrapped as Unexpected.
                result = importer.Import(provider, context);
            }
            catch (ConversionException e) when (e.ErrorCode == ConversionErrorCode.WrongData)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ConversionException(ConversionErrorCode.Unexpected, ex);
            }

            return result ?? new IStructureData[0];
        }

        /// <summary>
        /// False when no converter is selected for the context's tax year.
        /// </summary>
        public Boolean CanConvert(Type sourceType, Type destinationType, IConversionContext context)
        {
            var converter = SelectConverter(Name, context.GetTaxYear());
            return converter?.CanConvert(sourceType, destinationType, context) ?? false;
        }

        public Boolean CanConvertTo(Type destinationType, IConversionContext context) =>
            CanConvert(typeof(IFileProviderEx), destinationType, context);

        public Object Convert(Type sourceType, Object source, Type destinationType, IConversionContext context)
        {
            var converter = SelectConverter(Name, context.GetTaxYear());
            return converter?.Convert(sourceType, source, destinationType, context);
        }

        /// <summary>
        /// Falls back to an empty array, while the JObject and String overloads may return null.
        /// </summary>
        public IEnumerable<IBinaryRecord> Convert(IFileProviderEx source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
        {
            destination = Convert(typeof(IFileProviderEx), source, typeof(IEnumerable<IBinaryRecord>), context) as IEnumerable<IBinaryRecord>;
            return destination ?? new IBinaryRecord[0];
        }

        public JObject Convert(IFileProviderEx source, JObject destination, IConversionContext context)
        {
            destination = Convert(typeof(IFileProviderEx), source, typeof(JObject), context) as JObject;
            return destination;
        }

        public String Convert(IFileProviderEx source, String destination, IConversionContext context)
        {
            destination = Convert(typeof(IFileProviderEx), source, typeof(String), context) as String;
            return destination;
        }

        private IPartialImporter SelectImporter(string name, short year)
        {
            IPartialImporter importer = null;
            // 2020 and later use the mapping package. Years before 2020 had the transform-based
            // importer (AFRImporter), left out of the build: its keyword numbers (BRINEMEX_TX) and
            // its embedded transforms are in no file, so those years get no importer.
            if (year < 2020)
                importer = null;
            else 
                importer = new AFRMapImporter(name, Configure.GetLibraryProvider);

            return importer;
        }

        /// <summary>
        /// Null when no importer is chosen or when the chosen importer is not an IDataConverter.
        /// </summary>
        private IDataConverter SelectConverter(string name, short year) => SelectImporter(name, year) as IDataConverter;
    }
}
