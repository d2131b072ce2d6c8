/*
 * Turns an XML description into a tree of structure items. Each "S" element becomes a
 * StructureItem that holds its nested "S" children, its "V" value items, its "E" expressions and
 * the rules from its "R" element. DeserializeStructure and DeserializeStructures call each other,
 * so the nesting depth of the result follows the XML. ValidationParser supplies the validation
 * properties, initial value and rules. The optional factory context is passed down to value
 * parsing but not to expressions or rules, and no state is kept between calls.
 */
namespace BRINEMEX.Factory.Source
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using BRINEMEX.Factory.Objects;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Utilities;

    public static class StructureParser
    {
        private const string xmlRoot = "Root";
        /// <summary>
        /// Single-letter element names read from the XML: S nests structures, V holds typed values,
        /// R holds rules and E holds expressions.
        /// </summary>
        private const string xmlStructure = "S";
        private const string xmlValue = "V";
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

        /// <summary>
        /// Only direct "S" children of the given element are read, and other element names are
        /// ignored; a null element gives an empty list instead of throwing.
        /// </summary>
        public static IEnumerable<IStructureItem> BuildStructure(XElement collection, IFactoryContext context = null)
        {
            List<IStructureItem> Collection = new List<IStructureItem>();

            if (collection == null)
            {
                return Collection;
            }

            foreach (var s in collection.Elements(xmlStructure))
            {
                Collection.Add(DeserializeStructure(s, context));
            }

            return Collection;
        }

        // Deserialise XML Element into IStructuteItem
        public static IStructureItem DeserializeStructure(XElement x, IFactoryContext context = null)
        {
            // The occurs attribute is read twice: once for the occurs value and once to tell
            // IdentifierValue whether it is present. Only the first "R" child is used for rules,
            // and when there is none, DeserializeRules gets null and returns an empty list.
            return new StructureItem(
                    XmlFormatter.IdentifierValue(x.Attribute(attIdentifier), XmlFormatter.ShortValue(x.Attribute(attOccurs)).HasValue),
                    XmlFormatter.ShortValue(x.Attribute(attOccurs)),
                    XmlFormatter.RelevanceValue(x.Attribute(attRelIncludes), x.Attribute(attRelExcludes)),
                    DeserializeStructures(x.Elements(xmlStructure), context),
                    DeserializeValues(x.Elements(xmlValue), context),
                    DeserializeExpressions(x.Elements(xmlExp)), 
                    ValidationParser.DeserializeRules(x.Element(xmlRules))
            );
        }

        // Deserialise collection XML Elements into set of IStructuteItems
        public static IEnumerable<IStructureItem> DeserializeStructures(IEnumerable<XElement> collection, IFactoryContext context = null)
        {
            // An empty input returns a shared empty sequence instead of allocating a list; the
            // input is enumerated twice, once by Any and once by the loop.
            if (!collection.Any())
            {
                return Enumerable.Empty<IStructureItem>();
            }

            List<IStructureItem> Collection = new List<IStructureItem>();

            foreach (var s in collection)
            {
                Collection.Add(DeserializeStructure(s, context));
            }

            return Collection;
        }

        // --------------------------------------------------------------------
        // XmlValue Index [V]
        // --------------------------------------------------------------------

        private static IEnumerable<IValueItem> DeserializeValues(IEnumerable<XElement> collection, IFactoryContext context = null)
        {
            if (!collection.Any())
            {
                return Enumerable.Empty<IValueItem>();
            }

            List<IValueItem> Collection = new List<IValueItem>();

            foreach (var v in collection)
            {
                // The id, type and input attributes are mandatory: a missing one throws
                // NullReferenceException on Value, byte.Parse throws OverflowException for an id
                // such as "300", and Enum.Parse throws on a name that is not defined.
                byte vid = byte.Parse(v.Attribute(attIdentifier).Value);
                var type = (ValType)Enum.Parse(typeof(ValType), v.Attribute(attType).Value);
                var input = (InputType)Enum.Parse(typeof(InputType), v.Attribute(attInput).Value);
                var vis = XmlFormatter.BooleanTrueValue(v.Attribute(attVisible));
                var enb = XmlFormatter.BooleanTrueValue(v.Attribute(attEnabled));
                // Validation properties come from the V element's own child elements, converted
                // according to the parsed ValType.
                var validations = ValidationParser.DeserializePropeties(type, v, context);
                // The initial value is the Value of the first Initial property, or null when there
                // is none; the casts in the switch unbox it, so it must be null or of exactly that
                // case's type, for example a boxed int for Integer, or InvalidCastException is
                // thrown.
                var iniProp = validations.FirstOrDefault(q => q.Type == ValueValidationType.Initial);
                object iniValue = iniProp?.Value;

                // The required attribute is translated into a 
                // IsCompleteRequired validation property
                // so that it doesn't rely on the existence of the required flag
                // which gets lost down the versions. 
                if (XmlFormatter.BooleanValue(v.Attribute(attRequired)))
                {
                    // An explicit IsCompleteRequired child takes precedence and is kept with its
                    // own value, even false, so the flag never produces a duplicate property.
                    if (!validations.Any(q => q.Type == ValueValidationType.IsCompleteRequired))
                    {
                        validations.Add(new ValidationProperty(ValueValidationType.IsCompleteRequired, true));
                    }
                }

                // A ValType without a case here adds no value item, so that V element is dropped
                // without an error.
                switch (type)
                {
                    case ValType.Boolean:
                        Collection.Add(new ValueBoolean(vid, input, enb, vis, (bool?)iniValue, validations));
                        break;
                    case ValType.Date:
                        Collection.Add(new ValueDate(vid, input, enb, vis, (DateTime?)iniValue, validations));
                        break;
                    case ValType.Decimal:
                        Collection.Add(new ValueDecimal(vid, input, enb, vis, (decimal?)iniValue, validations));
                        break;
                    case ValType.Float:
                        Collection.Add(new ValueFloat(vid, input, enb, vis, (double?)iniValue, validations));
                        break;
                    case ValType.Integer:
                        Collection.Add(new ValueInteger(vid, input, enb, vis, (int?)iniValue, validations));
                        break;
                    case ValType.Enum:
                        // Enum values carry their initial value as a ushort.
                        Collection.Add(new ValueEnum(vid, input, enb, vis, (ushort?)iniValue, validations));
                        break;
                    case ValType.String:
                        Collection.Add(new ValueString(vid, input, enb, vis, (string)iniValue, validations));
                        break;
                }
            }

            return Collection;
        }

        // expressions

        private static IEnumerable<IExpression> DeserializeExpressions(IEnumerable<XElement> collection)
        {
            // Expression text is passed through unchanged, with the id attribute and the "ss"
            // subscribe flag.
            if (!collection.Any()) return Enumerable.Empty<IExpression>();
            List<IExpression> Collection = new List<IExpression>();

            foreach (var e in collection)
            {
                Collection.Add(ExpressionFactory.CreateExpression
                               (
                                   XmlFormatter.StringValue(e.Attribute(attIdentifier)),
                                   e.Value, XmlFormatter.BooleanTrueValue(e.Attribute(attSubscribe))
                               )
                              );
            }
            return Collection;
        }
    }
}
