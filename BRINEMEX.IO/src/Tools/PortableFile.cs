/*
 * Carries a file's bytes as base64 text, together with a name and a content type, and converts it
 * to and from the one-line form "name|data:type;base64,content". The Create methods encode bytes
 * from a path, a stream or UTF-8 text and leave ContentType at its octet-stream default; only
 * Deserialize sets another type. Deserialize from a stream either copies the file held by a
 * PortableFileStream or reads the whole stream as UTF-8 text and parses it. GetDecodedBytes turns
 * Content back into bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using BRINEMEX.Infrastructure;
using BRINEMEX.IO.Extensions;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.IO.Tools
{
    public class PortableFile
    {
        /// <summary>
        /// FName takes everything before the first pipe, Type takes everything up to the first
        /// semicolon after data:, and Content takes the rest. For
        /// "a.txt|data:text/plain;base64,AAAA" these are a.txt, text/plain and AAAA. Because '.'
        /// does not match a newline, content spread over several lines fails to match.
        /// </summary>
        private const String _Pattern = "^(?<FName>[^\\|]+)\\|data:(?<Type>[^;]*);base64,(?<Content>.*)$";

        public String ContentType { get; private set; } = "application/octet-stream";

        protected PortableFile() { }

        public PortableFile(PortableFile other)
        {
            this.Content = other.Content;
            this.ContentType = other.ContentType;
            this.FileName = other.FileName;
        }

        public static PortableFile CreateFromFile(String filePath)
        {
            // FileName keeps the whole path as given, not just the file's name.
            String content = Convert.ToBase64String(File.ReadAllBytes(filePath));
            return new PortableFile()
            {
                FileName = filePath,
                Content = content
            }; 
        }

        public static PortableFile CreateFromStream(String fileName, Stream content)
        {
            PortableFile file = null;
            if (!String.IsNullOrWhiteSpace(fileName) && content != null)
            {
                // Copying starts at the stream's current position, so any bytes before that
                // position are left out.
                using (MemoryStream bytes = new MemoryStream())
                {
                    // The bytes are kept as they are, as CreateFromFile keeps them.
                    content.CopyTo(bytes);
                    String streamContent = Convert.ToBase64String(bytes.ToArray());

                    file = new PortableFile()
                    {
                        FileName = fileName,
                        Content = streamContent
                    };
                }
            }
            return file;
        }

        public static PortableFile CreateFromText(String fileName, String content)
        {
            // UTF8.GetBytes writes no byte order mark, and a null content throws
            // ArgumentNullException.
            String b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(content));

            return new PortableFile()
            {
                FileName = fileName,
                Content = b64
            };
        }

        public String FileName { get; private set; }

        public String Content { get; private set; }

        public Boolean IsEmpty { get { return String.IsNullOrEmpty(this.Content); } }

        public Byte[] GetDecodedBytes()
        {
            // Trailing '\0' characters are cut before decoding. The stream overload of Deserialize
            // can leave them, because GetBuffer returns the whole internal buffer, whose unused
            // tail is zero bytes.
            return (this.Content != null) ? Convert.FromBase64String(this.Content.TrimEnd('\0')) : null;
        }

        public static PortableFile Deserialize(String source)
        {
            PortableFile file = null;

            if (!String.IsNullOrEmpty(source))
            {
                Match match = Regex.Match(source, _Pattern);

                if (match.Success)
                {
                    file = new PortableFile
                    {
                        FileName = match.Groups["FName"]?.Value?.Trim('"', ' '),
                        ContentType = match.Groups["Type"]?.Value,
                        Content = match.Groups["Content"]?.Value
                    };
                }
            }
            return file;
        }

        public static PortableFile Deserialize(Stream sourceStream)
        {
            PortableFile file = null;

            if (sourceStream is PortableFileStream)
            {
                file = new PortableFile((sourceStream as PortableFileStream).File);
            }
            else if (sourceStream != null)
            {
                using (StreamBookmark seek = StreamBookmark.Rewind(sourceStream))
                using (MemoryStream target = new MemoryStream())
                {
                    sourceStream.CopyTo(target); target.Rewind(); file = Deserialize(Encoding.UTF8.GetString(target.GetBuffer()));
                }
            }
            return file;
        }

        public String Serialize()
        {
            return this.FileName
                    + "|data:" + this.ContentType
                    + ";base64," + this.Content;
        }
    }
}
