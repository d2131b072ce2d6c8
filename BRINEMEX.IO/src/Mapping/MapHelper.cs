/*
 * Static helpers for the mapping code: they read and check attributes and elements of mapping XML,
 * and write optional attributes back. Failures raise MappingException carrying the offending node.
 * XPath text is rewritten before it is compiled against a MappingContext, so bare true/false and
 * lone variable references compile to typed expressions. DetectXPathType classifies literal text
 * before falling back to compilation. Mapping objects stored as annotations on elements and their
 * attributes are collected here, and PrintHint renders elements as short opening-tag text for
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using BRINEMEX.IO.Mapping.DSL;
using BRINEMEX.IO.Tools;

namespace BRINEMEX.IO.Mapping {
	public static class MapHelper {
		/// <summary>
		/// Keeps only ordinary data attributes. It rejects null, xmlns declarations, attributes
		/// whose names MappingName.IsName accepts, and attributes in the xml: namespace.
		/// </summary>
		public static bool AttributeFilter(XAttribute attribute) {
			return (null != attribute) &&
				!attribute.IsNamespaceDeclaration &&
				!MappingName.IsName(attribute.Name) &&
				attribute.Name.NamespaceName != XNamespace.Xml.NamespaceName;
		}

		/// <summary>
		/// Element names must be equal. Attributes are then paired by name, and only the paired
		/// values are compared, as exact strings. Example: source &lt;a x='1' y='2'/&gt; matches
		/// template &lt;a x='1' z='3'/&gt; because only x is shared, but does not match &lt;a
		/// x='01'/&gt;. With no shared attributes the element matches.
		/// </summary>
		public static bool IsMatchInternal(this XElement source, XElement template) {
			if (source.Name == template.Name) {
				// Compare a1(name of an attribute from template) 
				// with a2 (name of an attribute from source), for equality
				// if name match, compare value
				var pairs = source.Attributes()
					.Where(AttributeFilter)
					.Join(
						template.Attributes()
							.Where(AttributeFilter),
						a => a.Name,
						a => a.Name,
						(a1, a2) => new {
							A1 = a1.Value,
							A2 = a2.Value
						});

				// The element (source) is a match if all attributes with the same name have the same value
				return pairs.All(pair => pair.A1 == pair.A2);
			}
			return false;
		}

		/// <summary>
		/// Unlike GetOptNamedAttribute, this never returns null. A non-attribute and an attribute
		/// with another name each raise MappingException, with different messages.
		/// </summary>
		public static XAttribute GetNamedAttribute(XObject source, XName attributeName) {
			if (source is XAttribute attribute) {
				if (attribute.Name != attributeName) {
					throw new MappingException(source, $"Expecting attribute with the name '{attributeName}'");
				}
				return attribute;
			}
			throw new MappingException(source, $"Expecting attribute '{attributeName}'");
		}

		/// <summary>
		/// Returns null instead of throwing for a null name, for an attribute with another name,
		/// and for any node that is neither an attribute nor an element.
		/// </summary>
		public static XAttribute GetOptNamedAttribute(XObject source, XName attributeName) {
			XAttribute optAttr = null;
			if (null != attributeName) {
				switch (source) {
				case XAttribute attribute:
					optAttr = (attribute.Name == attributeName) ? attribute : null;
					break;

				case XElement element:
					optAttr = element.Attribute(attributeName);
					break;
				}
			}
			return optAttr;
		}

		public static XElement GetNamedElement(this XObject source, XName elementName) {
			if (source is XElement element) {
				if (element.Name != elementName) {
					throw new MappingException(source, $"Expecting element with the name '{elementName}'");
				}
				return element;
			}
			throw new MappingException(source, $"Expecting element '{elementName}'");
		}

		/// <summary>
		/// A whitespace-only value counts as missing. Before failing, the same local name is looked
		/// up with no namespace, so the error can say the attribute was written without its prefix.
		/// A missing value always ends in MappingException.
		/// </summary>
		public static string GetMandatoryAttribute(this XElement source, XName attributeName) {
			string value = source.Attribute(attributeName)?.Value;

			if (string.IsNullOrWhiteSpace(value)) {
				value = source.Attribute(XName.Get(attributeName.LocalName, string.Empty))?.Value;
				if (!string.IsNullOrWhiteSpace(value)) {
					throw new MappingException(source, $"'{source.Name.LocalName}' element found with unprefixed '{attributeName.LocalName}' attribute");
				}
				throw new MappingException(source, $"'{source.Name.LocalName}' element with no '{attributeName.LocalName}' attribute specified");
			}
			return value;
		}

		/// <summary>
		/// Works like GetMandatoryAttribute, except that an empty or whitespace value is returned;
		/// only an absent attribute throws.
		/// </summary>
		public static string GetMandatoryOrEmptyAttribute(XElement source, XName attributeName) {
			string value = source.Attribute(attributeName)?.Value;

			if (null == value) {
				value = source.Attribute(XName.Get(attributeName.LocalName, string.Empty))?.Value;
				if (null != value) {
					throw new MappingException(source, $"'{source.Name.LocalName}' element found with unprefixed '{attributeName.LocalName}' attribute");
				}
				throw new MappingException(source, $"'{source.Name.LocalName}' element with no '{attributeName.LocalName}' attribute specified");
			}
			return value;
		}

		public static string GetOptAttribute(this XElement source, XName attributeName) {
			// A null source gives null here rather than throwing.
			XAttribute attribute = source?.Attribute(attributeName);
			return attribute?.Value;
		}

		/// <summary>
		/// Missing, blank or unparsable text gives null. int.TryParse allows surrounding
		/// whitespace, so ' 7 ' gives 7, while '7.5' gives null.
		/// </summary>
		public static int? GetOptAttributeInt(XElement source, XName attributeName) {
			int? optResult = null;

			string text = GetOptAttribute(source, attributeName);
			if (!string.IsNullOrWhiteSpace(text)) {
				if (int.TryParse(text, out int tmp)) {
					optResult = tmp;
				}
			}
			return optResult;
		}

		public static TEnum? GetOptAttributeEnum<TEnum>(XElement source, XName attributeName)
			where TEnum : struct {
			TEnum? optResult = null;

			string text = GetOptAttribute(source, attributeName);
			// Enum.TryParse matches names case-sensitively and also accepts numeric text.
			// Whitespace-only text passes this check but fails to parse, giving null.
			if (!string.IsNullOrEmpty(text)) {
				if (Enum.TryParse<TEnum>(text, out TEnum tmp)) {
					optResult = tmp;
				}
			}
			return optResult;
		}

		/// <summary>
		/// String interpolation turns a null value into an empty attribute value instead of
		/// failing.
		/// </summary>
		public static XAttribute SerializeMandatoryAttribute<T>(XName attributeName, T value) =>
			new XAttribute(attributeName, $"{value}");

		/// <summary>
		/// Returning null lets callers pass the result straight into an XElement constructor, which
		/// ignores null content.
		/// </summary>
		public static XAttribute SerializeOptAttribute(XName attributeName, object value) {
			XAttribute result = null;

			if ((null != attributeName) && (null != value)) {
				result = new XAttribute(attributeName, value.ToString());
			}
			return result;
		}

		public static XAttribute SerializeOptAttribute<T>(XName attributeName, T? value)
			where T : struct {
			XAttribute result = null;

			if ((null != attributeName) && value.HasValue) {
				// The value goes through XAttribute's own conversion, which writes types such as
				// bool in XML form ('true'), unlike the ToString used by the object overload.
				result = new XAttribute(attributeName, value);
			}
			return result;
		}

		/// <summary>
		/// Both rewrites run before compiling, so a failure message shows the rewritten expression.
		/// The XPathException is wrapped together with source so the error points at the mapping
		/// node.
		/// </summary>
		public static XPathExpression XPathCompile(XObject source, string expression, MappingContext context, XPathResultType expectedResultType = XPathResultType.Any) {
			try {
				expression = _FixExpressionForBoolConstant(expression);
				expression = _FixExpressionForLoneVariable(expression, context);

				return XPathExpression.Compile(expression, context);
			} catch (XPathException reason) {
				throw new MappingException(source, $"Unable to compile expression '{expression}'", reason);
			}
		}

		/// <summary>
		/// Literal text is tried as boolean, then date-time, then decimal; dates are reported as
		/// Navigator. Other text is compiled and its ReturnType is used, and text that fails to
		/// compile is also reported as Navigator. Null or empty text gives Any.
		/// </summary>
		public static XPathResultType DetectXPathType(XObject source, string expression, MappingContext context) {
			XPathResultType? result = null;

			if (!string.IsNullOrEmpty(expression)) {
				var boolValue = BRINEMEX.IO.Mapping.DSL.BooleanFormatElem.TryConvertToBoolean(expression);
				if (boolValue.HasValue) {
					result = XPathResultType.Boolean;
				} else {
					var datetimeValue = BRINEMEX.IO.Mapping.DSL.DateTimeFormatElem.TryConvertToDateTime(expression);
					if (datetimeValue.HasValue) {
						result = XPathResultType.Navigator;
					} else {
						var decimalValue = BRINEMEX.IO.Mapping.DSL.DecimalFormatElem.TryConvertToDecimal(expression);
						if (decimalValue.HasValue) {
							result = XPathResultType.Number;
						} else {
							try {
								var tmp = XPathCompile(source, expression, context);

								result = tmp.ReturnType;
							} catch (Exception) {
								result = XPathResultType.Navigator;
							}
						}
					}
				}
			}
			return result ?? XPathResultType.Any;
		}

		/// <summary>
		/// Only a whole-expression match changes: 'TRUE' becomes 'true()', while ' true' or 'true
		/// and x' stay as written.
		/// </summary>
		private static string _FixExpressionForBoolConstant(string expression) {
			//NOTE: Boolean values true() and false() must be of lowercase type and have '()' at the end
			if (StringComparer.InvariantCultureIgnoreCase.Equals(expression, "true") || StringComparer.InvariantCultureIgnoreCase.Equals(expression, "false")) {
				expression = expression.ToLowerInvariant() + "()";
			}
			return expression;
		}

		private static string _FixExpressionForLoneVariable(string expression, MappingContext context) {
			// If expression like "$A|$B" or etc., ignores
			if (expression?.StartsWith("$") == true) {
				// Any of these operator, path, predicate or space characters means the text is
				// more than one variable, so it is left alone.
				char[] tmp = "|+*=!<> &/[".ToCharArray();
				if (!expression.Intersect(tmp).Any()) {
					try {
						// The text after '$' must be a plain name or '{uri}name'. A prefixed form
						// such as 'p:x' throws here, and the empty catch leaves the expression
						// unchanged.
						XName varName = XName.Get(expression.Substring(1));

						if (!string.IsNullOrWhiteSpace(varName.LocalName)) {

							// resolve prefix for variable supressing the local name (prefix)
							string prefix = context.LookupPrefix(varName.NamespaceName);


							// resolve the "prefix:localName" variable, 
							// then get the variable type based on the supressed "localName"
							var varType = context.ResolveVariable(prefix, varName.LocalName)?.VariableType;

							// check if variable is not null and if it has a value (VariableType enumeration value is not null)
							if (varType != null) {
								// Wrapping gives the compiled expression the variable's type as
								// its ReturnType. Example: $count resolved as Number becomes
								// number($count). Node-sets stay bare, while other types and
								// unresolved variables are wrapped in string().
								switch (varType) {
								case XPathResultType.NodeSet: break;
								case XPathResultType.Boolean:
									expression = $"boolean({expression})";
									break;

								case XPathResultType.Number:
									expression = $"number({expression})";
									break;

								default:
									expression = $"string({expression})";
									break;
								}
							} else {
								expression = $"string({expression})";
							}
						}
					} catch {
					}
				}
			}
			return expression;
		}

		/// <summary>
		/// Collects annotations from the element and from each of its attributes, but not from
		/// child elements. A null element gives an empty list.
		/// </summary>
		public static IEnumerable<IMapping> EnumerateMappings(XElement source) {
			var result = new List<IMapping>();

			if (null != source) {
				result.AddRange(source.Annotations<IMapping>());
				result.AddRange(source.Attributes().SelectMany(a => EnumerateMappings(a)));
			}
			return result;
		}

		public static IEnumerable<IMapping> EnumerateMappings(XAttribute source) =>
			source?.Annotations<IMapping>() ?? Enumerable.Empty<IMapping>();

		/// <summary>
		/// Only elements are supported; any other node kind throws, with its node type as the
		/// message.
		/// </summary>
		public static IEnumerable<IMapping> EnumerateMappings(XNode source) {
			if (source is XElement element) {
				return EnumerateMappings(element);
			}
			throw new NotImplementedException($"{source.NodeType}");
		}

		public static IEnumerable<TOut> EnumerateMappings<TOut>(this XElement source)
			where TOut : class, IMapping {
			var result = new List<TOut>();

			if (null != source) {
				result.AddRange(source.Annotations<TOut>());
				result.AddRange(source.Attributes().SelectMany(a => EnumerateMappings<TOut>(a)));
			}
			return result;
		}

		public static IEnumerable<TOut> EnumerateMappings<TOut>(XAttribute source)
			where TOut : class, IMapping =>
			source?.Annotations<TOut>() ?? Enumerable.Empty<TOut>();

		/// <summary>
		/// Looks only at the element's own annotations, not at its attributes, and returns the
		/// first one of type TOut, or null.
		/// </summary>
		public static TOut GetMapping<TOut>(this XElement source)
			where TOut : class, IMapping {
			TOut result = null;

			if (null != source) {
				result = source.Annotation<TOut>();
			}
			return result;
		}

		public static IXmlNamespaceResolver BuildNamespaceResolver(XObject source) =>
			new NamespaceResolverBuilder()
				.AddAncestorsAndSelf(source)
				.Build();

		/// <summary>
		/// Passes the context's PushScope to Bookmark.Set together with a callback that calls
		/// PopScope.
		/// </summary>
		public static Bookmark SaveScope(MappingContext context) =>
			Bookmark.Set(context.PushScope, () => {
				context.PopScope();
			});

		/// <summary>
		/// Opening tags are joined without separators, for example &lt;a x='1'&gt;&lt;b&gt;.
		/// Attribute values are inserted as they are, without escaping.
		/// </summary>
		public static string PrintHint(IEnumerable<XElement> source) {
			var sb = new StringBuilder();

			foreach (var element in source) {
				sb.Append(PrintHint(element));
			}
			return sb.ToString();
		}

		public static string PrintHint(XElement source) => source.HasAttributes ? $"<{source.Name} {PrintHint(source.Attributes())}>" : $"<{source.Name}>";

		public static string PrintHint(IEnumerable<XAttribute> source) => string.Join(" ", source.Select(a => PrintHint(a)).ToArray());

		public static string PrintHint(XAttribute source) => $"{source.Name}='{source.Value}'";
	}
}
