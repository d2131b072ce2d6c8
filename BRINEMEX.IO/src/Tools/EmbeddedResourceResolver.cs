using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace BRINEMEX.IO.Tools
{
    /// <summary>
    /// A XmlUrlResolver with support for resolving relative path to embedded XSLT resources
    /// </summary>
    /// <example>
    /// XslCompiledTransform transform = new XslCompiledTransform();
    /// transform.Load(new StringReader(stylesheetText), XsltSettings.TrustedXslt, new EmbeddedResourceResolver(Assembly.GetExecutingAssembly()));
    /// </example>
    public class EmbeddedResourceResolver : XmlUrlResolver
    {
        /// <summary>
        /// Creates a new instance of EmbeddedResourceResolver using the local assembly to look for embedded resources
        /// </summary>
        public EmbeddedResourceResolver() : this(Assembly.GetExecutingAssembly(), null) { }

        /// <summary>
        /// Creates a new instance of EmbeddedResourceResolver using the specified assembly to look for embedded resources
        /// </summary>
        /// <param name="resourcePrefix">only search for resources that start with this prefix</param>
        public EmbeddedResourceResolver(string resourcePrefix) : this(Assembly.GetExecutingAssembly(), resourcePrefix) { }

        /// <summary>
        /// Creates a new instance of EmbeddedResourceResolver using the specified assembly to look for embedded resources
        /// </summary>
        /// <param name="assembly">Assembly that where resources are embedded in</param>
        /// <param name="resourcePrefix">only search for resources that start with this prefix</param>
        public EmbeddedResourceResolver(Assembly assembly, string resourcePrefix = null)
        {
            this.EmbeddingAssembly = assembly;
            this.ResourcePrefix = resourcePrefix;
        }

        /// <summary>
        /// The assembly to look for embedded resources in
        /// </summary>
        public Assembly EmbeddingAssembly { get; private set; }

        /// <summary>
        /// Any prefix used to fully qualify resources embedded in assembly (ex. MyProject.MyPackage.Resources)
        /// </summary>
        public string ResourcePrefix { get; private set; }

        /// <summary>
        /// Resolves the specicified resource to its embedded stream
        /// </summary>
        /// <param name="resourceName">Name of the embedded resource (could be prefixed with desired namespace)</param>
        /// <returns>A Stream containing embedded resource</returns>
        public Stream GetResource(string resourceName) => this.EmbeddingAssembly.GetManifestResourceStream(resourceName);

        /// <summary>
        /// Resolves a relative resource name into an absolute resource name by trying to fully qualify the name with <see cref="ResourcePrefix"/>
        /// </summary>
        /// <param name="resourceName">name of the embedded resource to find</param>
        /// <returns>returns null if resource could not be found in the <see cref="EmbeddingAssembly"/></returns>
        public string GetAbsoluteResourceName(string resourceName)
        {
            string result = null;

            // Returns the name itself if a resource has that name. Otherwise it tries the prefixed
            // name, and otherwise returns null. The stream is opened only to check that the
            // resource exists.
            if (!string.IsNullOrWhiteSpace(resourceName))
            {
                // normalize locale links FOR REAL
                resourceName = resourceName.Replace(".fr.", "-fr.");

                Stream embeddedStream = null;

                try
                {
                    embeddedStream = this.EmbeddingAssembly.GetManifestResourceStream(resourceName);

                    if (embeddedStream != null)
                    {
                        result = resourceName;
                    }
                    else if (this.ResourcePrefix != null)
                    {
                        // For example prefix "A.B" and name "x.xsl" give "A.B.x.xsl".
                        var fullResourceName = this.ResourcePrefix + "." + resourceName;

                        embeddedStream = this.EmbeddingAssembly.GetManifestResourceStream(fullResourceName);

                        if (embeddedStream != null)
                        {
                            result = fullResourceName;
                        }
                    }
                }
                finally
                {
                    embeddedStream?.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves a relative URI to be used to find embedded resouces in an assembly into an absolute one
        /// </summary>
        /// <param name="baseUri">The base URI used to compute the absolute URI if the relative URI is not already absolute. </param>
        /// <param name="relativeUri">The URI to resolve. The URI can be absolute or relative. If absolute, this value effectively replaces the baseUri value. </param>
        /// <returns>Never returns the absolute uri since it needs to refer to embedded assembly content only</returns>
        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            Uri result = null;

            // Returns null when there is no match. Inside AggregatedXmlUrlResolver that lets the
            // next resolver try.
            if (!string.IsNullOrWhiteSpace(relativeUri))
            {
                // attempt to find an embedded resource name that matches the URI resource name
                var resource = this.GetAbsoluteResourceName(relativeUri);

                if (resource != null)
                {
                    // A relative URI keeps the plain resource name, so GetEntity can read it back
                    // through OriginalString.
                    result = new Uri(resource, UriKind.Relative);

                    ConversionCore.TraceVerboseMessage("Embedded resolved '" + relativeUri + "' to '" + resource + "'");
                }
            }

            return result;
        }

        /// <summary>
        /// Maps a URI to an object contains the actual resource
        /// </summary>
        /// <param name="absoluteUri">A Uri that identifies the resource.</param>
        /// <param name="role">The current unused.</param>
        /// <param name="ofObjectToReturn">The current unused.</param>
        /// <returns>A System.IO.Stream object or null if a type other than stream is specified.</returns>
        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn) => this.GetResource(absoluteUri.OriginalString);
    }
}
