/*
 * Turns a library resource into an in-memory VirtualFile named after the resource and sized to its
 * serialized bytes.
 */
using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Utilities.Tools;
using MelvaBex.CATax.Library.Client.Virtualization;

namespace MelvaBex.CATax.Library.Client.Extensions
{
    public static class VirtualFileExtensions
    {
        public static VirtualFile FromResource(IResourceInstance resource, Func<IResourceInstance, byte[]> serializeResource)
        {
            VirtualFile file = null;
            // A null resource gives null, which VirtualDirectory.GetOrAddFile reports as
            // FileNotFoundException.
            if (resource != null)
            {
                var bytes = serializeResource(resource);
                file = new VirtualFile(resource.Name, bytes?.Length ?? 0);
                // Write leaves Position at 0, so the new file reads from its first byte.
                file.Write(bytes);
            }

            return file;
        }
    }
}
