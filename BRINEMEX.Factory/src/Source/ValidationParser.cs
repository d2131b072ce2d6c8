/*
 * Converts validation properties between XML elements and ValidationProperty objects. An element's
 * local name is the ValueValidationType name and its text is the value. The optional desc, param,
 * inc and exc attributes carry the descriptor, parameter and relevance. SerializeProperty writes
 * one property. DeserializePropeties reads a value's property children, converting content by the
 * value's ValType, and DeserializeRules reads a rule container with a smaller set of conversions.
 * Both readers skip element names that are not ValueValidationType names.
 */
namespace BRINEMEX.Factory.Source
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using BRINEMEX.Factory.Objects;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Utilities;
    using BRINEMEX.Utilities.Tools;

    public static class ValidationParser
    {
        private const string attDescriptor = "desc";
        private const string attParam = "param";
        private const string attRelIncludes = "inc";
        private const string attRelExcludes = "exc";

        // Values are trusted objects are assumed to be well formed, for spped
        public static XElement SerializeProperty(IValidationProperty property)
        {
            // The element is named with the enum's ToString, which is the same name the readers
            // parse back. The XElement constructor ignores null content, so an absent descriptor
            // or empty param leaves out that attribute.
            var element = new XElement(property.Type.ToString(),
                                    Conversion.ConvertToString(property.Value), // element value always as string
                                    property.DescriptorID != null ? new XAttribute(attDescriptor, property.DescriptorID) : null, // Optional
                                    !string.IsNullOrEmpty(property.Param) ? new XAttribute(attParam, property.Param) : null // Optional
            );

            // Relevance and its Includes and Excludes must be non-null here; each attribute is
            // written only when its list has entries.
            if (property.Relevance.Includes.Any())
            {
                element.Add(new XAttribute(attRelIncludes, RelevanceBuilder.SerializeIncludes(property.Relevance))); // Optional
            }

            if (property.Relevance.Excludes.Any())
            {
                element.Add(new XAttribute(attRelExcludes, RelevanceBuilder.SerializeExcludes(property.Relevance))); // Optional
            }

            return element;
        }

        /// <summary>
        /// Each direct child of the V element is a candidate property; unlike DeserializeRules,
        /// conversion here depends on the value's ValType.
        /// </summary>
        public static List<IValidationProperty> DeserializePropeties(ValType type, XElement container, IFactoryContext context = null)
        {
            List<IValidationProperty> properties = new List<IValidationProperty>();

            foreach (var element in container.Elements())
            {
                string content = element.Value; // element naming convention = AspectProperty name, i.e. <IsComplete2>

                // Content containing the "{yyyy" placeholder is substituted before any conversion,
                // whatever the property type.
                if (content.Contains("{yyyy"))
                {
                    content = ContentFormatter.SubstituteValuesStatic(content); // Deserialise only occurence
                }

                // Attempt to parse the ValidationType from the element name

                ValueValidationType valType = default(ValueValidationType);

                // Enum.TryParse is case-sensitive here, so an element name that differs only in
                // case is skipped.
                if (Enum.TryParse(element.Name.LocalName, out valType)) // Ignores any unrecognised xml elements
                {
                    // Precendence the most likely property use cases here

                    object value = null;

                    switch (valType)
                    {
                        case ValueValidationType.Initial: // reflects the type data
                            value = Conversion.ConvertTo(type, content);
                            break;

                        // Min and Max on a String value bound its length, so they are converted as
                        // Integer; for example, Max "50" becomes the int 50, while on a Decimal
                        // value it stays a decimal. This content also passes through
                        // ResourceParser, unlike Initial.
                        case ValueValidationType.Min: // Minimum, LengthMinimum
                        case ValueValidationType.Max: // Maximum, LengthMaximum; Ints, Strings count only
                            value = Conversion.ConvertTo((type == ValType.String) ? ValType.Integer : type, ResourceParser.ProcessString(content, context));
                            break;

                        case ValueValidationType.IsInitial:
                        case ValueValidationType.IsCompleteRequired: // Boolean flag
                            // Boolean flags go through the safe boolean conversion.
                            value = Conversion.ConvertToBooleanSafe(content);
                            break;

                        case ValueValidationType.Concept: // Objectnames only (String)
                            value = Conversion.ConvertTo(type, content);
                            break;

                        case ValueValidationType.Documentation:
                            value = Conversion.ConvertTo(type, content);
                            break;

                        case ValueValidationType.Pattern: // Must be a compilable Regex
                            // Pattern content goes through the safe regular-expression conversion.
                            value = Conversion.ConvertToRegularExpressionSafe(content);
                            break;

                        // NB: Integers only:

                        case ValueValidationType.LineColumns: // Always Integer
                        case ValueValidationType.LineRows: // Always Integer
                            // Line sizes are integers whatever the value's own type.
                            value = Conversion.ConvertToInteger(content);
                            break;

                        default:
                            // Any other recognised type keeps its raw, possibly substituted,
                            // string.
                            value = content; // Captures everything else
                            break;
                    }

                     properties.Add(new ValidationProperty(valType, value, XmlFormatter.StringValue(element.Attribute(attDescriptor))
                                   , XmlFormatter.RelevanceValue(element.Attribute(attRelIncludes), element.Attribute(attRelExcludes))
                                   , XmlFormatter.StringValue(element.Attribute(attParam))
                     ));
                }
            }

            return properties;
        }

        /// <summary>
        /// A null container, as StructureParser passes when there is no R element, gives an empty
        /// list.
        /// </summary>
        public static IEnumerable<IValidationProperty> DeserializeRules(XElement container)
        {
            List<IValidationProperty> collection = new List<IValidationProperty>();

            if (container == null)
            {
                return collection;
            }

            foreach (var element in container.Elements())
            {
                ValueValidationType valType = default(ValueValidationType);

                if (Enum.TryParse(element.Name.LocalName, out valType)) // Ignores any unrecognised xml element names
                {
                    object value = null;

                    switch (valType)
                    {
                        // Index based events are part of validation posiiton event collection protocol
                        case ValueValidationType.PositionIncludes:
                        case ValueValidationType.PositionExcludes:
                            // Position rules hold integers and list index and occurs rules hold
                            // ushorts; rule content gets no placeholder substitution or resource
                            // processing.
                            value = Conversion.ConvertToInteger(element.Value);
                            break;

                        case ValueValidationType.ListIndexInstance:
                        case ValueValidationType.ListIndexOccurs:
                        case ValueValidationType.ListOccursInstance:
                            value = Conversion.ConvertToUShort(element.Value);
                            break;

                        default:
                            // Other rule types keep the element's raw text.
                            value = element.Value;
                            break;
                    }

                     collection.Add(new ValidationProperty(valType, value, XmlFormatter.StringValue(element.Attribute(attDescriptor))
                                   , XmlFormatter.RelevanceValue(element.Attribute(attRelIncludes), element.Attribute(attRelExcludes))
                                   , XmlFormatter.StringValue(element.Attribute(attParam))
                     ));
                }
            }

            return collection;
        }
    }
}
