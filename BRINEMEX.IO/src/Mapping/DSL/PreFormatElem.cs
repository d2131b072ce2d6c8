/*
 * Compiles a pre-format element whose child mappings are evaluated and joined into one text value.
 * Compile checks that with_param is a valid XML name and declares it as a variable so that child
 * XPath expressions using it compile. Apply runs the children through the container's
 * ApplyInternal and concatenates the value of each resulting node.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using BRINEMEX.IO.Extensions;

    public class PreFormatElem : ContainerElem, IMappingTransformation
    {
        public static PreFormatElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var element = source.GetNamedElement(MappingName.pre_format);
            var with_param = element.GetMandatoryAttribute(MappingName.with_param);
            try
            {
                with_param = XmlConvert.VerifyName(with_param);
                context.PushVariable(with_param,
                        ctx => null, // Ignore this value at this point (pre-mapping); use it during insert-time executions instead
                        XPathResultType.Any);
            }
            catch (Exception xexp)
            {
                // Any failure in the block above, including XmlConvert.VerifyName rejecting a name
                // such as "1x", is rethrown as a MappingException that names the attribute and
                // keeps the original as its inner exception.
                throw new MappingException(source, "'" + with_param + "' is not a valid value for the '" + MappingName.with_param.LocalName + "' attribute. Try a string that can be used as a variable.", xexp);
            }

            var format = new PreFormatElem()
            {
                ParamName = with_param
            };
            format.AppendCompiledNodes(element, compiler, context);
            return format;
        }

        public string ParamName { get; set; }

        public XElement Serialize()
        {
            return new XElement(MappingName.pre_format, new XAttribute(MappingName.with_param, this.ParamName), this.TemplatedNodes);
        }

        public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            var sb = new StringBuilder();
            foreach (var node in this.ApplyInternal(source, mapper, context))
            {
                sb.Append(node.GetValue());
            }

            // An empty concatenation returns null rather than an empty text node.
            if (sb.Length > 0)
            {
                return new XText(sb.ToString());
            }
            return null;
        }
    }
}
