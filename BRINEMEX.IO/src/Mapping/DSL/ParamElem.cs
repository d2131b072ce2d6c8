/*
 * Declares a named mapping parameter. Compile registers it as a global parameter with no value and
 * pushes a placeholder variable so that XPath referring to it compiles. Apply pushes the real
 * value, taken from the supplied global parameters or, failing that, from the default attribute.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System.Xml.Linq;
    using System.Xml.XPath;

    public class ParamElem : IMappingAction
    {
        public static ParamElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var element = source.GetNamedElement(MappingName.param);

            var name = XName.Get(element.GetMandatoryAttribute(MappingName.name));
            var default_value = element.GetOptAttribute(MappingName.@default);

            context.AddGlobalParameter(name, null);

            var node = new ParamElem()
            {
                Name = name,
                DefaultValue = default_value
            };
            context.PushVariable(node.Name,
                ctx => null, // Ignore this value at this point (pre-mapping); use it during insert-time executions instead
                XPathResultType.Any);
            return node;
        }

        public XName Name { get; set; }

        public string DefaultValue { get; set; }

        public XElement Serialize()
        {
            var element = new XElement(MappingName.param, new XAttribute(MappingName.name, $"{this.Name}"));

            // A null or empty default writes no attribute, so it comes back as absent.
            if (!string.IsNullOrEmpty(this.DefaultValue))
            {
                element.Add(new XAttribute(MappingName.@default, this.DefaultValue));
            }

            return element;
        }

        public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            var value = context.GlobalParameters.GetParam(this.Name.LocalName, this.Name.NamespaceName)
                ?? this.DefaultValue;
            // With neither a supplied value nor a default, the variable holds null typed as Any;
            // otherwise its type is detected from the string form of the value.
            var value_type = default(XPathResultType?);
            if (value != null)
            {
                var value_str = $"{value}";
                value_type = MapHelper.DetectXPathType(source, value_str, context);
            }
            context.PushVariable(
                this.Name,
                ctx => value,
                value_type ?? XPathResultType.Any);
        }
    }
}
