using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Utilities.Tools;

namespace MelvaBex.CATax.Library.Client.Extensions
{
    public static class ILibraryProviderExtensions
    {
        /// <summary>
        /// Returns false without calling the provider when the provider or path is null.
        /// </summary>
        public static bool AddResource(this ILibraryProvider provider, IResourceInstance instance, ResourcePathBuilder resourcePath)
        {
            var isSuccess = false;
            if (provider != null && resourcePath != null)
                isSuccess = provider.AddResource($"{resourcePath.TaxType}", resourcePath.TaxYear, instance, true, $"{resourcePath.Version}");
            return isSuccess;
        }
        public static IResourceInstance GetResource(this ILibraryProvider provider, ResourcePathBuilder resourcePath)
        {
            IResourceInstance res = null;

            if (provider != null && resourcePath != null)
                res = provider.GetResource($"{resourcePath.TaxType}", resourcePath.TaxYear, resourcePath.ResourceNames.FirstOrDefault(), $"{resourcePath.Version}");

            return res;
        }
        public static IEnumerable<IResourceInstance> GetResources(this ILibraryProvider provider, ResourcePathBuilder resourcePath)
        {
            // A null provider or path yields an empty sequence, never null.
            if (provider != null && resourcePath != null)
                return provider.GetResources($"{resourcePath.TaxType}", resourcePath.TaxYear, null, $"{resourcePath.Version}");

            return Enumerable.Empty<IResourceInstance>();
        }

#if LIBRARY_PROVIDER_VERSIONS // ILibraryProvider.GetVersion/GetVersions of an older provider interface; nothing calls these two
        /// <summary>
        /// These call the provider directly, so a null provider throws here.
        /// </summary>
        public static string GetVersion(this ILibraryProvider provider, TaxTypeEnum type, short year, bool stableonly = true) => provider.GetVersion($"{type}", year, stableonly);
        public static IEnumerable<string> GetAllVersions(this ILibraryProvider provider, TaxTypeEnum type, short year, bool stableonly = true) => provider.GetVersions($"{type}", year, stableonly);
#endif
    }
}
