using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities;

namespace Modules.WinContext
{
    /// <summary>
    /// Kept readable so reflection or configuration can resolve this type by name.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class XmlProvider : IXmlProvider
    {
        #region public Methods

        /// <summary>
        /// Does no validation...only combines the application root
        /// path and the incoming path.
        /// </summary>
        public string MapPath(string path)
        {
            // A rooted path in the argument replaces appPath entirely, following Path.Combine
            // rules.
            return Path.Combine(appPath, path);
        }

        /// <summary>
        /// Adds the xml extension when missing and turns forward slashes into backslashes
        /// </summary>
        public string MapXmlPath(TaxTypeEnum taxType, int taxYear, LanguageEnum lang, string docName)
        {
            // Any dot counts as an extension, so "v1.2/doc" keeps no ".xml".
            if (!docName.Contains("."))
            {
                docName = docName + ".xml";
            }

            if (docName.Contains("/"))
            {
                docName = docName.Replace("/", @"\");
            }

            return docName;
        }

        #endregion

        #region private & protected Methods

        private CacheProvider _cache = new CacheProvider();

        /// <summary>
        /// Queries the cache first when asked to.  If it isn't there, it
        /// reads the file and, when asked to, adds a copy to the cache.
        /// </summary>
        public XElement XmlElem(string uri, bool cached, bool cache = false, string encoding = "UTF-8")
        {
            XElement elem = null;

            // Serves the cache only when cached is true and only stores when cache is true, so
            // either can be used without the other.
            if (cached)
            {
                // get a cached version
                elem = this.GetXmlFromCache(uri);
            }

            if (elem != null)
            {
                return elem;
            }

            // get it from file
            elem = this.GetXmlFromFile(uri, encoding);

            if (cache && elem != null)
            {
                this.AddXmlToCache(uri, elem);
            }

            return elem;
        }

        /// <summary>
        /// Returns a COPY of the object from cache
        /// </summary>
        private XElement GetXmlFromCache(string uri, bool copy = true)
        {
            // Gets the object up to three times. Entries that are not XElement turn into null
            // here, or throw when copied.
            if (_cache.GetObject(uri.ToString()) != null)
            {
                if (!copy)
                {
                    return _cache.GetObject(uri.ToString()) as XElement;
                }

                // Returns a deep copy so that callers' edits do not corrupt the cached element.
                return new XElement(_cache.GetObject(uri.ToString()) as XElement);
            }

            return null;
        }

        /// <summary>
        /// Add an XML element to the cache
        /// </summary>
        private void AddXmlToCache(string uri, XElement xml, bool copy = true)
        {
            // First writer wins: an existing entry is never replaced.
            if (_cache.GetObject(uri.ToString()) == null)
            {
                if (!copy)
                {
                    _cache.AddObject(uri.ToString(), xml);
                }

                // Copies so that later changes to the caller's element do not leak into the cache.
                XElement newItem = new XElement(xml);

                _cache.AddObject(uri.ToString(), newItem);
            }
        }

        /// <summary>
        /// Reads an XML file below the application root path
        /// </summary>
        private XElement GetXmlFromFile(string uri, string encoding)
        {
            string file = this.MapPath(uri);

            if (File.Exists(file))
            {
                string doc = null;

                using (StreamReader reader = new StreamReader(file, System.Text.Encoding.GetEncoding(encoding)))
                {
                    doc = reader.ReadToEnd();

                    reader.Close();
                }

                // Clean the source of the XML
                doc = XmlFormatter.CleanXml(doc);

                XElement elem = null;

                // ".asp" pages are not XML. Everything from "<HTML" onward is wrapped as text in a
                // WIGL element. IndexOf returns -1 when "<HTML" is missing, so Substring throws.
                if (uri.EndsWith(".asp"))
                {
                    doc = doc.Substring(doc.IndexOf("<HTML"));

                    elem = new XElement("WIGL");
                    elem.Value = doc;
                }
                else
                {
                    // Throws on malformed XML; this method has no catch.
                    elem = XElement.Parse(doc);
                }

                return elem;
            }

            return null;
        }

        /// <summary>
        /// Simple call to a web location with the url
        /// which returns an XML document.
        /// </summary>
        public XElement XmlWeb(string url, bool cache)
        {
            if (cache)
            {
                XElement elem = this.GetXmlFromCache(url);

                if (elem != null)
                {
                    return elem;
                }

                elem = this.GetFromWeb(url);

                if (elem == null)
                {
                    return null;
                }

                this.AddXmlToCache(url, elem);

                return elem;
            }
            else
            {
                return this.GetFromWeb(url);
            }
        }

        /// <summary>
        /// get from a web location a string
        /// </summary>
        private XElement GetFromWeb(string url)
        {
            WebClient client = new WebClient();
            string doc = null;

            try
            {
                // Any download failure becomes null rather than an exception.
                doc = client.DownloadString(url);
            }
            catch
            {
                return null;
            }

            XElement elem = null;

            try
            {
                elem = XElement.Parse(doc);
            }
            catch
            {
                // A body that is not XML is wrapped as text in a "str" element, so callers can
                // still get a result.
                elem = new XElement("str", doc);
            }

            return elem;
        }

        /// <summary>
        /// Read once when the type is first used. Later changes to configuration do not reach it.
        /// </summary>
        private static readonly string appPath = ConfigValues.Instance.RootPath;

        #endregion
    }
}
