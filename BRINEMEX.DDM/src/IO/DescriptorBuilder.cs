/*
 * Reads and writes diagnostic descriptors as XML, and the same object serves as both the builder
 * and the finished descriptor. ReadDescriptorCollection scans for descriptor elements and passes
 * each subtree to ReadDescriptor. That method takes the ID, type and tags from attributes, and the
 * localized title, summary and details from child elements, through the builder setters. Build
 * returns the same instance only when an ID and at least one title are present. Writing mirrors
 * this layout: a collection element wraps one element per descriptor, with a child element per
 * language entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.DDM.IO
{
    [System.Diagnostics.DebuggerDisplay("{ID}")]
    internal class DescriptorBuilder
                  : IDiagnosticDescriptor
                  , IDiagnosticDescriptorBuilder
    {
        public string ID { get; private set; }
        public DiagnosticType Type { get; private set; }
        /// <summary>
        /// Tags reads as empty until SetTags has received a non-null string.
        /// </summary>
        public IEnumerable<string> Tags { get { return _Tags ?? Enumerable.Empty<string>(); } }
        /// <summary>
        /// These getters expose the builder's own dictionaries, so changes made through them alter
        /// this descriptor.
        /// </summary>
        public IDictionary<LanguageEnum, string> Titles { get { return _Titles; } }
        public IDictionary<LanguageEnum, string> Summaries { get { return _Summaries; } }
        public IDictionary<LanguageEnum, string> Details { get { return _Details; } }

        protected DescriptorBuilder()
        {

        }

        #region ReadXml

        public static IEnumerable<IDiagnosticDescriptor> ReadDescriptorCollection(XmlReader reader)
        {
            // This is an iterator method, so the reader is only consumed while the caller
            // enumerates.
            if (reader == null) yield break;

            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.Element
                    && reader.LocalName == _XmlRootElement)
                {
                    // ReadSubtree keeps ReadDescriptor within this element. Descriptors that fail
                    // Build come back null and are skipped.
                    var d = ReadDescriptor(reader.ReadSubtree());
                    if (d != null) {
                        yield return d;
                    }
                }
            }
        }


        public static IDiagnosticDescriptor ReadDescriptor(XmlReader reader)
        {
            // This initial builder is used only if no root element appears. Elements read before a
            // root element are applied to it.
            var builder = new DescriptorBuilder() as IDiagnosticDescriptorBuilder;

            while (reader != null && reader.Read()) {
                if (reader.NodeType == XmlNodeType.Element) {
                    switch (reader.LocalName) {
                        case _XmlRootElement:

                            // Each root element starts a fresh builder, discarding anything
                            // collected so far.
                            builder = new DescriptorBuilder();
                                       
                            // Attributes are matched by local name, and unknown ones are ignored.
                            if (reader.MoveToFirstAttribute()) {
                                do {
                                    switch (reader.LocalName) {
                                        case _XmlTypeAttribute:
                                            builder.SetType(reader.Value);
                                            break;
                                        case _XmlIDAttribute:
                                            builder.SetID(reader.Value);
                                            break;
                                        case _XmlTagsAttribute:
                                            builder.SetTags(reader.Value);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                while (reader.MoveToNextAttribute());

                                // This returns to the element node so the next Read continues into
                                // its children instead of from an attribute.
                                reader.MoveToElement();
                            }

                            break;
                        case _XmlTitleElement:
                            var titleLang = reader.GetAttribute(_XmlLanguageAttribute);
                            // The language attribute is read before ReadTextContent moves the
                            // reader off the element. A missing or unknown language falls back to
                            // English through GetLanguage.
                            builder.AddTitle(reader.ReadTextContent(), titleLang);

                            break;
                        case _XmlSummaryElement:
                            var summaryLang = reader.GetAttribute(_XmlLanguageAttribute);
                            builder.AddSummary(reader.ReadTextContent(), summaryLang);

                            break;
                        case _XmlDetailsElement:
                            var detailsLang = reader.GetAttribute(_XmlLanguageAttribute);
                            builder.AddDetails(reader.ReadTextContent(), detailsLang);

                            break;
                        default:
                            break;
                    }
                }
            }

            // The result is null unless an ID and at least one title were read.
            return builder.Build();
        }

        #endregion
        #region WriteXml

        /// <summary>
        /// A null writer or a null collection writes nothing at all, not even the document start.
        /// </summary>
        public static void WriteDescriptorCollection(XmlWriter writer, IEnumerable<IDiagnosticDescriptor> descriptors)
        {
            if (writer != null
                && descriptors != null)
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(_XmlCollectionElement);
                foreach (var d in descriptors) {
                    WriteDescriptor(writer, d);
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        public static void WriteDescriptor(XmlWriter writer, IDiagnosticDescriptor descriptor)
        {
            if (writer != null && descriptor != null) {
                writer.WriteStartElement(_XmlRootElement);
                writer.WriteAttributeString(_XmlIDAttribute, descriptor.ID);
                // Type is written by name, which SetType parses back with Enum.TryParse.
                writer.WriteAttributeString(_XmlTypeAttribute, descriptor.Type.ToString());
                // Tags are joined with a single space, the same delimiter SetTags splits on, and
                // the attribute is omitted when there are none.
                if (descriptor.Tags.Any()) {
                    writer.WriteAttributeString(_XmlTagsAttribute, String.Join(_XmlTagDelimiter.ToString(), descriptor.Tags));
                }
                descriptor.Titles.ToList()
                    .ForEach(x => WriteLocalizedElement(writer, _XmlTitleElement, x));
                descriptor.Summaries.ToList()
                    .ForEach(x => WriteLocalizedElement(writer, _XmlSummaryElement, x));
                descriptor.Details.ToList()
                    .ForEach(x => WriteLocalizedElement(writer, _XmlDetailsElement, x));

                writer.WriteEndElement();
            }
        }

        private static void WriteLocalizedElement(XmlWriter writer, string elementName,
            System.Collections.Generic.KeyValuePair<LanguageEnum, string> element)
        {
            WriteLocalizedElement(writer, elementName, element.Key, element.Value);
        }
        

        private static void WriteLocalizedElement(XmlWriter writer, string elementName,
            LanguageEnum lang, string value)
        {
            writer.WriteStartElement(elementName);
            writer.WriteAttributeString(_XmlLanguageAttribute, lang.ToString());
            writer.WriteString(value);
            writer.WriteEndElement();
        }


        #endregion


        public IDiagnosticDescriptorBuilder SetID(string id)
        {
            // A null or blank ID is ignored, keeping any earlier value.
            if (!String.IsNullOrWhiteSpace(id)) {
                this.ID = id;
            }
            return this;
        }

        public IDiagnosticDescriptorBuilder SetType(string type)
        {
            DiagnosticType t;

            // On a failed parse, Type keeps its earlier value, or the enum default if nothing was
            // set.
            if (Enum.TryParse(type, out t)) {
                this.Type = t;
            }

            return this;
        }

        public IDiagnosticDescriptorBuilder SetTags(string delimitedTags)
        {
            if (delimitedTags != null) {
                // Empty entries are removed, so "a  b" yields ["a", "b"]. A later call replaces
                // all earlier tags.
                _Tags = delimitedTags.Split(new[] { _XmlTagDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            }

            return this;
        }

        public IDiagnosticDescriptorBuilder AddTitle(string title, string language = null)
        {
            this.AddTitle(title, GetLanguage(language));

            return this;
        }
        private void AddTitle(string title, LanguageEnum lang)
        {
            if (title != null) {
                // A second title in the same language overwrites the first. The same holds for
                // summaries and details.
                _Titles[lang] = _SubstituteValues(title);
            }
        }

        public IDiagnosticDescriptorBuilder AddSummary(string summary, string language = null)
        {
            this.AddSummary(summary, GetLanguage(language));

            return this;
        }
        private void AddSummary(string summary, LanguageEnum lang)
        {
            if (summary != null) {
                _Summaries[lang] = _SubstituteValues(summary);
            }
        }
        
        public IDiagnosticDescriptorBuilder AddDetails(string details, string language = null)
        {
            this.AddDetails(details, GetLanguage(language));

            return this;
        }
        private void AddDetails(string details, LanguageEnum lang)
        {
            if (details != null) {
                _Details[lang] = _SubstituteValues(details);
            }
        }


        public IDiagnosticDescriptor Build()
        {
            IDiagnosticDescriptor descriptor = null;

            if (this.ID != null && _Titles.Any()) {
                // The builder returns itself, so further setter calls also change the returned
                // descriptor.
                descriptor = this;
            }

            return descriptor;
        }



        private static LanguageEnum GetLanguage(string language)
        {
            LanguageEnum lang;
            // A null, unparsable or Unknown language maps to English. For example, "Unknown"
            // parses but still returns English.
            if (Enum.TryParse(language, out lang)
                && lang != LanguageEnum.Unknown)
            {
                return lang;
            }

            return _DefaultLanguage;
        }

        private static string _SubstituteValues(string source)
        {
            return source;
        }


        private const string _XmlCollectionElement = "diagnosticDescriptors";
        private const string _XmlRootElement = "diagnosticDescriptor";
        private const string _XmlTypeAttribute = "diagnosticType";
        private const string _XmlIDAttribute = "ID";
        private const string _XmlTagsAttribute = "tags";
        private const string _XmlTitleElement = "title";
        private const string _XmlSummaryElement = "summary";
        private const string _XmlDetailsElement = "details";
        private const string _XmlLanguageAttribute = "lang";
        private const char _XmlTagDelimiter = ' ';

        private string[] _Tags;
        private const LanguageEnum _DefaultLanguage = LanguageEnum.English;
        private readonly IDictionary<LanguageEnum,string> _Titles
                       = new Dictionary<LanguageEnum,string>();
        private readonly IDictionary<LanguageEnum,string> _Summaries
                       = new Dictionary<LanguageEnum,string>();
        private readonly IDictionary<LanguageEnum,string> _Details
                       = new Dictionary<LanguageEnum,string>();
    }
}
