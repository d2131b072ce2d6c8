/*
 * Holds the AFR module's registration and runtime settings. Container builds one AFRImportFactory
 * for the current active years, registers it with ConversionCore, and wraps it in an
 * AFRConverterFactory registered under the module name. Parameters live in one shared
 * ModuleContext, where MinSupportedYear narrows ActiveYears, which IsActiveYear and the importers
 * consult.
 */
namespace Modules.T1.Conversions.AFR
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces.Misc;
    using BRINEMEX.Infrastructure.Interfaces.Providers;
    using BRINEMEX.Infrastructure.Keywords;
    using BRINEMEX.IO;
    using BRINEMEX.IO.Conversions;
    using BRINEMEX.Portable.Data;

    /// <summary>
    /// Configuration class for AFR module.
    /// </summary>
    public static class Configure
    {
        /// <summary>
        /// Name of Module.
        /// </summary>
        public const string Name = "[AFRT1]";

        /// <summary>
        /// Parameter name change behaviour of import process.
        /// When this name is present and is true, only PERSINFC and BUSINCC it emitted.
        /// </summary>
        public const string ExcludeCarryOverParamName = "ExcludeCarryOver";

        /// <summary>
        /// T5008 Maximum.
        /// </summary>
        public const string MaxT5008ParamName = "MaxT5008";

        /// <summary>
        /// Minimum Supported Year Name.
        /// </summary>
        public const string MinSupportedYearParamName = "MinSupportedYear";

        public const string FetchStructurePath = "FetchStructurePath";

        public const string FetchStructureID = "FetchStructureID";

        /// <summary>
        /// DI container.
        /// </summary>
        /// <param name="registerInstance">Registration function.</param>
        public static void Container(BRINEMEX.Infrastructure.Configuration.RegisterInstanceDelegate registerInstance)
        {
            // ActiveYears is read here, so the factory's year list keeps the minimum in force at
            // registration. A later Parameter call changes IsActiveYear but not which importers
            // were registered.
            IPartialImportFactory importerFactory = new AFRImportFactory(Name, ActiveYears);
            ConversionCore.RegisterFactory(registerInstance, importerFactory);
            IDataConverterFactory converterFactory = new AFRConverterFactory(importerFactory);
            registerInstance(typeof(IDataConverterFactory), Name, converterFactory);
        }

        public static bool IsActiveYear(short year)
        {
            var result = ActiveYears.Contains(year);
            System.Diagnostics.Trace.WriteLineIf(!result, $"Year { year } not supported by AFR module");
            return result;
        }

        /// <summary>
        /// Default settings; Parameter overwrites or adds entries by name, and Parameters exposes
        /// all of them.
        /// </summary>
        static readonly IConversionContext ModuleContext = new ModuleContext
        {
            { ExcludeCarryOverParamName, false }, // true, false
            { MaxT5008ParamName, AFRSpec.MaxT5008Slips },
            { MinSupportedYearParamName, AFRSpec.MinSupportedYear }
        };

        public static IEnumerable<short> ActiveYears
        {
            get
            {
                // dynamic lets Math.Max bind to the boxed value stored in the context. With
                // MinSupportedYear set to 2019 the getter yields 2019 through 2025.
                short minSupportedYear = Math.Max(AFRSpec.MinSupportedYear, (dynamic)ModuleContext[MinSupportedYearParamName]);
                return AFRSpec.SupportedYears.Where(y => y >= minSupportedYear).OrderBy(y => y);
            }
        }

        public static void Parameter(string name, object value)
        {
            if (name == MinSupportedYearParamName)
            {
                // A null conversion result becomes 0, which the clamp raises to 2016; likewise
                // 2010 is stored as 2016 and 2019 stays 2019.
                var v = Conversion.ConvertToShort(value).GetValueOrDefault();
                value = Math.Max(AFRSpec.MinSupportedYear, v);
            }
            ModuleContext[name] = value;
        }

        public static IEnumerable<KeyValuePair<string, object>> Parameters => ModuleContext;

        /// <summary>
        /// Created on first use of LibraryProvider and then shared; Lazy's default mode builds it
        /// once even under concurrent first access.
        /// </summary>
        static readonly System.Lazy<ILibraryProvider> LibraryProviderLoader = new System.Lazy<ILibraryProvider>(()=>
        {
            return new BRINEMEX.Factory.Source.Internal.SimpleLibraryProvider();
        });

        internal static ILibraryProvider LibraryProvider => LibraryProviderLoader.Value;
    }
}
