/*
 * Defines a variable whose value comes from running a nested element through the mapper: the
 * nested element is compiled once in Create and transformed anew on each evaluation.
 */
using System.Xml.Linq;
using System.Xml.XPath;

namespace BRINEMEX.IO.Mapping.DSL 
{
    public class VariableDynamicElem : VariableElem
    {
        public VariableDynamicElem() { }

        protected VariableDynamicElem(string name) : base(name, XPathResultType.Any) { }

        public XElement TemplatedElement { get; set; }

        public override XElement Serialize()
        {
            return new XElement(MappingName.variable,
                new XAttribute(MappingName.name, Name),
                new XElement(TemplatedElement));
        }

        protected override object Evaluate(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            // Relies on Create having attached the compiled mapping to TemplatedElement.
            var transformation = MapHelper.GetMapping<CompiledMapping>(TemplatedElement);
            // ToString turns the transformed node into text, so an element becomes its XML markup.
            var result = mapper.TransformInternal(source, transformation, context)?.ToString();
            if (!string.IsNullOrEmpty(result))
            {
                var test_expression = MapHelper.XPathCompile(TemplatedElement, result, context);
                // The text is compiled as XPath only to learn its result type. Each evaluation
                // overwrites ResultType this way, and an empty result leaves the previous type in
                // place.
                ResultType = test_expression.ReturnType;
            }
            return result;
        }

        public static VariableDynamicElem Create(string name, XElement templatedElement, IMappingCompiler compiler, MappingContext context)
        {
            var compiled = compiler.CompileInternal(templatedElement, context);
            templatedElement.AddAnnotation(compiled);
            return new VariableDynamicElem(name) 
            {
                TemplatedElement = templatedElement,
            };
        }
    }
}
