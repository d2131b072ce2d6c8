/*
 * Implements a conditional step: Compile stores the mandatory test expression and the element's
 * child nodes, annotating each child element with its compiled mapping. Apply emits those nodes'
 * outputs only when the test passes for the source element. Output is built as in a template, but
 * against the source itself rather than a set of matches. FirstNodeValue is also used by
 * ValueOfElem to read the first value of a node-set result.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class WhenElem : IMappingProjection
    {
        public string Test { get; set; }
        XPathExpression TestExpression { get; set; }
        public List<XNode> TemplatedNodes { get; set; } = new List<XNode>();

        public XElement Serialize()
        {
            return new XElement(MappingName.@when, 
                new XAttribute(MappingName.test, Test), TemplatedNodes);
        }

        public IEnumerable<XObject> Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            var results = new List<XObject>();
            // A failed test gives an empty list, not null.
            if (RunTest(source, context))
            {
                foreach (var node in TemplatedNodes)
                {
                    switch (node)
                    {
                        case XElement element:
                            var projection = element.Annotation<IMappingProjection>();
                            if (projection != null)
                            {
                                results.AddRange(projection.Apply(source, mapper, context));
                                // continue skips the single-result path below and moves on to the
                                // next node.
                                continue;
                            }
                            var compiled = element.Annotation<CompiledMapping>();
                            results.Add(mapper.TransformInternal(source, compiled, context));
                            break;
                        case XComment comment:
                            // Comments and text are copied so results never reuse the stored
                            // template nodes.
                            results.Add(new XComment(comment));
                            break;
                        case XText text:
                            results.Add(new XText(text));
                            // Other node kinds produce no output.
                            break;                            
                    }
                }
            }
            return results;
        }

        internal bool RunTest(XElement source, MappingContext context)
        {
            var passed = false;
            // Only boolean and node-set tests can pass; number, string and other result types
            // always fail.
            switch (TestExpression.ReturnType) 
            {
                case XPathResultType.Boolean:
                    // The Test string is evaluated again here; the compiled expression supplies
                    // only its result type.
                    passed = Convert.ToBoolean(source.XPathEvaluate(Test, context));
                    break;
                case XPathResultType.NodeSet:
                    // A node set passes only if its first node has non-whitespace text, so an
                    // empty element fails.
                    passed = ! string.IsNullOrWhiteSpace(FirstNodeValue(source.XPathEvaluate(Test, context)));
                    break;
            }
            return passed;
        }

        internal static string FirstNodeValue(object result)
        {
            // XPathEvaluate returns an enumerable for node sets, and anything that is not
            // enumerable gives null.
            if (result is System.Collections.IEnumerable nodes)
            {
                // Only the first item is examined: its value is returned, or null if its kind is
                // not listed; an empty set gives null.
                foreach (var node in nodes)
                {
                    switch (node)
                    {
                        case XElement e: return e.Value;
                        case XAttribute a: return a.Value;
                        case XText t: return t.Value;
                        case XComment c: return c.Value;
                        case XProcessingInstruction p: return p.Data;
                        default: return null;
                    }
                }
            }
            return null;
        }

        public static WhenElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var element = MapHelper.GetNamedElement(source, MappingName.@when);
            var test = MapHelper.GetMandatoryAttribute(element, MappingName.test);
            var compiled = MapHelper.XPathCompile(source, test, context);
            var instance = new WhenElem()
            {
                Test = test,
                TestExpression = compiled,
            };
            // All child nodes are kept in document order, but only elements are compiled.
            foreach (var node in element.Nodes())
            {
                var candidate = node as XElement;
                if (candidate != null)
                {
                    var transform = compiler.CompileInternal(candidate, context);
                    // Apply reads this annotation back to transform the source.
                    candidate.AddAnnotation(transform);
                }
                instance.TemplatedNodes.Add(node);
            }
            return instance;
        }
    }
}
