/*
 * Base for named formatters that hold child nodes; PreFormatValue can first rewrite the source
 * text through a pre-format child.
 */
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using BRINEMEX.Infrastructure;
using BRINEMEX.IO.Extensions;

namespace BRINEMEX.IO.Mapping.DSL
{
  public abstract class FormatDefinitionElem : ContainerElem
  {
    protected PreFormatElem PreFormatElem => TemplatedElements.Select(x => x.Annotation<PreFormatElem>()).Where(x => x != null).FirstOrDefault();

    public virtual string PreFormatValue(XElement source, IMappingInterpreter mapper, MappingContext context)
    {
      string result = null;

      var preFmt = this.PreFormatElem;
      if (preFmt != null)
      {
        // The variable holding the source text exists only inside this saved scope, so it doesn't
        // leak to later actions.
        using (MapHelper.SaveScope(context))
        {
          context.PushVariable(preFmt.ParamName, (ctx) => source?.Value ?? string.Empty, XPathResultType.Any);
          result = preFmt.Apply(source, mapper, context)?.GetValue() ?? string.Empty;
        }
      }

      // Without a pre-format child this stays null, which lets FormatElem use source.Value
      // instead.
      return result;
    }
  }
}
