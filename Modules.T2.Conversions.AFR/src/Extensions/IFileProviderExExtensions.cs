/*
 * Gets the XML content and year namespace from a file provider, using values held on an
 * AFRFileProvider when it has them.
 */
using System.Xml.Linq;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Utilities.Tools;

namespace Modules.T2.Conversions.AFR.Extensions
{
    public static class IFileProviderExExtensions
    {
        public static XDocument GetData(this IFileProviderEx provider)
        {
            XDocument doc = null;
            if (provider is AFRFileProvider)
            {
                doc = ((AFRFileProvider)provider).Document;
            }
            // Other providers, or an AFRFileProvider without a document, are parsed from
            // UnderlyingStream inside a StreamBookmark.Rewind scope, keeping base URI and line
            // info. A null provider or stream gives null.
            if (doc == null && provider?.UnderlyingStream != null)
            {
                using (StreamBookmark.Rewind(provider.UnderlyingStream))
                    doc = XDocument.Load(provider.UnderlyingStream, LoadOptions.SetBaseUri | LoadOptions.SetLineInfo);
            }
            return doc;
        }

        public static string GetYearNamespace(this IFileProviderEx provider)
        {
            // Any provider other than AFRFileProvider gives null.
            string ns = null;
            if (provider is AFRFileProvider)
            {
                ns = ((AFRFileProvider)provider).YearNamespace;
            }
            return ns;
        }
    }
}
