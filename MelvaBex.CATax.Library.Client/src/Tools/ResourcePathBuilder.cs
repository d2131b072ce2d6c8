using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Utilities.Tools
{
    /// <summary>
    /// Names a library resource as a path, so that it can stand where a file name is expected:
    /// "library://{TaxType}/{TaxYear}[/{Version}]/{Name}[;{Name}...]", e.g.
    /// "library://T1/2024/dt1w1_24.dtE" or "library://T1/2024/1.2/a.xml;b.xml". Written from the
    /// calls of the library client (VirtualFileManager, ILibraryProviderExtensions); anything
    /// without the scheme is a disk path.
    /// </summary>
    public class ResourcePathBuilder
    {
        public const string Scheme = "library://";

        public TaxTypeEnum TaxType { get; set; }
        public short TaxYear { get; set; }
        public string Version { get; set; }
        public IEnumerable<string> ResourceNames { get; set; } = Enumerable.Empty<string>();

        /// <summary>
        /// False, and the builder left as it was, when the text is not a resource path.
        /// </summary>
        public static bool TryParse(string path, ref ResourcePathBuilder builder)
        {
            if (path == null || !path.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase))
                return false;

            var parts = path.Substring(Scheme.Length).Split('/');
            if (parts.Length < 2 || parts.Length > 4
                || !Enum.TryParse(parts[0], false, out TaxTypeEnum type) || !Enum.IsDefined(typeof(TaxTypeEnum), type)
                || !short.TryParse(parts[1], out short year))
                return false;

            var version = parts.Length == 4 ? parts[2] : null;
            var names = parts.Length > 2 ? parts[parts.Length - 1].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];

            builder = builder ?? new ResourcePathBuilder();
            builder.TaxType = type;
            builder.TaxYear = year;
            builder.Version = version;
            builder.ResourceNames = names;
            return true;
        }
    }
}
