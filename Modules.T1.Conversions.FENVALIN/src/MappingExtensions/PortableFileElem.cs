/*
 * Mapping element that gathers the text produced by its child nodes into one string and returns it
 * wrapped as a serialized portable file. The file's name comes from an attribute value template in
 * the element's own namespace. Compile reads that attribute and the child nodes from the mapping
 * source. Apply runs the children against an input element, concatenates their text results and
 * builds the file. GetFileName reduces the evaluated name to a bare file name.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.IO.Mapping;
using BRINEMEX.IO.Mapping.DSL;
using BRINEMEX.IO.Tools;

namespace Modules.T1.Conversions.FENVALIN.MappingExtensions
{
    public class PortableFileElem : ContainerElem, IMappingTransformation
    {
        #region Fields

        public static readonly XNamespace pfns = "http://solbenor.ca/conversions/v1/mapping/portable-file";
        public static readonly XName ElementName = pfns + "portable-file";

        /// <summary>
        /// Uses existing exposed property of the PortableFile type
        /// The attribute holds a value template that results in a filename.
        /// </summary>
        private static readonly XName FileNameAttributeName = pfns + "file-name";

        #endregion

        #region Properties

        private AttributeValueTemplate FileNameTemplate { get; set; }

        #endregion

        #region Methods

        public static PortableFileElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var el = MapHelper.GetNamedElement(source, ElementName);
            // The file-name attribute is looked up in the portable-file namespace, so an
            // unprefixed file-name attribute is not picked up.
            var fileName = el.Attribute(FileNameAttributeName);

            //----- createLike ------
            var newWrapper = new PortableFileElem
            {
                FileNameTemplate = AttributeValueTemplate.Compile(fileName, context)
            };
            newWrapper.AppendCompiledNodes(el, compiler, context);
            //-----------------------

            return newWrapper;
        }

        public XElement Serialize()
        {
            return new XElement(ElementName, FileNameTemplate?.Serialize(), TemplatedNodes);
        }

        public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            var content = new StringBuilder();
            foreach (var obj in ApplyInternal(source, mapper, context))
            {
                if (obj is XText xt)
                {
                    // Non-text results are dropped, and text is joined with no separator.
                    content.Append(xt.Value);
                }
            }

            // create a wrapper for the contents, because we don't want to save it here, just return it.
            // Since it's not yet serialized, we need to wrap the results
            var contentWrapper = new XRawText(PortableFile.CreateFromText(GetFileName(source, context), content.ToString()).Serialize());
            // return the wrapped result, 
            return contentWrapper;
        }

        private string GetFileName(XElement source, MappingContext context)
        {
            var fileName = FileNameTemplate.Evaluate(source, context);
            // An empty evaluation gets a random name, and a value containing either directory
            // separator is cut to its last segment; for example, 'out/data.csv' becomes
            // 'data.csv'.
            if (String.IsNullOrEmpty(fileName))
            {
                fileName = Path.GetRandomFileName();
            }
            else if (fileName.Contains(Path.DirectorySeparatorChar) || fileName.Contains(Path.AltDirectorySeparatorChar))
            {
                fileName = Path.GetFileName(fileName);
            }

            return fileName;
        }

        /// <summary>
        /// Calls to this are removed unless DEBUG is defined, and it is further gated by the
        /// IsDebug setting; it writes the decoded file bytes under the temp path using the file's
        /// own name.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        static void _DebugDump(PortableFile portableFile)
        {
            if (ConfigValues.Instance.IsDebug)
            {
                var buf = portableFile.GetDecodedBytes();
                File.WriteAllBytes(Path.Combine(ConfigValues.Instance.TempPath, portableFile.FileName), buf);
            }
        }
        #endregion
    }
}
