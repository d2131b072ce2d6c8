/*
 * Converts between resource instances and raw content. DeserializeFile and DeserializeStream build
 * an uncompressed xResourceInstance whose Type is the ResourceType name. For File and XmlWord they
 * turn the bytes into Base64 text through EncodeValue, and they read other types as text. GetBytes
 * reverses this: it decompresses through GetValue, then decodes Base64 or encodes the text.
 * Serialize writes the GetBytes result to a stream.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Utilities.Tools
{
    public static class SerializeResource
    {
        public static bool Serialize(IResourceInstance source, Stream stream, Encoding encoding = null)
        {
            bool result = false;

            // The encoding matters only for text types, because BinaryWriter.Write(byte[]) writes
            // the raw bytes with no length prefix. Passing leaveOpen true keeps the caller's
            // stream open.
            if (source != null && stream != null)
            {
                // When Type names no ResourceType, GetBytes returns null, and Write then throws
                // ArgumentNullException instead of this method returning false.
                byte[] bytes = GetBytes(source, encoding);
                using (BinaryWriter writer = new BinaryWriter(stream, encoding ?? Encoding.UTF8, true))
                {
                    writer.Write(bytes);
                }
                result = true;
            }

            return result;
        }

        public static IResourceInstance DeserializeFile(
            string filePath,
            ResourceType resourceType = ResourceType.File)
        {
            // Names are upper-cased, which makes them case-insensitive keys. Only the File and
            // XmlWord types are Base64-encoded. Every other type is read as text using
            // File.ReadAllText's default encoding detection.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(filePath);
            }

            // For File and XmlWord, an empty file leaves Value null, because EncodeValue returns
            // null for no bytes.
            return new xResourceInstance
            {
                Compressed = false,
                Name = Path.GetFileName(filePath).ToUpperInvariant(),
                Type = string.Format("{0}", resourceType),
                Value = resourceType == ResourceType.File || resourceType == ResourceType.XmlWord
                    ? EncodeValue(File.ReadAllBytes(filePath), resourceType)
                    : File.ReadAllText(filePath)
            };
        }

        public static IResourceInstance DeserializeStream(
            Stream stream,
            string name,
            ResourceType resourceType = ResourceType.File)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));


            // The bookmarks bracket the copy, presumably so the positions can be restored
            // afterwards. File and XmlWord streams are encoded as Base64, and other types are read
            // as text.
            using (new StreamBookmark(stream))
            using (MemoryStream memStream = new MemoryStream())
            {
                using (new StreamBookmark(memStream))
                {
                    // The copy reads from the source stream's current position to its end. ToArray
                    // below returns every written byte, whatever memStream's position is.
                    stream.CopyTo(memStream);
                }

                // Text is read with StreamReader defaults: UTF-8 unless a byte-order mark says
                // otherwise. An empty stream gives an empty string for text types but null for
                // File and XmlWord.
                var value = resourceType == ResourceType.File || resourceType == ResourceType.XmlWord
                    ? EncodeValue(memStream.ToArray(), resourceType)
                    : new StreamReader(new MemoryStream(memStream.ToArray())).ReadToEnd();

                return new xResourceInstance
                {
                    Compressed = false,
                    Name = name.ToUpperInvariant(),
                    Type = string.Format("{0}", resourceType),
                    Value = value
                };
            }
        }

        private static string EncodeValue(
            byte[] bytes,
            ResourceType resourceType = ResourceType.File)
        {
            string value = null;

            // Null or empty bytes give null before the type is checked. Both callers pass only
            // File or XmlWord, so they never reach the throw.
            if (bytes != null && bytes.Any())
            {
                if (resourceType == ResourceType.XmlWord ||
                resourceType == ResourceType.File)
                {
                    value = Convert.ToBase64String(bytes);
                }
                else throw new NotImplementedException(string.Format("{0}", resourceType));
            }

            return value;

        }


        public static byte[] GetBytes(this IResourceInstance resource, Encoding encoding = null)
        {
            byte[] result = null;

            // TryParse ignores case, so a Type of "file" is read as File. A null resource, or a
            // Type that names no ResourceType, gives null.
            if (resource != null &&
                Enum.TryParse<ResourceType>(resource.Type, true, out ResourceType type))
            {
                var value = resource.GetValue();

                if (type == ResourceType.XmlWord ||
                    type == ResourceType.File)
                {
                    // Base64 decoding undoes EncodeValue. A null Value, as an empty file leaves,
                    // makes either branch throw ArgumentNullException.
                    result = Convert.FromBase64String(value);
                }
                else
                {
                    encoding = encoding ?? Encoding.UTF8;
                    result = encoding.GetBytes(value);
                }
            }

            return result;
        }
    }
}
