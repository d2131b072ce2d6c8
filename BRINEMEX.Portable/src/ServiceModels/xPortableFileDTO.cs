/*
 * Describes a file as base64 text, together with its name, encoding and content type, for
 * data-contract transfer, and provides a fluent builder that fills one such object. The encoding
 * travels as its web name and is looked up by name again on deserialization. The builder's setters
 * ignore missing input, so the defaults remain.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Runtime.Serialization;

namespace BRINEMEX.Portable.ServiceModels
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    [DataContract]
    public class xPortableFileDTO
    {
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public string Base64EncodedContent { get; set; }
        /// <summary>
        /// Defaults to UTF8
        /// </summary>
        [IgnoreDataMember]
        public System.Text.Encoding FileEncoding { get; set; } = System.Text.Encoding.UTF8;
        /// <summary>
        /// Serialized under the name FileEncoding. Reading a null or empty name restores UTF8, and
        /// any other name goes to Encoding.GetEncoding, which throws for a name it does not know.
        /// </summary>
        [DataMember(Name = "FileEncoding")]
        private string FileEncodingName
        {
            get { return FileEncoding?.WebName; }
            set { FileEncoding = string.IsNullOrEmpty(value) ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(value); }
        }
        /// <summary>
        /// Defaults to "application/octet-stream"
        /// </summary>
        [DataMember]
        public string ContentType { get; set; } = "application/octet-stream";

        /// <summary>
        /// Character length of the content
        /// </summary>
        [IgnoreDataMember]
        public int Length => Base64EncodedContent?.Length ?? 0;

        [IgnoreDataMember]
        string _DebuggerDisplay => $"'{FileName}' ({Length} bytes)";
    }

    public class xPortableFileBuilder
    {
        public static xPortableFileBuilder NewBuilder()
        {
            return new xPortableFileBuilder();
        }

        /// <summary>
        /// Every setter changes this same instance and returns the builder, so calls can be chained
        /// and File read at the end.
        /// </summary>
        public xPortableFileDTO File { get; } = new xPortableFileDTO();

        public xPortableFileBuilder SetFileName(string fileName)
        {
            // Null or whitespace names are ignored, which leaves the current name in place; it
            // starts as null.
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                File.FileName = fileName;
            }
            return this;
        }

        public xPortableFileBuilder SetFileEncoding(System.Text.Encoding encoding)
        {
            if (encoding != null)
            {
                File.FileEncoding = encoding;
            }
            return this;
        }

        public xPortableFileBuilder SetContent(byte[] bytes)
        {
            // Unlike the other setters, null clears the content instead of keeping the previous
            // value. As an example of the encoding, three bytes become four base64 characters.
            if (bytes != null)
            {
                File.Base64EncodedContent = System.Convert.ToBase64String(bytes);
            }
            else
            {
                File.Base64EncodedContent = null; 
            }
            return this;
        }

        public xPortableFileBuilder SetContentType(string contentType)
        {
            // Blank input keeps the current content type.
            if (!string.IsNullOrWhiteSpace(contentType))
            {
                File.ContentType = contentType;
            }
            return this;
        }
    }

}
