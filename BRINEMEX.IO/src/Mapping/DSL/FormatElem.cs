/*
 * References a formatter by name. On Apply, it turns the source element's text into a formatted
 * text node, and uses the default value when formatting fails.
 */
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping.DSL
{
  public class FormatElem : IMappingScopedTransformation
  {
    public static FormatElem Compile(XObject source)
    {
      var element = MapHelper.GetNamedElement(source, MappingName.format);
      var fmt = new FormatElem
      {
        FormatName = MapHelper.GetMandatoryAttribute(element, MappingName.name),
        DefaultValue = MapHelper.GetOptAttribute(element, MappingName.@default),
      };

      return fmt;
    }
    
    public string FormatName { get; set; }
    public string DefaultValue { get; set; }

    public XElement Serialize() => Serialize(null);

    /// <summary>
    /// The default attribute is written only when it is non-empty.
    /// </summary>
    public XElement Serialize(params object[] content)
    {
      var el = new XElement(MappingName.format, new XAttribute(MappingName.name, FormatName));
      if (!string.IsNullOrEmpty(DefaultValue))
      {
        el.Add(new XAttribute(MappingName.@default, DefaultValue));
      }
      if (content != null) el.Add(content);
      return el;
    }

    public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
    {
      XObject result = null;
      if (source != null)
      {
        // A missing name, or an action that isn't a formatter, yields null.
        var preFmt = mapper.ResolveAction<IMappingAction>(FormatName) as IMappingFormatter;
        if (preFmt != null)
        {
          // For example, "1234,5" passed through a decimal_format with no options is read the
          // French way as 1234.5 and printed as "1,234.50".
          string strValue = preFmt.PreFormatValue(source, mapper, context) ?? source.Value;
          strValue = preFmt.FormatValue(strValue) ?? DefaultValue;

          // An empty result gives null instead of an empty text node.
          if (!string.IsNullOrEmpty(strValue))
          {
            result = new XText(strValue);
          }
        }
      }
      return result;
    }
  }
}
