/*
 * Collects localized resource strings from a compiled mapping named ResourceStrings and returns
 * them as XName-keyed values ready to be added as mapping parameters. Each data element that has a
 * name attribute and a matching lang attribute becomes one entry. Its key is the name in the
 * resources namespace, and its value is the element's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.IO.Mapping; //<<- allows CompiledMapping type to get defined packnames
using BRINEMEX.IO.Tools;

namespace Modules.T1.Conversions.FENVALIN.MappingExtensions
{
    //This is the sample resource factory for custom/resource strings.
    public static class MappingResourceFactory
    {
        #region Fields

        public const String FileName = "ResourceStrings";
        public static readonly XNamespace Namespace = "http://solbenor.ca/conversions/v1/mapping/resources";

        #endregion

        #region Methods

        public static IEnumerable<KeyValuePair<XName, Object>> GetResourceStrings(this IMappingCompiler compiler, LanguageEnum? lang)
        {
            IDictionary<XName, Object> result = null;
            if (compiler == null) throw new ArgumentNullException(nameof(compiler));

            // None is treated like Unknown, and a null language also falls back to Unknown below,
            // so both select entries marked lang='Unknown'.
            if (lang == LanguageEnum.None)
                lang = LanguageEnum.Unknown;

            // Only the first mapping with that name is read.
            var resFile = compiler.Collection.FirstOrDefault(cm => cm.Name == FileName);
            if (resFile != null)
            {
                //we use the passed in language
                var mapLang = $"{lang ?? LanguageEnum.Unknown}";

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
                string nsalias = "res";
                nsmgr.AddNamespace(nsalias, Namespace.NamespaceName);

                //create the sort of key off the namespaced name and value using the inner text
                result = resFile.Mapping.XPathSelectElements($"{nsalias}:data[@name and @lang='{mapLang}']", nsmgr).ToDictionary
                (
                (x) => Namespace + x.Attribute("name").Value,
                (x) => (Object)x.Value
                );
            }
            // Without a resource mapping, the result is an empty sequence, never null.
            return result ?? Enumerable.Empty<KeyValuePair<XName, Object>>();
        }


        #endregion
    }
}
