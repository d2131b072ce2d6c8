/*
 * Lets an XML reader or transform load documents from a name-keyed table in memory instead of from
 * files. AddResource registers objects under a name, and ResolveUri turns a registered name into a
 * relative Uri. GetEntity looks up that Uri's original string again and serializes the stored
 * XDocument into a new stream. A registered object that is not an XDocument still resolves, but
 * its entity comes back null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using static BRINEMEX.IO.ConversionCore;

namespace BRINEMEX.IO.Tools
{
    public class MemoryUrlResolver : XmlUrlResolver
    {
        private readonly IDictionary<String,Object> _Resources = new Dictionary<String, Object>();

        public MemoryUrlResolver AddResource(String resourceName, Object resource)
        {
            // Dictionary.Add throws ArgumentException for a name that is already registered, and
            // names match exactly and case-sensitively.
            _Resources.Add(resourceName, resource);
            return this;
        }

        public override Uri ResolveUri(Uri baseUri, String relativeUri)
        {
            Uri result = null;

            Object resource = null;
            if (_Resources.TryGetValue(relativeUri, out resource) && resource != null)
            {
                result = new Uri(relativeUri, UriKind.Relative);

                TraceVerboseMessage($"MemoryUrlResolver resolved '{ relativeUri }'");
            }

            return result;
        }
        
        public override Object GetEntity(Uri absoluteUri, String role, Type ofObjectToReturn)
        {
            Object result = null;

            Object resource = null;
            if (_Resources.TryGetValue(absoluteUri.OriginalString, out resource) && resource != null)
            {
                result = ConvertToStream(resource as XDocument);
            }

            return result;
        }

        private static Stream ConvertToStream(XDocument resource)
        {
            MemoryStream result = null;
                
            if (resource != null)
            {
                try
                {
                    result = new MemoryStream();
                    XmlWriterSettings settings = new XmlWriterSettings();
                    using (XmlWriter writer = XmlWriter.Create(result, settings))
                    {
                        resource.WriteTo(writer);
                    }
                    // The XmlWriter leaves the stream open, since CloseOutput defaults to false,
                    // so the stream can be rewound here for the caller to read from the start.
                    result.Position = 0;
                    return result;
                }
                catch (Exception)
                {
                    result?.Dispose();
                    result = null;
                }
            }

            return result;
        }
    }
}
