/*
 * Converts between the data-type words "text" and "number" and the XPath XmlDataType enum, parsing
 * case-insensitively and writing enum names back in lowercase.
 */
using System;
using System.Linq;
using System.Xml.XPath;

namespace BRINEMEX.IO.Mapping.DSL
{
  public static class DataTypeOption
  {
    public const string text = "text";
    public const string number = "number";

    public static string Default => text;

    public static XmlDataType Parse(string value) => (XmlDataType)Enum.Parse(typeof(XmlDataType), value, true);
    public static string Serialize(XmlDataType value) => string.Format("{0}", value).ToLowerInvariant();

    /// <summary>
    /// Null or empty passes; otherwise only the exact lowercase words pass.
    /// </summary>
    public static bool IsValid(string value) => string.IsNullOrEmpty(value) || new string[] { text, number }.Contains(value);
  }
}
