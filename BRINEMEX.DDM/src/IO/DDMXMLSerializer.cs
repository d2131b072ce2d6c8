/*
 * Converts between XML and the DDM element tree in both directions. Read scans forward to the
 * first ruleset or DataRules root element and builds it through the element builders. ReadChildren
 * recurses into each recognised child's subtree, ReadAttributes feeds attribute name/value pairs
 * to SetProperties, and ReadContent supplies the text of expression elements. Write walks an
 * element tree depth first, dispatching on the element's Type and emitting attributes through
 * WriteContext, WriteRelevance and WriteVar before the children. An instance wraps either a reader
 * or a writer, never both, so each instance works in one direction only.
 */
using System.Collections.Generic;
using System.Xml;
using BRINEMEX.DDM.Language;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.DDM.IO {
    /// <summary>
    /// Clas for serializing/deserializing DDM language to XML.
    /// </summary>
    public class DDMXMLSerializer : IDDMElementReader, IDDMElementWriter {
        internal const char TAG_SEP = ' ';

        /// <summary>
        /// Rejects a null reader with ArgumentNullException; Writer stays null on this instance, so
        /// Write here emits nothing and still returns true.
        /// </summary>
        protected DDMXMLSerializer(XmlReader reader) {
            if (reader == null) { throw new System.ArgumentNullException(); }

            Reader = reader;
        }

        /// <summary>
        /// Rejects a null writer; Reader stays null on this instance, so Read here returns null
        /// without touching any stream.
        /// </summary>
        protected DDMXMLSerializer(XmlWriter writer) {
            if (writer == null) { throw new System.ArgumentNullException(); }

            Writer = writer;
        }

        /// <summary>
        /// Creates an instance of an IDDMElementReader for serializing a given XML stream.
        /// </summary>
        /// <param name="reader">XML stream to serialize.</param>
        /// <returns>IDDMElementReader instance</returns>
        public static IDDMElementReader CreateReader(XmlReader reader) { return new DDMXMLSerializer(reader); }

        /// <summary>
        /// Creates an instance of IDDMElementWriter for serializing a DDM structure
        /// to a given XML stream.
        /// </summary>
        /// <param name="writer">XML stream to serialize to.</param>
        /// <returns>IDDMElementWriter instance</returns>
        public static IDDMElementWriter CreateWriter(XmlWriter writer) { return new DDMXMLSerializer(writer); }

        protected XmlReader Reader { get; private set; }

        protected XmlWriter Writer { get; private set; }

        /// <summary>
        /// Advances node by node until a root element is recognised and built, so declarations,
        /// comments and unknown elements before it are skipped; returns null if the stream ends
        /// first. A later call continues from wherever the reader was left.
        /// </summary>
        public IDDMElement Read() {
            IDDMElement result = null;

            while (result == null && Reader != null && Reader.Read()) {
                if (Reader.NodeType == XmlNodeType.Element) {

                    switch (Reader.LocalName) {
                        case "diag":
                            // The old names "diag" and "dataDiagnostics" are traced as deprecated,
                            // then handled exactly like "ruleset" and "DataRules" via goto case.
                            DataDiagnosticsManager.Trace.TraceDeprecatedLanguage("diag", "ruleset", XmlNodeType.Element);
                            goto case "ruleset";

                        case "ruleset":
                            // SetProperties is evaluated before ReadSubtree, so attributes are
                            // read while the reader sits on the start tag. Once fully enumerated,
                            // ReadAttributes moves the reader back onto the element node, where
                            // ReadSubtree can scope it to this element and its descendants.
                            result = RuleSet.Builder.SetProperties(ReadAttributes(Reader))
                                                    .AddRange(ReadChildren(Reader.ReadSubtree()))
                                                    .Build();
                            break;

                        case "dataDiagnostics":
                            DataDiagnosticsManager.Trace.TraceDeprecatedLanguage("dataDiagnostics", "DataRules", XmlNodeType.Element);
                            goto case "DataRules";

                        case "DataRules":
                            result = DataRules.Builder.SetProperties(ReadAttributes(Reader))
                                                      .AddRange(ReadChildren(Reader.ReadSubtree()))
                                                      .Build();
                            break;

                        default:
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lazily yields one built element per recognised element in the subtree; nothing is read
        /// until the caller enumerates. The first Read lands on the subtree's own root, which is
        /// the parent the caller already handled. Unknown elements are not skipped as a block: the
        /// loop reads on into them, so a recognised element nested inside one is yielded at this
        /// level.
        /// </summary>
        private static IEnumerable<IDDMElement> ReadChildren(XmlReader reader) {
            if (reader != null && reader.Read()) {
                while (reader.Read()) {
                    if (reader.NodeType == XmlNodeType.Element) {
                        switch (reader.LocalName) {
                            case "diag":
                                DataDiagnosticsManager.Trace.TraceDeprecatedLanguage("diag", "ruleset", XmlNodeType.Element);
                                goto case "ruleset";

                            case "ruleset":
                                // Each child is built from its own subtree, so recursion follows
                                // nesting depth; Build can return null, for example for a var
                                // lacking a name or value, and that null is yielded to the
                                // parent's AddRange.
                                yield return RuleSet.Builder.SetProperties(ReadAttributes(reader))
                                                            .AddRange(ReadChildren(reader.ReadSubtree()))
                                                            .Build();
                                break;

                            case "foreach":
                                yield return ForEach.Builder.SetProperties(ReadAttributes(reader))
                                                            .AddRange(ReadChildren(reader.ReadSubtree()))
                                                            .Build();
                                break;

                            case "choose":
                                yield return Choose.Builder.AddRange(ReadChildren(reader.ReadSubtree()))
                                                            .Build();
                                break;

                            case "otherwise":
                                yield return Otherwise.Builder.AddRange(ReadChildren(reader.ReadSubtree()))
                                                              .Build();
                                break;

                            case "rule":
                                yield return Rule.Builder.SetProperties(ReadAttributes(reader))
                                                         .AddRange(ReadChildren(reader.ReadSubtree()))
                                                         .Build();
                                break;

                            case "ifCondition":
                                // Expression elements use the first text node of their subtree as
                                // the expression; with none it is null, and ThenAction's Build
                                // then returns null.
                                yield return IfCondition.Builder.SetExpression(ReadContent(reader.ReadSubtree()))
                                                                .Build();
                                break;

                            case "then":
                                yield return Then.Builder.AddRange(ReadChildren(reader.ReadSubtree()))
                                                         .Build();
                                break;

                            case "thenAction":
                                yield return ThenAction.Builder.SetExpression(ReadContent(reader.ReadSubtree()))
                                                               .Build();
                                break;

                            case "else":
                                yield return Else.Builder.AddRange(ReadChildren(reader.ReadSubtree()))
                                                         .Build();
                                break;

                            case "elseAction":
                                yield return ElseAction.Builder.SetExpression(ReadContent(reader.ReadSubtree()))
                                                               .Build();
                                break;

                            case "var":
                                // For var and when, SetProperties runs before AddRange; this
                                // matters for When, which refuses children once a "value"
                                // attribute has been set.
                                yield return Var.Builder.SetProperties(ReadAttributes(reader))
                                                        .AddRange(ReadChildren(reader.ReadSubtree()))
                                                        .Build();
                                break;

                            case "when":
                                yield return When.Builder.SetProperties(ReadAttributes(reader))
                                                             .AddRange(ReadChildren(reader.ReadSubtree()))
                                                             .Build();
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields each attribute as a local-name/value pair, then moves back to the owning element.
        /// As an iterator it does this only while being enumerated; an element without attributes
        /// yields nothing and leaves the reader in place.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> ReadAttributes(XmlReader reader) {
            // Attributes
            if (reader != null && reader.MoveToFirstAttribute()) {
                do {
                    yield return new KeyValuePair<string, string>(reader.LocalName, reader.Value);
                } while (reader.MoveToNextAttribute());

                reader.MoveToElement();
            }
        }

        /// <summary>
        /// Returns the value of the first Text node met while reading forward, or null if the
        /// reader is null or holds none; CDATA, whitespace and element nodes are passed over. For
        /// &lt;thenAction&gt;x &amp;gt; 1&lt;/thenAction&gt; it returns "x &gt; 1", with the entity
        /// already decoded.
        /// </summary>
        internal static string ReadContent(XmlReader reader) {
            string result = null;

            if (reader != null) {
                while ( result == null && reader.Read()) {
                    if (reader.NodeType == XmlNodeType.Text) {
                        result = reader.Value;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the element and, through WriteElements, all of its descendants, choosing the
        /// markup by Type. Returns true whenever no exception is thrown, even when the writer or
        /// element is null and nothing is written. An unknown type throws NotImplementedException
        /// carrying the type name.
        /// </summary>
        public bool Write(IDDMElement element) {
            if (Writer != null && element != null) {
                switch (element.Type) {
                    case "dataDiagnostics":
                    case "DataRules":
                        // Only the root types write the XML declaration and the document end;
                        // every other type is written as nested tags inside whatever element is
                        // open.
                        Writer.WriteStartDocument();
                        Writer.WriteStartElement(element.Type);
                        // The as casts give null when the element lacks that interface, and the
                        // helpers then write nothing.
                        WriteContext(element as ITaxContext);
                        WriteElements(element as IDDMCompoundElement);
                        Writer.WriteEndElement();
                        Writer.WriteEndDocument();
                        break;

                    case "var":
                        WriteVar(element as Var);
                        break;

                    case "when":
                        Writer.WriteStartElement(element.Type);
                        WriteRelevance(element as ICheckRelevance);
                        // A value-form "when" is written with its value; a body-form "when" (in a
                        // choose) with its children.
                        if ((element as When).Expression != null) {
                            Writer.WriteAttributeString("value", (element as When).Expression);
                        }
                        WriteElements(element as IDDMCompoundElement);
                        Writer.WriteEndElement();
                        break;

                    case "foreach":
                        Writer.WriteStartElement(element.Type);
                        Writer.WriteAttributeString("select", (element as ForEach).SelectExpression);
                        WriteElements(element as IDDMCompoundElement);
                        Writer.WriteEndElement();
                        break;

                    case "diag":
                    case "rule":
                    case "then":
                    case "else":
                    case "ruleset":
                    case "choose":
                    case "otherwise":
                        Writer.WriteStartElement(element.Type);
                        WriteRelevance(element as ICheckRelevance);
                        WriteElements(element as IDDMCompoundElement);
                        Writer.WriteEndElement();
                        break;

                    case "ifCondition":
                    case "thenAction":
                    case "elseAction":
                        // The cast to IDDMExpressionElement selects the private Write overload, so
                        // this writes <type>expression</type> instead of re-entering this method.
                        Write(element as IDDMExpressionElement);
                        break;

                    default:
                        throw new System.NotImplementedException(element.Type);
                }
            }

            return true;
        }

        /// <summary>
        /// Writes taxMode and taxYear as the ToString text of the context values; a root without
        /// ITaxContext gets neither attribute.
        /// </summary>
        private void WriteContext(ITaxContext context) {
            if (Writer != null && context != null) {
                Writer.WriteAttributeString("taxMode", context.TaxMode.ToString());
                Writer.WriteAttributeString("taxYear", context.Year.ToString());
            }
        }

        /// <summary>
        /// The rel attribute is omitted when the relevance expression is null, empty or whitespace.
        /// </summary>
        private void WriteRelevance(ICheckRelevance relevance) {
            if (Writer != null && relevance != null) {
                if (!string.IsNullOrWhiteSpace(relevance.RelevanceExpression)) {
                    Writer.WriteAttributeString("rel", relevance.RelevanceExpression);
                }
            }
        }

        private void Write(IDDMExpressionElement expression) {
            if (Writer != null && expression != null) {
                Writer.WriteElementString(expression.Type, expression.Expression);
            }
        }

        private void WriteElements(IDDMCompoundElement element) {
            if (Writer != null && element != null) {
                foreach (var subordinate in element.Elements) { Write(subordinate); }
            }
        }

        /// <summary>
        /// Writes name and value as attributes, then any when children, as in &lt;var name="x"
        /// value="1"&gt;&lt;when .../&gt;&lt;/var&gt;.
        /// </summary>
        private void WriteVar(Var v) {
            if (Writer != null && v != null) {
                Writer.WriteStartElement(v.Type);
                Writer.WriteAttributeString("name", v.Name);
                Writer.WriteAttributeString("value", v.Value);
                WriteElements(v);
                Writer.WriteEndElement();
            }
        }
    }
}
