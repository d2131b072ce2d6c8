/*
 * Looks up library resources by tax type and year. The presence of a type's version file is taken
 * as proof that resources exist for that year.
 */
using System;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class ILibraryProviderExtensions
    {
        public static IResourceInstance GetResource(this ILibraryProvider libraryProvider, TaxTypeEnum type, Int32 year, string name, string version = null)
        {
            if(libraryProvider == null)
            {
                return null;
            }
            return libraryProvider.GetResource($"{type}", (Int16)year, name, version);
        }

        public static string GetVersionFileName(this ILibraryProvider e, TaxTypeEnum type, Int32 year)
        {
            // Uses the enum name and the year's last two digits without padding: T1 and 2019 give
            // "DT1WVE19", and 2005 gives "DT1WVE5".
            return $"D{type}WVE{year%100}";
        }

        public static bool HasResources(this ILibraryProvider libraryProvider, TaxTypeEnum type, Int16 year, string version = null)
        {
            bool result = false;
            if(libraryProvider != null)
            {
                var versionFileName = libraryProvider.GetVersionFileName(type, year);
                result = libraryProvider.GetResource(type, year, versionFileName, version) != null;

                // Only CA and US fall back to the previous year's version file, so CA 2020 also
                // accepts "DCAWVE19" under year 2019.
                if (!result && (type == TaxTypeEnum.CA || type == TaxTypeEnum.US))
                {
                    var taxYear = year - 1;
                    versionFileName = libraryProvider.GetVersionFileName(type, taxYear);
                    result = libraryProvider.GetResource(type, taxYear, versionFileName, version) != null;
                }
            }
            return result;
        }
    }
}
