/*
 * Turns short file names into embedded resource streams through the resolver and loads them as XML
 * documents or XSLT transforms, closing each stream once loading returns. It can also list
 * resource names, limited to the resolver's prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Xsl;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class EmbeddedResourceResolverExtensions
    {
        /// <summary>
        /// Gets a stream for the resource file.
        /// </summary>
        /// <param name="resolver">Resolver.</param>
        /// <param name="fileName">File name.</param>
        /// <returns>Stream.</returns>
        public static Stream GetResourceFile(this BRINEMEX.IO.Tools.EmbeddedResourceResolver resolver, string fileName)
        {
            var resourceName = resolver.GetAbsoluteResourceName(fileName);
            // A name that does not resolve fails here with FileNotFoundException carrying the
            // requested file name, instead of being passed on to GetResource.
            if (string.IsNullOrEmpty(resourceName))
            { throw new FileNotFoundException(fileName); }
            return resolver.GetResource(resourceName);
        }

        /// <summary>
        /// Loads the XDocument.
        /// </summary>
        /// <param name="resolver">Resolver.</param>
        /// <param name="fileName">File name.</param>
        /// <returns>XDocument.</returns>
        public static XDocument LoadXDocument(this BRINEMEX.IO.Tools.EmbeddedResourceResolver resolver, string fileName)
        {
            XDocument xdocument = null;
            // XDocument.Load reads the whole stream before the using block disposes it, so the
            // returned document does not depend on the stream.
            using (var stream = resolver.GetResourceFile(fileName))
            {
                xdocument = XDocument.Load(stream);
            }
            return xdocument;
        }

        /// <summary>
        /// Loads the XTransform.
        /// </summary>
        /// <param name="resolver">Resolver.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="xsltSettings">Xslt settings.</param>
        /// <returns>XTransform.</returns>
        public static BRINEMEX.IO.Tools.XTransform LoadXTransform(this BRINEMEX.IO.Tools.EmbeddedResourceResolver resolver, 
            string fileName, XsltSettings xsltSettings)
        {
            BRINEMEX.IO.Tools.XTransform xtransform = null;
            // The stream is disposed as soon as the constructor returns, so XTransform must
            // consume the stylesheet during construction. The resolver is handed to the
            // constructor as well.
            using (var stream = resolver.GetResourceFile(fileName))
            {
                xtransform = new BRINEMEX.IO.Tools.XTransform(stream, xsltSettings, resolver);
            }
            return xtransform;
        }

        /// <summary>
        /// Enumerates the resource names.
        /// </summary>
        /// <param name="resolver">Resolver.</param>
        /// <returns>IEnumerable.</returns>
        public static IEnumerable<string> EnumerateResourceNames(this BRINEMEX.IO.Tools.EmbeddedResourceResolver resolver)
        {
            // Returns only manifest names from the resolver's embedding assembly that start with
            // its prefix, ignoring case. With the prefix "App.Res.", the name "app.res.a.xml"
            // matches but "App.Other.a.xml" does not.
            return resolver.EmbeddingAssembly.GetManifestResourceNames()
                .Where(name => name.StartsWith(resolver.ResourcePrefix, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
