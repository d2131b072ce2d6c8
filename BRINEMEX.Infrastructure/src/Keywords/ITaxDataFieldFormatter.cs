using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Provides string-formatting capabilities for the keyword fields
    /// </summary>
    public interface ITaxDataFieldFormatter
    {
        /// <summary>
        /// Formats the specified value base on the supplied keyword data type
        /// </summary>
        string Format(string value, KeywordDataType type);

        /// <summary>
        /// Formats the partial contents of a value back to its native type, often removing any formatting
        /// </summary>
        string FormatBack(string value, KeywordDataType type);
    }
}
