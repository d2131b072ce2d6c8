/*
 * Implements the apply and apply-template mapping elements, which look up a named include at run
 * time through the interpreter's ResolveAction. ApplyElem turns the source element's text into a
 * lookup key, finds the matching entry in the include's mapping (or its default entry) and returns
 * one attribute of that entry as text. ApplyTemplateElem.Compile picks a subclass by what the name
 * refers to in the compiler's collection: a template, a template with an 'on' override, or a
 * template-for element inside an include. At run time the shared Apply resolves the include and
 * hands it to the subclass, which decides how the included mapping runs against the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BRINEMEX.IO.Mapping.DSL
{
    /// <summary>
    /// Holds the include name to look up and the attribute (Use) whose value becomes the output.
    /// Both are required by Compile and written back unchanged by Serialize.
    /// </summary>
    public class ApplyElem : IMappingScopedTransformation, IMapping<XObject>
    {
        public string Name { get; set; }
        public string Use { get; set; }

        public static ApplyElem Compile(XObject source)
        {
            XElement node = MapHelper.GetNamedElement(source, MappingName.apply);
            return new ApplyElem()
            {
                Name = MapHelper.GetMandatoryAttribute(node, MappingName.name),
                Use = MapHelper.GetMandatoryAttribute(node, MappingName.use),
            };
        }

        public XElement Serialize()
        {
            return new XElement(MappingName.apply, new XAttribute(MappingName.name, Name), new XAttribute(MappingName.use, Use));
        }

        public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            IncludeElem inc = mapper.ResolveAction<IncludeElem>(this.Name);
            // Only includes flagged as a source of apply are accepted here; any other include is
            // rejected with its name in the message.
            if (!inc.SourceOfApply)
            {
                throw new MappingException(source, "apply element refers to incomplete include element '" + this.Name + "'");
            }

            // Builds a predicate query from the include's settings: for example, Select 'entry',
            // Match '@key' and a source value of A give entry[@key='A']. Compiling throws on a
            // malformed query before any selection runs; the selection itself uses the
            // expression's text.
            XPathExpression expr = XPathExpression.Compile(inc.Select + "[" + inc.Match + "=" + ToXPathLiteral(source.Value) + "]");
            var maps = inc.Mapping.Mapping.XPathSelectElements(expr.Expression);
            var map = maps?.FirstOrDefault();

            // When no entry matches, the include's Default XPath selects the fallback entry; if
            // that also selects nothing, map stays null.
            if (map == null && source.Value != null)
            {
                map = inc.Mapping.Mapping.XPathSelectElement(inc.Default);
            }

            // Use may carry a leading @, which is trimmed, so '@code' reads attribute code. A
            // missing entry or attribute yields an empty text node rather than null.
            var refattr = map?.Attribute(this.Use.TrimStart('@'))?.Value ?? string.Empty;
            return new XText(refattr);
        }

        /// <summary>
        /// Quotes the value as an XPath string literal, using whichever delimiter the value does
        /// not contain, since XPath 1.0 literals have no escape sequence.
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            // The value contains both quote kinds, so each apostrophe becomes its own
            // double-quoted piece joined by concat: It's "x" becomes concat('It',"'",'s "x"').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }

    // doesn't reference compiled template, just serializes original template
    public abstract class ApplyTemplateElem : IMappingProjection, IMapping<IEnumerable<XObject>>
    {
        public string Name { get; set; }
        public string On { get; set; }

        public static ApplyTemplateElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            XElement appNode = MapHelper.GetNamedElement(source, MappingName.apply_template);
            string name = MapHelper.GetMandatoryAttribute(appNode, MappingName.name);
            string appliedOn = MapHelper.GetOptAttribute(appNode, MappingName.on);

            try
            {
                // The lookup is inside the try so an unknown name surfaces as 'Unknown template'
                // with the original exception attached. MappingExceptions, including the one
                // thrown below, pass through unchanged.
                var includeOrTemplate = compiler.Collection[name];

                // referenced item is a template element
                if (includeOrTemplate.Mapping.Name == MappingName.template)
                {
                    // instantiate a specific template element over a different 'match' type if specified
                    if (!string.IsNullOrEmpty(appliedOn))
                    {
                        // Builds a separate, recompiled template whose match is the 'on' value.
                        return ApplyTemplateOnSpecificTemplateElem.CompileFrom(includeOrTemplate, appliedOn, compiler, context);
                    }

                    // apply the template over its 'match' type
                    return new ApplyTemplateOnTemplateElem { Name = name, On = appliedOn };
                }

                // referenced item is a template-for element embedded in an include element
                if (includeOrTemplate.Mapping.Attribute(MappingName.template_for) != null)
                {
                    return new ApplyTemplateOnTemplateForElem { Name = name, On = appliedOn };
                }

                // The name refers to neither a template nor a template-for include, so compilation
                // fails.
                throw new MappingException(source, "Referenced mapping '" + name + "' is not a template.");
            }
            catch (MappingException) { throw; }
            catch (Exception e)
            {
                throw new MappingException(source, "Unknown template '" + name + "'", e);
            }
        }

        public XElement Serialize()
        {
            // The 'on' attribute is written only when set, so a form compiled without it
            // serializes back without it.
            var node = new XElement(MappingName.apply_template, new XAttribute(MappingName.name, this.Name));
            if (!string.IsNullOrEmpty(this.On))
            {
                node.Add(new XAttribute(MappingName.on, this.On));
            }
            return node;
        }

        public IEnumerable<XObject> Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            List<XObject> result = new List<XObject>();
            // The include is resolved by name for every subclass and passed on; each subclass
            // decides whether to use it.
            var inc = mapper.ResolveAction<IncludeElem>(this.Name);
            result.AddRange(this.ApplyIncludedMapping(source, mapper, context, inc));
            return result;
        }

        protected abstract IEnumerable<XObject> ApplyIncludedMapping(XElement source, IMappingInterpreter mapper, MappingContext context, IncludeElem include);
    }

    // only distinction between ApplyTemplateOnTemplateElem and ApplyTemplateOnTemplateForElem
    // is how the included mapping usage is evaluated
    internal class ApplyTemplateOnTemplateElem : ApplyTemplateElem
    {
        protected override IEnumerable<XObject> ApplyIncludedMapping(XElement source, IMappingInterpreter mapper, MappingContext context, IncludeElem include)
        {
            // Runs the projection attached to the included template element against the same
            // source element.
            var t = MapHelper.GetMapping<IMappingProjection>(include.Mapping.Mapping);
            return t.Apply(source, mapper, context);
        }
    }

    // apply-templates element uses a template-for element embedded in an include element
    internal class ApplyTemplateOnTemplateForElem : ApplyTemplateElem
    {
        protected override IEnumerable<XObject> ApplyIncludedMapping(XElement source, IMappingInterpreter mapper, MappingContext context, IncludeElem include)
        {
            List<XObject> result = new List<XObject>();
            // The template-for element's own name is the element name searched for in the source.
            XName templateForNodeName = include.Mapping.Mapping.Name;
            // The search includes the source element itself when it has that name. With no
            // matches, the result is an empty list.
            var templateForNodes = source.DescendantsAndSelf(templateForNodeName);
            foreach (var templateForNode in templateForNodes)
            {
                // Each matching node is transformed with its own clone of the compiled mapping
                // rather than the instance held by the include.
                var rulingMapping = include.Mapping.Clone();
                result.Add(mapper.TransformInternal(templateForNode, rulingMapping, context));
            }
            return result;
        }
    }

    // templates can be called concurrently--they need to create a new mapping with the specific match type
    internal class ApplyTemplateOnSpecificTemplateElem : ApplyTemplateElem
    {
        public static ApplyTemplateOnSpecificTemplateElem CompileFrom(CompiledMapping referencedTemplate, string appliedOn, IMappingCompiler compiler, MappingContext context)
        {
            var tplOrigin = MapHelper.GetMapping<TemplateElem>(referencedTemplate.Mapping);
            // The work happens on a clone so the registered template keeps its name and match. The
            // name is cleared and the match replaced before serializing, and the serialized
            // element is compiled again into a separate projection.
            var tpl = tplOrigin.Clone();
            tpl.Name = null;
            tpl.Match = appliedOn;
            var el = tpl.Serialize();
            // Name keeps the original template name, which the inherited Apply uses to resolve an
            // include before the stored projection runs.
            return new ApplyTemplateOnSpecificTemplateElem
            {
                Name = tplOrigin.Name,
                On = appliedOn,
                SpecificTemplate = TemplateElem.Compile(el, compiler, context)
            };
        }

        protected IMappingProjection SpecificTemplate { get; set; }

        /// <summary>
        /// Ignores the resolved include and runs the projection compiled in CompileFrom.
        /// </summary>
        protected override IEnumerable<XObject> ApplyIncludedMapping(XElement source, IMappingInterpreter mapper, MappingContext context, IncludeElem include)
        {
            return this.SpecificTemplate.Apply(source, mapper, context);
        }
    }
}
