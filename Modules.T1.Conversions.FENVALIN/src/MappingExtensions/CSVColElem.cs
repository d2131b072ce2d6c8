using System;
using System.Text;
using System.Xml.Linq;
using BRINEMEX.IO.Mapping;
using BRINEMEX.IO.Mapping.DSL;
using BRINEMEX.IO.Tools;

namespace Modules.T1.Conversions.FENVALIN.MappingExtensions
{
    /// <summary>
    /// One CSV column: the text results of its content are joined with no separator.
    /// </summary>
    public class CSVColElem : ContainerElem, IMappingTransformation
    {
        public static readonly XName ElementName = CSVElem.nscsv + "col";


        #region Methods

        public static CSVColElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var el = MapHelper.GetNamedElement(source, ElementName);

            //----- createLike ------
            var newWrapper = new CSVColElem();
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
                    // Only XText results are kept; other nodes produced by the content are
                    // dropped.
                    content.Append(xt.Value ?? String.Empty);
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
