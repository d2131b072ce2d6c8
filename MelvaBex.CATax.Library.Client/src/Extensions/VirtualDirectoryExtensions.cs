/*
 * Lets a VirtualDirectory hold a library resource as a file. The resource is fetched and
 * serialized only when the name is absent or holds null. A null directory gives null.
 */
using MelvaBex.CATax.Library.Client.Virtualization;
using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Utilities.Tools;

namespace MelvaBex.CATax.Library.Client.Extensions
{
    public static class VirtualDirectoryExtensions
    {
        public static VirtualFile GetOrAddResource(this VirtualDirectory directory, string name, Func<string, IResourceInstance> getResource, Func<IResourceInstance, byte[]> serializeResource)
        {
            return directory?.GetOrAddFile(name, (n) => VirtualFileExtensions.FromResource(getResource(n), serializeResource));
        }
    }
}
