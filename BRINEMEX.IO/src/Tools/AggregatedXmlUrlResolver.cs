/*
 * Chains XmlUrlResolvers: both ResolveUri and GetEntity ask each resolver in the order added and
 * return the first non-null answer, falling back to the base XmlUrlResolver when none answers.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace BRINEMEX.IO.Tools
{
    public class AggregatedXmlUrlResolver : XmlUrlResolver
    {
        readonly List<XmlUrlResolver> _Resolvers = new List<XmlUrlResolver>();

        public AggregatedXmlUrlResolver() { }

        public AggregatedXmlUrlResolver(params XmlUrlResolver[] resolvers) => this._Resolvers.AddRange(resolvers);

        public void Add(XmlUrlResolver resolver) => this._Resolvers.Add(resolver);

        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            // The first resolver added has priority. Later ones are asked only when every earlier
            // one returns null.
            foreach (var resolver in _Resolvers)
            {
                Uri uri = resolver.ResolveUri(baseUri, relativeUri);

                if (uri != null)
                {
                    return uri;
                }
            }

            // Used when the list is empty or every resolver returned null.
            return base.ResolveUri(baseUri, relativeUri);
        }

        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            object entity = null;

            foreach (XmlUrlResolver resolver in _Resolvers)
            {
                // Any resolver that throws stops the search, because exceptions are not caught
                // here.
                entity = resolver.GetEntity(absoluteUri, role, ofObjectToReturn);

                if (entity != null)
                {
                    return entity;
                }
            }

            return base.GetEntity(absoluteUri, role, ofObjectToReturn);
        }
    }
}
