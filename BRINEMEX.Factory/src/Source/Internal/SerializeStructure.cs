/*
 * Converts structure items to and from XML. Serialize builds a Root element that carries the XML
 * Schema instance namespace and a schema location under the configured schema root. It writes each
 * IStructureItem as an S element with its id, a keyword comment, and optional occurs and relevance
 * attributes. Inside go nested S children, V value elements, E expression elements and an R rules
 * element. The BuildStructure overloads and DeserializeStructure read that shape back, recursing
 * through DeserializeStructures. DeserializeValues and DeserializeExpressions rebuild the leaves,
 * and ValidationParser handles the rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Factory.Source.Internal
{
    public static class SerializeStructure
    {
        #region "Constants"

        private const string xmlRoot = "Root";
        private const string xmlStructure = "S";
        private const string xmlValue = "V";
        // rules are serialized on the structure instead of the object
        private const string xmlRules = "R";
        private const string xmlExp = "E";
        private const string attIdentifier = "id";
        private const string attOccurs = "occurs";
        private const string attRelIncludes = "inc";
        private const string attRelExcludes = "exc";
        private const string attType = "type";
        private const string attInput = "input";
        private const string attEnabled = "enb";
        private const string attRequired = "req";
        private const string attVisible = "vis";
        private const string attSubscribe = "ss";
        #endregion

        #region "Serialize"

        public static XElement Serialize(IEnumerable<IStructureItem> collection)
        {
            XElement root = new XElement(xmlRoot);
            XNamespace ns = "http://www.w3.org/2001/XMLSchema-instance";
            root.Add(new XAttribute(XNamespace.Xmlns + "xsi", ns.NamespaceName));
            // The schema location is a path joined from ConfigValues.Instance.SchemaRootPath and
            // Structure.xsd, so the output depends on configuration.
            root.Add(new XAttribute(ns + "noNamespaceSchemaLocation", Path.Combine(ConfigValues.Instance.SchemaRootPath, "Structure.xsd")));
            recurseSerialize(root, collection);

            return root;
        }

        private static void recurseSerialize(XElement parent, IEnumerable<IStructureItem> collection)
        {
            foreach (IStructureItem x in collection)
            {
                XElement xStruct = new XElement(xmlStructure);
                xStruct.Add(new XAttribute(attIdentifier, IDT.Print(x.ID)));
                // Adds the identifier's keyword as an XML comment for readers of the file, or an
                // empty comment when there is none. Deserialization reads only elements and
                // attributes, so comments are ignored.
                xStruct.Add(new XComment(IDT.PrintKeyword(x.ID) ?? ""));
                // The occurs attribute is omitted when MaxOccurs is null.
                if (x.MaxOccurs != null)
                {
                    xStruct.Add(new XAttribute(attOccurs, x.MaxOccurs != null ? x.MaxOccurs.ToString() : ""));
                }
                // Includes and excludes are each written only when non-empty, as strings built by
                // RelevanceBuilder, and XmlFormatter.RelevanceValue parses both back together.
                if (x.Relevance.Includes.Any())
                {
                    xStruct.Add(new XAttribute(attRelIncludes, RelevanceBuilder.SerializeIncludes(x.Relevance)));
                }
                if (x.Relevance.Excludes.Any())
                {
                    xStruct.Add(new XAttribute(attRelExcludes, RelevanceBuilder.SerializeExcludes(x.Relevance)));
                }

                // Content inside S is written in this order: child S elements, then V values, then
                // E expressions, then one R element. The reader selects each kind by name, so
                // loading does not depend on that order.
                if (x.Children.Any()) // recursion
                {
                    recurseSerialize(xStruct, x.Children);
                }
                if (x.Values.Any()) // serialize each value
                {
                    foreach (IValueItem v in x.Values)
                    {
                        xStruct.Add(SerializeValue(v));
                    }
                }
                if (x.Expressions.Any()) // serialize any link (which might not have values)
                {
                    foreach (IExpression link in x.Expressions)
                    {
                        XElement xLink = new XElement(xmlExp, link.GetPart.GetString());
                        // The id attribute is written only for a non-null id, and ss only when
                        // Subscribe is true, so an E element with neither holds just the part
                        // string.
                        if (link.ID != null)
                        {
                            xLink.Add(new XAttribute(attIdentifier, link.ID));
                        }
                        if (link.Subscribe)
                        {
                            xLink.Add(new XAttribute(attSubscribe, link.Subscribe));
                        }
                        xStruct.Add(xLink);
                    }
                }

                // Structure rules go into one R wrapper, which DeserializeStructure reads back
                // with Element, taking the first R.
                if (x.Rules.Any())
                {
                    XElement xRules = new XElement(xmlRules);
                    foreach (IValidationProperty p in x.Rules)
                    {
                        xRules.Add(ValidationParser.SerializeProperty(p));
                    }
                    xStruct.Add(xRules);
                }

                parent.Add(xStruct);
            }
        }

        /// <summary>
        /// Writes a V element with id, type and input attributes. The enb and vis attributes appear
        /// only when false, and each validation property is appended to the element.
        /// </summary>
        private static XElement SerializeValue(IValueItem value)
        {
            XElement xVal = new XElement(xmlValue);
            xVal.Add(new XAttribute(attIdentifier, value.ID));
            xVal.Add(new XAttribute(attType, value.Type.ToString()));
            xVal.Add(new XAttribute(attInput, value.Input.ToString()));
            if (!value.IsEnabled)
            {
                xVal.Add(new XAttribute(attEnabled, value.IsEnabled));
            }
            if (!value.IsVisible)
            {
                xVal.Add(new XAttribute(attVisible, value.IsVisible));
            }

            if (value.Validation != null) // validation
            {
                foreach (IValidationProperty p in value.Validation)
                {
                    xVal.Add(ValidationParser.SerializeProperty(p));
                }
            }
            return xVal;
        }

        #endregion "Serialize"

        #region "Deserialize"

        /// <summary>
        /// Deserialize a stream into a structure collection
        /// </summary>
        public static IEnumerable<IStructureItem> BuildStructure(XmlReader reader)
        {
            List<IStructureItem> retVal = new List<IStructureItem>();
            // Streams the input and loads each element named S with its subtree. Nested S elements
            // are built inside DeserializeStructure rather than added as separate top-level items.
            while (reader.Read())
            {
                if (reader.Name == xmlStructure)
                {
                    retVal.Add(DeserializeStructure(XElement.Load(reader.ReadSubtree())));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Deserialize an XElement into a structure collection
        /// </summary>
        public static IEnumerable<IStructureItem> BuildStructure(XElement collection)
        {
            List<IStructureItem> retVal = new List<IStructureItem>();
            // A null element gives an empty list, and only direct S children are read.
            if (collection == null) { return retVal; }
            foreach (XElement x in collection.Elements(xmlStructure))
            {
                retVal.Add(DeserializeStructure(x));
            }
            return retVal;
        }

        /// <summary>
        /// Rebuilds one S element and, through DeserializeStructures, every S element below it.
        /// Absent V or E children yield empty sequences.
        /// </summary>
        public static IStructureItem DeserializeStructure(XElement x)
        {
            // ID
            Identifier id = XmlFormatter.IdentifierValue(x.Attribute(attIdentifier));
            // Occurs
            short? maxOccurs = XmlFormatter.ShortValue(x.Attribute(attOccurs));
            // Relevance
            IRelevance rel = XmlFormatter.RelevanceValue(x.Attribute(attRelIncludes), x.Attribute(attRelExcludes));

            IEnumerable<IStructureItem> children = DeserializeStructures(x.Elements(xmlStructure));
            IEnumerable<IValueItem> values = DeserializeValues(x.Elements(xmlValue));
            IEnumerable<IExpression> links = DeserializeExpressions(x.Elements(xmlExp));
            var rules = ValidationParser.DeserializeRules(x.Element(xmlRules));

            return new StructureItem(id, maxOccurs, rel, children, values, links, rules);
        }
        /// <summary>
        /// Deserialize a collection of elements into structures
        /// </summary>
        public static IEnumerable<IStructureItem> DeserializeStructures(IEnumerable<XElement> collection)
        {
            // Empty input returns a shared empty sequence without allocating.
            if (!collection.Any()) { return Enumerable.Empty<IStructureItem>(); }
            List<IStructureItem> structures = new List<IStructureItem>();
            foreach (XElement x in collection)
            {
                structures.Add(DeserializeStructure(x));
            }
            return structures;
        }
        private static IEnumerable<IValueItem> DeserializeValues(IEnumerable<XElement> collection)
        {
            if (!collection.Any()) { return Enumerable.Empty<IValueItem>(); }
            List<IValueItem> values = new List<IValueItem>();
            foreach (XElement x in collection)
            {
                // The id, type and input attributes are required, and a missing one throws. The id
                // must parse as a byte, 0 to 255, or byte.Parse throws.
                byte id = byte.Parse(x.Attribute(attIdentifier).Value);
                ValType type = (ValType)Enum.Parse(typeof(ValType), x.Attribute(attType).Value);
                InputType input = (InputType)Enum.Parse(typeof(InputType), x.Attribute(attInput).Value);
                bool vis = XmlFormatter.BooleanTrueValue(x.Attribute(attVisible));
                bool enb = XmlFormatter.BooleanTrueValue(x.Attribute(attEnabled));

                // Getting all props first, then process
                List<IValidationProperty> rules = ValidationParser.DeserializePropeties(type, x);
                // The initial value comes from the first rule of type Value. With none, value
                // stays null and each typed cast below gives null.
                object value = rules.FirstOrDefault(r => r.Type == ValueValidationType.Value)?.Value;
                bool req = XmlFormatter.BooleanValue(x.Attribute(attRequired));
                // A req attribute set to true guarantees a Required rule, which is added only when
                // the parsed rules lack one, so no duplicate appears. Serialize in this class
                // never writes req itself.
                if (req) // if true, make sure validated
                {
                    bool found = rules.Any(r => r.Type == ValueValidationType.Required);
                    if (!found) rules.Add(new ValidationProperty(ValueValidationType.Required, true, null, null, null));
                }
                // The ValType picks the value class and the unboxing cast, so the boxed value must
                // match exactly: a Decimal needs a boxed decimal, and a mismatch throws
                // InvalidCastException. Keyword maps to ValueString, and types not listed add no
                // value item.
                switch (type)
                {
                    case ValType.Boolean: values.Add(new ValueBoolean(id, input, enb, vis, value: (bool?)value, validation: rules)); break;
                    case ValType.Date: values.Add(new ValueDate(id, input, enb, vis, value: (DateTime?)value, validation: rules)); break;
                    case ValType.Decimal: values.Add(new ValueDecimal(id, input, enb, vis, value: (decimal?)value, validation: rules)); break;
                    case ValType.Float: values.Add(new ValueFloat(id, input, enb, vis, value: (double?)value, validation: rules)); break;
                    case ValType.Integer: values.Add(new ValueInteger(id, input, enb, vis, value: (int?)value, validation: rules)); break;
                    case ValType.Enumeration: values.Add(new ValueEnum(id, input, enb, vis, value: (ushort?)value, validation: rules)); break;
                    case ValType.Keyword: values.Add(new ValueString(id, input, enb, vis, value: (string)value, validation: rules)); break;
                }
            }
            return values;
        }

        private static IEnumerable<IExpression> DeserializeExpressions(IEnumerable<XElement> collection)
        {
            if (!collection.Any()) { return Enumerable.Empty<IExpression>(); }
            List<IExpression> links = new List<IExpression>();
            foreach (XElement x in collection)
            {
                // Each E element becomes an expression built from its optional id, its text as the
                // expression part and its ss flag read with BooleanValue.
                links.Add(ExpressionFactory.CreateExpression(
                    XmlFormatter.StringValue(x.Attribute(attIdentifier)), 
                    x.Value,
                    XmlFormatter.BooleanValue(x.Attribute(attSubscribe))));
            }
            return links;
        }

        #endregion "Deserialize"

    }
}
