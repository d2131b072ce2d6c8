/*
 * A Json.NET converter that reads JSON into XML by handing everything to a stock XmlNodeConverter,
 * but writes LINQ to XML trees to JSON by its own rules. Writing walks the tree recursively. A
 * document becomes a JSON object, and an element marked with the json:Array attribute becomes an
 * array. An element with child elements becomes an object, and any other element becomes a scalar
 * typed by its json:type attribute. Elements inside an array are written without property names,
 * attributes are never emitted as JSON members, and comments appear only in debug configuration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BRINEMEX.Infrastructure;
using BRINEMEX.IO.Tools;

namespace Modules.TX.Map.EFILE.Converters
{
    public class MappedXmlNodeConverter : JsonConverter
    {
        /// <summary>
        /// The namespace Json.NET's XML conversion uses for its type and Array marker attributes;
        /// both attribute names below are built in it.
        /// </summary>
        private static readonly XNamespace nsJson = "http://james.newtonking.com/projects/json";
        private static readonly XName typeAttName = XName.Get("type", nsJson.NamespaceName);
        private static readonly XName arrayAttName = XName.Get("Array", nsJson.NamespaceName);

        /// <summary>
        /// Values of the json:type attribute. The first three are written unquoted, and a missing
        /// attribute counts as String.
        /// </summary>
        private const string BooleanTypeName = "Boolean";
        private const string IntegerTypeName = "Integer";
        private const string NumberTypeName  = "Number";
        private const string StringTypeName  = "String";

        private XmlNodeConverter Inner { get; } = new XmlNodeConverter();
        /// <summary>
        /// When true, a document's root element contributes no property of its own, so
        /// &lt;R&gt;&lt;A&gt;1&lt;/A&gt;&lt;/R&gt; is written as {"A":"1"} instead of
        /// {"R":{"A":"1"}}.
        /// </summary>
        private bool OmitRootObject { get; }

        public MappedXmlNodeConverter(bool omitRootObject) => OmitRootObject = omitRootObject;

        public override bool CanConvert(Type objectType) => Inner.CanConvert(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            Inner.ReadJson(reader, objectType, existingValue, serializer);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Each call gets a new namespace manager, which is pushed and popped once per node
            // visited.
            XmlNamespaceManager manager = new XmlNamespaceManager(new NameTable());


            WriteJsonImpl(writer, value, serializer, manager);
        }


        private void WriteJsonImpl(JsonWriter writer, object value, JsonSerializer serializer, XmlNamespaceManager nsManager)
        {
            nsManager.PushScope();

            // Any node other than a document, element or comment, such as a text node, is written
            // as JSON null.
            switch (value)
            {
                case XDocument document:
                    WriteDocumentImpl(writer, document, serializer, nsManager);
                    break;
                case XElement element:
                    WriteElementImpl(writer, element, serializer, nsManager);
                    break;
                case XComment comment:
                    WriteCommentImpl(writer, comment);
                    break;
                default:
                    writer.WriteNull();
                    break;
            }

            nsManager.PopScope();
        }

        private void WriteDocumentImpl(JsonWriter writer, XDocument document, JsonSerializer serializer, XmlNamespaceManager nsManager)
        {
            writer.WriteStartObject();

            // Only the root element takes the OmitRootObject path; other top-level nodes, such as
            // comments, go through the general dispatch.
            foreach (XNode node in document.Nodes())
            {
                if (node is XElement root)
                    WriteRootElementImpl(writer, root, serializer, nsManager);
                else
                    WriteJsonImpl(writer, node, serializer, nsManager);
            }

            writer.WriteEndObject();
        }


        /// <summary>
        /// The root is always treated as an object here, even when it has no child elements or
        /// carries json:Array. OmitRootObject applies only when a whole XDocument is written, not
        /// when an XElement is passed directly.
        /// </summary>
        private void WriteRootElementImpl(JsonWriter writer, XElement element, JsonSerializer serializer, XmlNamespaceManager nsManager)
        {
            if (!OmitRootObject)
            {
                WriteJsonPropertyName(writer, element);
                writer.WriteStartObject();
            }

            WriteNodesImpl(writer, element.Nodes(), serializer, nsManager);

            if (!OmitRootObject)
                writer.WriteEndObject();
        }

        private void WriteElementImpl(JsonWriter writer, XElement element, JsonSerializer serializer, XmlNamespaceManager nsManager)
        {
            // The array check comes first, so an element marked as an array is written as an array
            // even when it has one child or none.
            if (IsArray(element))
                WriteJsonArrayImpl(writer, element, serializer, nsManager);
            else if (element.HasElements)
                WriteJsonObjectImpl(writer, element, serializer, nsManager);
            else
                WriteJsonValueImpl(writer, element, serializer, nsManager);
        }

        private void WriteCommentImpl(JsonWriter writer, XComment comment)
        {
            // Outside debug configuration, comments are dropped and leave nothing in the JSON.
            if (ConfigValues.Instance.IsDebug)
                writer.WriteComment(comment.Value);
        }

        private void WriteNodesImpl(JsonWriter writer, IEnumerable<XNode> nodes, JsonSerializer serializer, XmlNamespaceManager nsManager)
        {
            foreach (var node in nodes)
                WriteJsonImpl(writer, node, serializer, nsManager);
        }

        private void WriteJsonArrayImpl(JsonWriter writer, XElement element, JsonSerializer serializer, XmlNamespaceManager nsManager)
        {
            // A name is written only when the parent is not itself an array, because array items
            // have no names. Bookmark.Set receives the start and end calls and is disposed after
            // the children are written. Example: <Items
            // json:Array="true"><Item>1</Item><Item>2</Item></Items> gives "Items":["1","2"].
            if (!IsArray(element.Parent))
                WriteJsonPropertyName(writer, element);
            using (Bookmark.Set(writer.WriteStartArray, writer.WriteEndArray))
            {
                WriteNodesImpl(writer, element.Nodes(), serializer, nsManager);
            }
        }

        private void WriteJsonObjectImpl(JsonWriter writer, XElement element, JsonSerializer serializer, XmlNamespaceManager nsManager)
        {
            if (!IsArray(element.Parent))
                WriteJsonPropertyName(writer, element);

            using (Bookmark.Set(writer.WriteStartObject, writer.WriteEndObject))
            {
                WriteNodesImpl(writer, element.Nodes(), serializer, nsManager);
            }
        }

        private void WriteJsonPropertyName(JsonWriter writer, XElement element)
        {
            // Uses the XName text, so an element in a namespace gets that namespace in braces
            // before its local name, while an element with no namespace gets just its local name.
            writer.WritePropertyName($"{element.Name}");
        }

        private void WriteJsonValueImpl(JsonWriter writer, XElement element, JsonSerializer serializer, XmlNamespaceManager nsManager)
        {
            if (!IsArray(element.Parent))
                WriteJsonPropertyName(writer, element);

            // A leaf with empty text is written as null rather than as an empty string.
            if (string.IsNullOrEmpty(element?.Value))
            {
                writer.WriteNull();
                return;
            }

            string type;
            // Example: <Age json:type="Integer">42</Age> writes "Age":42, while <Age>42</Age>
            // writes "Age":"42". A type outside the four names is traced and still written as a
            // quoted string.
            switch (type = element.Attribute(typeAttName)?.Value ?? StringTypeName)
            {
                case BooleanTypeName:
                case IntegerTypeName:
                case NumberTypeName:
                    // Unquoted string
                    writer.WriteRawValue(element.Value);
                    break;
                case StringTypeName:
                    // Quoted string
                    writer.WriteValue(element.Value);
                    break;
                default:
                    Trace.WriteLine($"Unexpected attribute {typeAttName}='{type}'");
                    writer.WriteValue(element.Value);
                    break;
            }
        }

        private static bool IsArray(XElement element)
        {
            // The attribute is read with bool.TryParse, so only a case-insensitive true counts. A
            // null element such as the root's parent, a missing attribute, or text like yes all
            // give false.
            bool.TryParse(element?.Attribute(arrayAttName)?.Value ?? string.Empty, out var value);
            return value;
        }
    }
}
