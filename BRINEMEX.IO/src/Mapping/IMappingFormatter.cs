using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping
{
    /// <summary>
    /// Formats a mapped value; PreFormatValue picks the text to format from the source (null: the
    /// source's own text).
    /// </summary>
    public interface IMappingFormatter
    {
        string FormatValue(string value);

        string PreFormatValue(XElement source, IMappingInterpreter mapper, MappingContext context);
    }
}
