/*
 * Compiles a date_format mapping element into a named formatter. Apply registers the formatter
 * with the interpreter under its name so that format references can find it. FormatValue then
 * rereads a date string and rewrites it in Pattern.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;

namespace BRINEMEX.IO.Mapping.DSL
{
  public class DateTimeFormatElem : BRINEMEX.IO.Mapping.DSL.FormatDefinitionElem, IMappingAction, IMappingFormatter
  {
    public static DateTimeFormatElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
    {
      var element = MapHelper.GetNamedElement(source, MappingName.date_format);
      var formatter = new DateTimeFormatElem
      {
        Name = MapHelper.GetMandatoryAttribute(element, MappingName.name),
        Pattern = MapHelper.GetOptAttribute(element, MappingName.pattern) ?? "yyyy-MM-dd",
      };

      formatter.AppendCompiledNodes(element, compiler, context);

      return formatter;
    }
    
    public string Name { get; set; }
    /// <summary>
    /// This is the same default that Compile uses when the pattern attribute is absent.
    /// </summary>
    public string Pattern { get; set; } = "yyyy-MM-dd";
    
    public XElement Serialize()
    {
      var e = new XElement(MappingName.date_format, new XAttribute(MappingName.name, Name), new XAttribute(MappingName.pattern, Pattern));
      e.Add(TemplatedNodes);
      return e;
    }

    public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context) => mapper.Include(Name, this);

    public string FormatValue(string source)
    {
      string result = null;

      // The date is null when the text can't be read as a date, which lets FormatElem fall back to
      // its default value.
      var date = TryConvertToDateTime(source);
      if (date.HasValue)
      {
        result = date.Value.ToString(Pattern);
      }

      return result;
    }

    public static DateTime? TryConvertToDateTime(string source)
    {
      DateTime? result = null;

      if (!string.IsNullOrEmpty(source))
      {
        // Eight bare digits are split 4-2-2 with slashes before conversion, so "12345678" becomes
        // "1234/56/78".
        if (source.Length == 8 && source.All(c => char.IsDigit(c)))
        {
          source = source.Substring(0, 4) + "/" + source.Substring(4, 2) + "/" + source.Substring(6, 2);
        }
        // Any exception from the conversion is swallowed, so unreadable input yields null rather
        // than failing the mapping.
        try
        {
          result = Conversion.ConvertToDateNull(source);
        }
        catch { }
      }

      return result;
    }
  }
}
