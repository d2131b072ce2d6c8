/*
 * Compiles a decimal_format element whose name, separators and digit count are all optional, and
 * formats numbers with them. Apply only registers the formatter with the interpreter under Name.
 * FormatValue first reads the text through TryConvertToDecimal, which accepts British or French
 * number styles. It then writes the number with the standard "N" format using the configured
 * separators. Text that cannot be read as a number gives null, so a referencing format element can
 * use its default.
 */
using System.Linq;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using System.Globalization;
using System.Text.RegularExpressions;

namespace BRINEMEX.IO.Mapping.DSL
{
  public class DecimalFormatElem : BRINEMEX.IO.Mapping.DSL.FormatDefinitionElem, IMappingAction, IMappingFormatter
  {
    public static DecimalFormatElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
    {
      var element = MapHelper.GetNamedElement(source, MappingName.decimal_format);
      var name = MapHelper.GetOptAttribute(element, MappingName.name);
      var decimalSep = MapHelper.GetOptAttribute(element, MappingName.decimal_separator);
      var groupingSep = MapHelper.GetOptAttribute(element, MappingName.grouping_separator);
      var decimalDigits = Conversion.ConvertToInteger(MapHelper.GetOptAttribute(element, MappingName.decimal_digits));

      var formatter = new DecimalFormatElem
      {
        Name = name,
        DecimalSeparator = decimalSep,
        GroupingSeparator = groupingSep,
        DecimalDigits = decimalDigits,
      };
      
      formatter.AppendCompiledNodes(element, compiler, context);

      return formatter;
    }

    public string Name { get; set; }
    public string DecimalSeparator { get; set; }
    public string GroupingSeparator { get; set; }
    public int? DecimalDigits { get; set; }

    public XElement Serialize()
    {
      var e = new XElement(MappingName.decimal_format);
      // Each attribute is written only when its property is set, so serializing a compiled element
      // adds no attributes that the source lacked.
      if (Name != null) e.Add(new XAttribute(MappingName.name, Name));
      if (DecimalSeparator != null) e.Add(new XAttribute(MappingName.decimal_separator, DecimalSeparator));
      if (GroupingSeparator != null) e.Add(new XAttribute(MappingName.grouping_separator, GroupingSeparator));
      if (DecimalDigits != null) e.Add(new XAttribute(MappingName.decimal_digits, DecimalDigits));

      e.Add(TemplatedNodes);

      return e;
    }
    
    public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context) => mapper.Include(Name, this);

    /// <summary>
    /// GetCultureInfo returns cached read-only cultures, so loading them once serves every call.
    /// </summary>
    static readonly CultureInfo _frCulture = CultureInfo.GetCultureInfo("fr-FR");
    static readonly CultureInfo _enCulture = CultureInfo.GetCultureInfo("en-GB");

    public string FormatValue(string source)
    {
      string result = null;

      var number = TryConvertToDecimal(source);
      if (number.HasValue)
      {
        // Unset options fall back to invariant values: "." for decimals, "," for grouping and 2
        // digits. With DecimalDigits 3, DecimalSeparator "," and GroupingSeparator " ", 1234.5
        // becomes "1 234,500".
        var formatInfo = new NumberFormatInfo
        {
          CurrencyDecimalDigits = DecimalDigits ?? NumberFormatInfo.InvariantInfo.CurrencyDecimalDigits,
          CurrencyDecimalSeparator = DecimalSeparator ?? NumberFormatInfo.InvariantInfo.CurrencyDecimalSeparator,
          CurrencyGroupSeparator = GroupingSeparator ?? NumberFormatInfo.InvariantInfo.CurrencyGroupSeparator,

          NumberDecimalDigits = DecimalDigits ?? NumberFormatInfo.InvariantInfo.NumberDecimalDigits,
          NumberDecimalSeparator = DecimalSeparator ?? NumberFormatInfo.InvariantInfo.NumberDecimalSeparator,
          NumberGroupSeparator = GroupingSeparator ?? NumberFormatInfo.InvariantInfo.NumberGroupSeparator,

          PercentDecimalDigits = DecimalDigits ?? NumberFormatInfo.InvariantInfo.PercentDecimalDigits,
          PercentDecimalSeparator = DecimalSeparator ?? NumberFormatInfo.InvariantInfo.PercentDecimalSeparator,
          PercentGroupSeparator = GroupingSeparator ?? NumberFormatInfo.InvariantInfo.PercentGroupSeparator,
        };

        // The "N" pattern reads only the Number settings and always prints exactly that many
        // decimals, rounding if needed; when nothing is set, the pattern is "N2".
        var pattern = string.Format("N{0}", formatInfo.NumberDecimalDigits);
        result = number.Value.ToString(pattern, formatInfo);
      }

      return result;
    }

    public static decimal? TryConvertToDecimal(string source)
    {
      decimal? result = null;

      if (!string.IsNullOrEmpty(source))
      {
        // Any letter, including an exponent "e" or a currency word, makes the result null without
        // any parsing.
        if (!source.Any(c => char.IsLetter(c)))
        {
          try
          {
            decimal n;
            // British format is tried first, then French. The British way takes only commas that
            // group three digits, so "1,5" and "1234,56" go on to French, while a string valid in
            // both is read the British way: "1,234" becomes 1234, not 1.234.
            if (!Regex.IsMatch(source, @",(?!\d{3}(?!\d))") && decimal.TryParse(source, NumberStyles.Number, _enCulture, out n))
            {
              result = n;
            }
            else if (decimal.TryParse(source, NumberStyles.Number, _frCulture, out n))
            {
              result = n;
            }
            else
            {
              // This is the last resort when neither culture parses the text; an exception from it
              // is swallowed by the catch below and leaves null.
              result = Conversion.ConvertToDecimal(source);
            }
          }
          catch { }
        }
      }

      return result;
    }
  }
}
