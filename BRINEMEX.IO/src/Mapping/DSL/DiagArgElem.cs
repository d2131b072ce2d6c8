/*
 * Compiles a diag argument's child nodes. On Apply, it runs them against the source node and joins
 * their string values into one raw text node.
 */
using System.Linq;
using System.Text;
using System.Xml.Linq;
using BRINEMEX.IO.Extensions;
using BRINEMEX.IO.Tools;

namespace BRINEMEX.IO.Mapping.DSL
{
  /// <summary>
  /// mapping:diag/mapping:arg
  ///
  /// ACTION:
  ///
  /// Document/Diagnostics/diag
  /// </summary>
  public class DiagArgElem : ContainerElem, IMappingTransformation
  {
    public static DiagArgElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
    {
      var element = MapHelper.GetNamedElement(source, MappingName.Diagnostics.arg);
      var argument = new DiagArgElem();
      argument.AppendCompiledNodes(element, compiler, context);
      return argument;
    }

    public XElement Serialize()
    {
      return new XElement(MappingName.Diagnostics.arg, TemplatedNodes);
    }
    
    public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
    {
      StringBuilder result = new StringBuilder();
      foreach (var xobj in ApplyInternal(source, mapper, context))
      {
        string value = null;
        try
        {
          // A null node, or one whose value can't be read, adds nothing; the exception is dropped
          // so one bad node doesn't stop the diagnostic.
          value = xobj?.GetValue();
        }
        catch (System.Exception) { }
        result.Append(value ?? string.Empty);
      }

      // When there is no text, this returns null rather than an empty node, so DiagElem records a
      // null argument.
      return result.Length > 0 ? new XRawText(result.ToString()) : null;
    }
  }
}
