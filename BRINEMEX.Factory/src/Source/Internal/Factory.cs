using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System.Xml.XPath;
using System;

namespace BRINEMEX.Factory.Source.Internal
{
    /// <summary>
    /// This classes creates TOC objects from buildxmls etc.
    /// </summary>
    public static class SerializeToc
    {
        private const string xmlRoot = "ROOT";
        private const string xmlExp = "E";
        private const string xmlItem = "I";
        private const string attIdentifier = "id";
        private const string attType = "type";
        private const string attIndex = "index";
        private const string attOccurs = "occurs";
        private const string attSubscribe = "ss";

        /// <summary>
        /// Create a (xml) toc file from TOC collection
        /// </summary>
        /// <param name="collection">TOC collection to serialize</param>
        /// <returns>XML Element representation of this collection</returns>
        public static XElement Serialize(IEnumerable<ITocItem> collection)
        {
            XElement root = new XElement(xmlRoot);
            recurseSerialize(root, collection);
            return root;
        }
        private static void recurseSerialize(XElement parent, IEnumerable<ITocItem> collection)
        {
            foreach (ITocItem x in collection)
            {
                XElement xItem = new XElement(xmlItem);
                xItem.Add(new XAttribute(attIdentifier, IDT.Print(x.ID)));
                xItem.Add(new XAttribute(attType, x.Type.ToString()));
                xItem.Add(new XAttribute(attIndex, x.Index));
                xItem.Add(new XAttribute(attOccurs, x.MaxOccurs != null ? x.MaxOccurs.ToString() : ""));
                if (x.Children.Any()) { recurseSerialize(xItem, x.Children); } // recursion
                // Each expression becomes an E element whose text is the expression part string.
                // The id attribute falls back to an empty string, and the subscribe flag is always
                // written.
                if (x.Expressions.Any()) { foreach (IExpression link in x.Expressions) xItem.Add(new XElement(xmlExp,
                    new object[]
                    {
                        link.GetPart.GetString(),
                        new XAttribute(attIdentifier, link.ID != null ? link.ID : ""),
                        new XAttribute(attSubscribe, link.Subscribe)
                    })); }

                parent.Add(xItem); // serialize into file
            }
        }

        /// <summary>
        /// Deserialize a stream into a TOC collection
        /// </summary>
        /// <param name="reader">Stream to deserialize</param>
        /// <returns>TOC collection</returns>
        public static IEnumerable<ITocItem> BuildToc(XmlReader reader)
        {
            List<ITocItem> retVal = new List<ITocItem>();
            while (reader.Read())
            {
                if (reader.Name == "I")
                {
                    retVal.Add(BuildTocItem(XElement.Load(reader.ReadSubtree())));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Deserialize an XElement into a TOC collection
        /// </summary>
        /// <param name="collection">XElement to deserialize</param>
        /// <returns>TOC collection</returns>
        public static IEnumerable<ITocItem> BuildToc(XElement collection)
        {
            List<ITocItem> retVal = new List<ITocItem>();
            if (collection == null) return retVal;
            foreach (XElement x in collection.Elements(xmlItem))
            {
                retVal.Add(BuildTocItem(x));
            }
            return retVal;
        }

        /// <summary>
        /// The id, type and index attributes are required: a missing one throws when its Value is
        /// read. A type name not in TocType or a non-numeric index also makes the parse throw.
        /// </summary>
        private static ITocItem BuildTocItem(XElement x)
        {
            return new TocItem(
                id: IDT.Parse(x.Attribute(attIdentifier).Value),
                type: (TocType)Enum.Parse(typeof(TocType), x.Attribute(attType).Value),
                index: short.Parse(x.Attribute(attIndex).Value),
                maxOccurs: XmlFormatter.ShortValue(x.Attribute(attOccurs)),
                children: DeserializeItems(x.Elements(xmlItem)),
                expressions: DeserializeExpressions(x.Elements(xmlExp)));
        }

        private static IEnumerable<ITocItem> DeserializeItems(IEnumerable<XElement> collection)
        {
            // Empty input returns a shared empty sequence instead of allocating a list.
            if (!collection.Any()) return Enumerable.Empty<ITocItem>();

            var retVal = new List<ITocItem>();
            foreach (XElement x in collection)
            {
                retVal.Add(BuildTocItem(x));
            }

            return retVal;
        }

        private static IEnumerable<IExpression> DeserializeExpressions(IEnumerable<XElement> collection)
        {
            if (!collection.Any()) { return Enumerable.Empty<IExpression>(); }
            var links = new List<IExpression>();
            foreach (XElement x in collection)
            {
                // The subscribe flag is read with BooleanTrueValue here, whereas
                // SerializeStructure reads its own ss attribute with BooleanValue.
                links.Add(ExpressionFactory.CreateExpression(
                    XmlFormatter.StringValue(x.Attribute(attIdentifier)),
                    x.Value,
                    XmlFormatter.BooleanTrueValue(x.Attribute(attSubscribe))));
            }
            return links;
        }
    }

    /// <summary>
    /// Reads resources from files under RootPath. The add, add-many and update methods store
    /// nothing and return false.
    /// </summary>
    public class SimpleLibraryProvider : ILibraryProvider
    {
        public SimpleLibraryProvider() : this(null)
        {
        }

        public SimpleLibraryProvider(string rootPath)
        {
            // A null root path falls back to the configured root path.
            RootPath = rootPath ?? ConfigValues.Instance.RootPath;
        }

        public string RootPath { get; set; }

        public bool AddResource(string taxtype, short year, IResourceInstance resource, bool stable, string version)
        {
            return false;
        }

        public bool AddResources(string taxtype, short year, IEnumerable<IResourceInstance> resources, bool stable, string version)
        {
            return false;
        }

        public IResourceInstance GetResource(string type, short year, string name, string version)
        {
            // Forwards with stableonly set to true.
            return GetResource(type, year, name, true, version);
        }

        public IResourceInstance GetResource(string type, short year, string name, bool stableonly = true, string version = null)
        {
            // Only the name is used: it is joined to RootPath, and type, year, stableonly and
            // version do not affect the lookup. A missing file returns null, and an existing one
            // is deserialized as a Beacon resource.
            string fileName = Path.Combine(RootPath, name);
            if (!File.Exists(fileName))
            {
                return null;
            }
            return SerializeResource.DeserializeFile(fileName, ResourceType.Beacon);
        }

        public IEnumerable<IResourceInstance> GetResources(string type, short year, string name, string version = null, bool stable = true)
        {
            throw new NotImplementedException("GetResources");
        }

        public bool UpdateLibrary(string taxtype, short year, string version, bool setStable, bool setActive)
        {
            return false;
        }
    }
}
