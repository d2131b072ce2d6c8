/*
 * Builds an element from the attribute value template held in a template_for attribute, evaluated
 * against the source element.
 */
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class TemplateForAtt : IMappingTransformation
    {
        AttributeValueTemplate AttributeValueTemplate { get; set; }

        public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            // Compile must have run first, since the template is only set there.
            return new XElement(AttributeValueTemplate.Evaluate(source, context));
        }

        public static TemplateForAtt Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var xa = MapHelper.GetNamedAttribute(source, MappingName.template_for);
            return new TemplateForAtt()
            {
                AttributeValueTemplate = AttributeValueTemplate.Compile(xa, context),
            };
        }
    }
}
