/*
 * Extension methods that move an IResourceInstance between its compressed and plain forms and read
 * its content. ToPortable copies the four fields into a new xResourceInstance. ToOptimimalPortable
 * and DecompressResource start from that copy and then change only Value and Compressed, so they
 * leave the input unchanged. GetValue undoes StringFormatter compression, and DecompressResource
 * and GetValueAsXml (through SerializeResource.GetBytes) both read content through it.
 */
using System.IO;
using System.Xml.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Utilities.Tools
{
    public static class IResourceInstanceExtensions
    {
        public static IResourceInstance CompressResource(this IResourceInstance resource)
        {
            if (resource == null) return null;

            // With max 0, every non-empty uncompressed value is compressed. A null or empty value,
            // or an already compressed resource, comes back as a plain copy with its flag
            // unchanged.
            return resource.ToOptimimalPortable(0);
        }

        public static IResourceInstance DecompressResource(this IResourceInstance resource)
        {
            xResourceInstance result = resource != null ? (resource).ToPortable() : null;

            if (resource != null && resource.Compressed)
            {
                result.Value = resource.GetValue();
                result.Compressed = false;
            }

            return result;
        }

        public static xResourceInstance ToPortable(this IResourceInstance resource)
        {
            xResourceInstance result = null;

            if (resource != null)
            {
                result = new xResourceInstance
                {
                    Compressed = resource.Compressed,
                    Name = resource.Name,
                    Type = resource.Type,
                    Value = resource.Value
                };
            }

            return result;

        }

        public static xResourceInstance ToOptimimalPortable(this IResourceInstance resource, int max)
        {
            xResourceInstance result = resource != null ? (resource).ToPortable() : null;

            if (resource != null && !resource.Compressed)
            {
                var value = resource.Value;
                // For a null Value the null-conditional yields null, and null > max is false, so a
                // null value is left as it is. With max 100, a 150-character value is compressed
                // and a 100-character one is not.
                if (value?.Length > max)
                {
                    result.Value = StringFormatter.Compress(resource.Value);
                    result.Compressed = true;
                }
            }

            return result;
        }

        public static string GetValue(this IResourceInstance resource)
        {
            string content = resource != null ? resource.Value : null;

            if (resource != null && resource.Compressed)
            {
                content = StringFormatter.Decompress(content);
            }

            return content;
        }

        public static XElement GetValueAsXml(this IResourceInstance resource)
        {
            XDocument doc = null;

            if (resource != null)
            {
                // The type must match the enum name exactly, with case, unlike the
                // case-insensitive parse in GetBytes. On a mismatch the exception message is the
                // type, or an empty string when the type is null.
                if (resource.Type != string.Format("{0}", ResourceType.Xml))
                {
                    throw new System.InvalidOperationException(resource.Type ?? "");
                }

                using (var ms = new MemoryStream(SerializeResource.GetBytes(resource)))
                {
                    doc = XDocument.Load(ms);
                }
            }

            return doc?.Root;
        }
    }
}
