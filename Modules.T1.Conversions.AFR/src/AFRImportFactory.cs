/*
 * Builds the AFR module's partial importer as a switch keyed on each provider's tax year, with one
 * importer registered per supported year and an exception for any other year.
 */
namespace Modules.T1.Conversions.AFR
{
    using System;
    using System.Collections.Generic;

    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces.Providers;
    using BRINEMEX.IO;
    using BRINEMEX.IO.Conversions;
    using PInvoke = Modules.T1.Conversions.FENVALIN.PInvoke;

    public class AFRImportFactory : BasePartialImportFactory
    {
        public AFRImportFactory(string name, IEnumerable<short> supportedYears = null)
            : base(name, () => AFRFileProvider.CreatePrototype(name))
        {
            // When no year list is passed, AFRSpec.SupportedYears is used. A provider whose year
            // matches no registration throws NotImplementedException carrying the year, or an
            // empty text for a null provider.
            _Importer = PartialImporterSwitch<short>.Create(name, p => p.TaxYear)
                .RegisterAll(() => supportedYears ?? AFRSpec.SupportedYears, (yy) => ChooseImporter(name, yy))
                .RegisterDefaultAction(p => { throw new NotImplementedException($"{ p?.TaxYear }"); });
        }

        /// <summary>
        /// Years from 2020 get an AFRMapImporter. Earlier years get an AFRImporter only when the
        /// native wrapper reports ready, so 2018 with the wrapper unavailable throws
        /// UnsupportedTaxYear.
        /// </summary>
        private IPartialImporter ChooseImporter(string name, short year)
        {
            IPartialImporter result = null;
            if (year >= 2020)
            {
                result = new AFRMapImporter(name);
            }
            else if (IsConfiguredForPriorYears)
            {
                result = new AFRImporter(name, year); 
            }
            return result ?? throw new ConversionException(ConversionErrorCode.UnsupportedTaxYear, $"{ year }");
        }

        public override IPartialImporter GetImporter()
        {
            return _Importer;
        }

        private IPartialImporter _Importer { get; }

        private static bool IsConfiguredForPriorYears => PInvoke.FlatWrapper.IsReady;
    }
}
