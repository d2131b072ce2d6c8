/*
 * Compiles a conditional element: the test XPath is compiled once, and every child element gets
 * its compiled mapping attached as an annotation. On Apply, if the test passes, each child is
 * output in order. Projection children contribute all their results, other elements are
 * transformed by the interpreter, and comments and text are copied. A failing test yields an empty
 * sequence.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections.Generic;

namespace BRINEMEX.IO.Mapping.DSL
{
  public class IfElem : IMappingProjection
  {
    public static IfElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
    {
      var element = MapHelper.GetNamedElement(source, MappingName.@if);
      var test = MapHelper.GetMandatoryAttribute(element, MappingName.test);
      // The compiled expression is kept only for its return type; RunTest evaluates the Test
      // string again against the source.
      var testExpr = MapHelper.XPathCompile(source, test, context, XPathResultType.Any);
      var ifElem = new IfElem { Test = test, TestExpression = testExpr };

      foreach (var node in element.Nodes())
      {
        if (node is XElement elem)
        {
          var mapping = compiler.CompileInternal(elem, context);
          // The annotation lets Apply find each child's compiled form without recompiling it.
          elem.AddAnnotation(mapping);
        }
        ifElem.TemplatedNodes.Add(node);
      }
      return ifElem;
    }

    public string Test { get; set; }
    public List<XNode> TemplatedNodes { get; set; } = new List<XNode>();
    private XPathExpression TestExpression { get; set; }

    public XElement Serialize()
    {
      return new XElement(MappingName.@if,
        new XAttribute(MappingName.test, Test),
        this.TemplatedNodes
      );
    }

    public IEnumerable<XObject> Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
    {
      var elements = new List<XObject>();
      if (RunTest(source, context))
      {
        foreach (var node in TemplatedNodes)
        {
          if (node is XElement elem)
          {
            // Projections such as nested conditionals are checked first because they can yield
            // several nodes; other elements use their CompiledMapping.
            var proj = elem.Annotation<IMappingProjection>();
            if (proj != null)
            {
              elements.AddRange(proj.Apply(source, mapper, context));
              continue;
            }
            var comp = elem.Annotation<CompiledMapping>();
            elements.Add(mapper.TransformInternal(source, comp, context));
          }
          else if (node is XComment comment)
          {
            // New copies are returned so that the template's own nodes are never handed out.
            elements.Add(new XComment(comment));
          }
          else if (node is XText text)
          {
            elements.Add(new XText(text));
          }
        }
      }
      return elements;
    }

    protected bool RunTest(XElement source, MappingContext context)
    {
      var res = false;
      // A boolean result is converted directly. A node set tests true only if its first node
      // has non-blank text. Number and string results always test false.
      switch (TestExpression.ReturnType)
      {
        case XPathResultType.Boolean:
          res = Convert.ToBoolean(source.XPathEvaluate(Test, context));
          break;
        case XPathResultType.NodeSet:
          res = !string.IsNullOrWhiteSpace(WhenElem.FirstNodeValue(source.XPathEvaluate(Test, context)));
          break;
        default:
          break;
      }
      return res;
    }
  }
}
