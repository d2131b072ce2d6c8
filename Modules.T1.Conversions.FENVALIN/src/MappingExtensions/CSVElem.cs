using System;
using System.Text;
using System.Xml.Linq;
using BRINEMEX.IO.Mapping;
using BRINEMEX.IO.Mapping.DSL;
using BRINEMEX.IO.Tools;

namespace Modules.T1.Conversions.FENVALIN.MappingExtensions
{
    /// <summary>
    /// Root csv construction element.
    /// </summary>
    public class CSVElem : ContainerElem, IMappingTransformation
    {
        #region Fields

        // define namespace
        public static readonly XNamespace nscsv = "http://solbenor.ca/conversions/v1/mapping/csv";

        // define wrapper name
        public static readonly XName ElementName = nscsv + "csv";

        // define end of row separator CR + LF
        public static readonly String EndOfRowSeparator = Environment.NewLine;

        #endregion

        #region Methods

        /// <summary>
        /// Root CSV element: each non-empty text result becomes one row, joined by the end-of-row
        /// separator.
        /// </summary>
        public static CSVElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var el = MapHelper.GetNamedElement(source, ElementName);

            //----- createLike ------
            var newWrapper = new CSVElem();
            newWrapper.AppendCompiledNodes(el, compiler, context);
            //-----------------------

            return newWrapper;
        }

        public XElement Serialize()
        {
            return new XElement(ElementName, TemplatedNodes);
        }

        public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            var content = new StringBuilder();
            foreach (var obj in ApplyInternal(source, mapper, context))
            {
                if (obj is XText xt)
                {
                    // Empty results are skipped entirely, so they add neither a blank row nor a
                    // separator.
                    if (!String.IsNullOrEmpty(xt.Value))
                    {
                        // The separator goes before every row but the first, so the output has no
                        // trailing newline.
                        if (content.Length > 0)
                        {
                            // Environment.NewLine is CR+LF only on Windows; on other platforms
                            // this is LF alone.
                            content.Append(EndOfRowSeparator);
                        }
                        content.Append(xt.Value);
                    }
                }
            }

            // create a wrapper for the contents, because we don't want to save it here, just return it.
            // Since it's not yet serialized, we need to wrap the results
            var contentWrapper = new XRawText(content.ToString());
            // return the wrapped result,
            return contentWrapper;
        }

        #endregion
    }
}
