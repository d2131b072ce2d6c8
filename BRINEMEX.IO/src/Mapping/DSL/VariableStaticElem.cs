/*
 * Defines a variable whose value is the literal text of the variable element, returned unchanged
 * on every evaluation.
 */
using System.Xml.Linq;
using System.Xml.XPath;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class VariableStaticElem : VariableElem
    {
        public VariableStaticElem() { }

        protected VariableStaticElem(string name, XPathResultType resultType) 
            : base(name, resultType) { }

        public string StaticValue { get; set; }

        public override XElement Serialize()
        {
            return new XElement(MappingName.variable, 
                new XAttribute(MappingName.name, Name),
                StaticValue);
        }

        protected override object Evaluate(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            // The value ignores the source, the mapper and the context.
            return StaticValue;
        }

        public static VariableStaticElem Create(string name, XElement source, MappingContext context)
        {
            var text = source.Value;
            // Empty text keeps the Navigator type; otherwise the type is detected from the text.
            var resultType = XPathResultType.Navigator;
            if (!string.IsNullOrEmpty(text))
            {
                resultType = MapHelper.DetectXPathType(source, text, context);
            }
            return new VariableStaticElem(name, resultType)
            {
                StaticValue = text,
            };
        }
    }
}
