using System.Globalization;
using System.Reflection;
using System.Resources;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Resources {
    /// <summary>
    ///   Serves the resource classes of this part to BRINEMEX.Infrastructure.Resolver: the key
    ///   "Class.Key" (also written "BRINEMEX.Resources.Class.Key") is read from that class's
    ///   resources in the given culture. An unknown class or key gives null.
    /// </summary>
    public class ResourceProvider : IResourceProvider {
        private const string prefix = "BRINEMEX.Resources.";
        private static readonly Assets assets = new Assets();

        public object Assets {
            get {
                return assets;
            }
        }

        public string GetStringResource(string key, CultureInfo culutre = null) {
            if (string.IsNullOrEmpty(key)) return null;
            if (key.StartsWith(prefix)) key = key.Substring(prefix.Length);
            int dot = key.IndexOf('.');
            if (dot <= 0) return null;
            var manager = typeof(Assets).Assembly.GetType(prefix + key.Substring(0, dot))?
                .GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as ResourceManager;
            try {
                return manager?.GetString(key.Substring(dot + 1), culutre);
            }
            catch (MissingManifestResourceException) {
                // A class whose texts are not shipped.
                return null;
            }
        }
    }
}
