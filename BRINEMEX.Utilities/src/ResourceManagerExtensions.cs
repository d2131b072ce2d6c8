/*
 * Looks up a resource string in a given language. A null manager, a null ID or notselected gives
 * null; otherwise each lookup builds a new culture through FromLanguage instead of the cached one.
 */
using System.Resources;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Utilities
{
    public static class ResourceManagerExtensions
    {
        public static string GetLocalizedString(this ResourceManager resourceManager,
            string resourceID, LanguageEnum language)
        {
            string value = null;

            if (resourceManager != null && resourceID != null)
            {
                if (language != LanguageEnum.notselected)
                    value = resourceManager.GetString(resourceID, CultureUtility.FromLanguage(language));
            }
            return value;
        }
    }
}
