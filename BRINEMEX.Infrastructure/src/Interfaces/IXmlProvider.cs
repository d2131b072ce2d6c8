/*
 * Resolves paths, builds an XML path from tax type, year, language and document name, and loads
 * XElements from a URI or a URL with caching flags; the encoding for a URI load defaults to UTF-8.
 */
using System.Reflection;
using System.Xml.Linq;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface IXmlProvider
    {
        string MapPath(string path);
        string MapXmlPath(TaxTypeEnum taxType, int taxYear, LanguageEnum lang, string docName);
        XElement XmlElem(string uri, bool cached, bool cache = false, string encoding = "UTF-8");
        XElement XmlWeb(string url, bool cache);
    }
}
