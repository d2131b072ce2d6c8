/*
 * Resource library keyed by tax type, year, name and version. It reads one or many
 * IResourceInstance, adds them with a stable flag, and updates a version's flags.
 */
using System.Collections.Generic;

using BRINEMEX.Infrastructure.Interfaces.Library;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    public interface ILibraryProvider
    {
        IResourceInstance GetResource(string type, short year, string name, bool stableonly = true, string version = null);
        /// <summary>
        /// A three-argument call binds to the overload above with stableonly true. Passing a
        /// version string as the fourth argument selects this one.
        /// </summary>
        IResourceInstance GetResource(string type, short year, string name, string version);
        IEnumerable<IResourceInstance> GetResources(string type, short year, string name, string version = null, bool stable = true);
        bool AddResource(string taxtype, short year, IResourceInstance resource, bool stable, string version);
        bool AddResources(string taxtype, short year, IEnumerable<IResourceInstance> resources, bool stable, string version);
        bool UpdateLibrary(string taxtype, short year, string version, bool setStable, bool setActive);
    }
}
