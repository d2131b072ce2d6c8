/*
 * Base for mapping variables: Compile chooses a select, nested-element or static variant from the
 * variable element and registers the variable in the context. Apply evaluates the variant and
 * pushes the value, together with its result type, into the context under the variable name.
 */
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.IO.Mapping.DSL
{
    public abstract class VariableElem : IMappingAction
    {
        public VariableElem() { }

        protected VariableElem(string name, XPathResultType resultType = XPathResultType.Any)
        {
            Name = (XName)name;
            ResultType = resultType;
        }

        public XName Name { get; set; }
        public XPathResultType ResultType { get; set; } = XPathResultType.Any;

        public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            var ret = Evaluate(source, mapper, context);
            // ResultType is read after Evaluate, so a dynamic variant's updated type is the one
            // pushed; the getter returns the value captured here.
            context.PushVariable(Name, (_) => ret, ResultType);
        }

        protected abstract object Evaluate(XElement source, IMappingInterpreter mapper, MappingContext context);

        public static VariableElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {            
            var element = MapHelper.GetNamedElement(source, MappingName.variable);
            var name = MapHelper.GetMandatoryAttribute(element, MappingName.name);
            var select = MapHelper.GetOptAttribute(element, MappingName.select);
            VariableElem instance = null;

            // A non-empty select wins over child elements, only the first child element is used,
            // and with neither the element's text becomes the value.
            if (!string.IsNullOrEmpty(select))
            {
                instance = VariableSelectElem.Create(name, select, element, context);
            }
            else if (element.Elements().Any())
            {
                instance = VariableDynamicElem.Create(name, element.Elements().First(), compiler, context);
            }
            else
            {
                instance = VariableStaticElem.Create(name, element, context);
            }
            // At compile time the name and type are pushed with a getter that returns null, so the
            // context knows the variable before any value exists.
            context.PushVariable(instance.Name, _ => null, instance.ResultType);
            return instance;
        }

        public abstract XElement Serialize();
    }
}
