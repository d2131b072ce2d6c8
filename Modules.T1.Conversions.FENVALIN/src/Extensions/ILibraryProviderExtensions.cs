using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Tools;
using BRINEMEX.Utilities.Tools;

namespace Modules.T1.Conversions.FENVALIN.Extensions
{
    public static class ILibraryProviderExtensions
    {
        #region Methods

        /// <summary>
        /// Tries to locate the Resource Instance identified by resource name within the library using the context
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="resourceName">the resourceName is the name of a particular.  Artifacts differing by version are identifed as an Instance per version.</param>
        /// <param name="context">the context provides the Tax Area (by which the library provider identifies the "root" folder to search from),
        ///  the taxtype (which is attached in secondary layers to the Tax Area root),
        ///  the tax year, and the version of the resource</param>
        /// <returns></returns>
        public static IResourceInstance GetResource(this ILibraryProvider provider, String resourceName, IImportContext context)
        {
            // The tax type enum is passed as its text name. context must not be null.
            return provider.GetResource($"{context.TaxType}", context.TaxYear, resourceName, context.Version);
        }

        public static XTransform LoadTransform(this ILibraryProvider provider, 
            String resourceName, 
            IImportContext context, 
            XsltSettings settings = null, 
            XmlResolver documentResolver = null)
        {
            XTransform transform = null;
            var instance = GetResource(provider, resourceName, context);

            if (instance != null)
            {
                using (var data = new MemoryStream())
                {
                    // The bookmark rewinds the stream after serialization, so the transform reads
                    // from the start.
                    using (var sb = StreamBookmark.Rewind(data))
                    {
                        SerializeResource.Serialize(instance, data, null);
                    }

                    // The stream is disposed after construction, so XTransform must finish reading
                    // it in the constructor.
                    transform = new XTransform(data, settings ?? XsltSettings.Default, documentResolver);
                }
            }
            return transform;
        }

        #endregion
    }
}
