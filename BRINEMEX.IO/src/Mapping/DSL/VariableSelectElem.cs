/*
 * Defines a variable from an XPath select expression: Create compiles it once to learn its result
 * type, and each evaluation compiles it again against the current source and context.
 */
using System.Xml.Linq;
using System.Xml.XPath;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class VariableSelectElem : VariableElem
    {
        public VariableSelectElem() { }

        protected VariableSelectElem(string name, XPathResultType resultType) 
            : base(name, resultType) { }

        public string Select { get; set; }

        public override XElement Serialize()
        {
            return new XElement(MappingName.variable,                 
                new XAttribute(MappingName.name, Name), 
                new XAttribute(MappingName.select, Select));
        }

        protected override object Evaluate(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            // Clone keeps SetContext from changing the expression object that XPathCompile
            // returned.
            var select = MapHelper.XPathCompile(source, Select, context).Clone();
            select.SetContext(context);
            // The raw XPath result is returned: a number, a string, a boolean or a node iterator.
            return source.CreateNavigator().Evaluate(select);
        }

        public static VariableSelectElem Create(string name, string select, XElement source, MappingContext context)
        {
            var compiled_select = MapHelper.XPathCompile(source, select, context);
            return new VariableSelectElem(name, compiled_select.ReturnType)
            {
                Select = select,
            };

        }
    }
}
