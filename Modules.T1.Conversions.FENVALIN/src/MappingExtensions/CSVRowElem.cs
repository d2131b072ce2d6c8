using System;
using System.Text;
using System.Xml.Linq;

using BRINEMEX.IO.Mapping;
using BRINEMEX.IO.Mapping.DSL;
using BRINEMEX.IO.Tools;

namespace Modules.T1.Conversions.FENVALIN.MappingExtensions
{
    /// <summary>
    /// One CSV row: text results are joined with commas. Values are not quoted or escaped, so a
    /// comma inside a value adds a column.
    /// </summary>
    public class CSVRowElem : ContainerElem, IMappingTransformation
    {
        #region Fields

        public const String ColumnSeparator = @",";

        public static readonly XName ElementName = CSVElem.nscsv + "row";

        #endregion

        #region Methods

        public static CSVRowElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var el = MapHelper.GetNamedElement(source, ElementName);

            //----- createLike ------
            var newWrapper = new CSVRowElem();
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
            var columnCount = 0;
            foreach (var obj in ApplyInternal(source, mapper, context))
            {
                if (obj is XText xt)
                {
                    // Unlike CSVElem, empty values are kept, so an empty column still gets its
                    // comma. A leading empty column also gets its comma, because columns are
                    // counted rather than inferred from the builder length.
                    if (columnCount++ > 0)
                    {
                        content.Append(ColumnSeparator);
                    }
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
