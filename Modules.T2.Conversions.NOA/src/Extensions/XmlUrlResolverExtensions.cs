/*
 * Loads named resources through an XmlUrlResolver by resolving the bare name to a URI with no base
 * and then asking GetEntity for the object. One path expects an IResourceInstance, another reads a
 * returned Stream to the end as text, and the lenient text path turns any failure into null. With
 * PackageUrlResolver, a packaged text resource comes back as a UTF-8 memory stream.
 */
namespace Modules.T2.Conversions.NOA.Extensions
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;
    using BRINEMEX.Infrastructure.Interfaces.Library;

    public static class XmlUrlResolverExtensions
    {
        public static IResourceInstance GetResourceInstance(this XmlUrlResolver resolver, string resourceName)
        {
            var instance = default(IResourceInstance);
            var uri = resolver.ResolveUri(null, resourceName);
            // The entity is requested only when the resolver claims the type; otherwise instance
            // stays null and the name is reported through FileNotFoundException.
            if (resolver.SupportsType(uri, typeof(IResourceInstance)))
            {
                instance = resolver.GetEntity(uri, null, typeof(IResourceInstance)) as IResourceInstance;
            }
            return instance ?? throw new FileNotFoundException(resourceName);
        }

        public static string GetResourceString(this XmlUrlResolver resolver, string resourceName)
        {
            var text = default(string);
            var uri = resolver.ResolveUri(null, resourceName);
            // No particular type is requested, so whatever the resolver returns by default decides
            // whether the text can be read.
            var entity = resolver.GetEntity(uri, null, null);
            if (entity is Stream stream)
            {
                // Disposing the reader also closes the entity stream.
                using (var reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
            }
            else
            {
                // A null entity also ends up here, and the exception message is then null.
                throw new NotImplementedException(entity?.GetType().FullName);
            }
            return text;
        }

        public static string GetResourceStringSafe(this XmlUrlResolver resolver, string resourceName)
        {
            string text = null;
            try
            {
                // Any exception, including one for a missing resource, leaves text null.
                text = GetResourceString(resolver, resourceName);
            }
            catch
            {
            }
            return text;
        }
    }
}
