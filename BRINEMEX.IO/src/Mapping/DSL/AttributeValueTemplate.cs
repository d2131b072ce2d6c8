/*
 * Compiles an attribute value that is either literal text or a single braced XPath expression, and
 * evaluates it against a source element. Compile always keeps the raw text and attaches a compiled
 * expression only when the whole value is one brace group returning a node set or navigator.
 * Evaluate runs that expression with the caller's namespace resolver and falls back to the raw
 * text. The integer and enum helpers parse the resulting string and give null when it does not
 * parse.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using BRINEMEX.IO.Extensions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class AttributeValueTemplate
    {
        private const string CurlyBracesPattern = @"^{([^}{]+)}$";

        public XName Name { get; set; }
        public string Text { get; set; }
        public XPathExpression Expression { get; set; }

        public static AttributeValueTemplate Compile(XAttribute src, MappingContext context)
        {
            string text = src.Value;
            XPathExpression expr = null;

            Match m = Regex.Match(text, CurlyBracesPattern);
            if (m.Success)
            {
                string exprText = m.Groups[1].Value;
                expr = MapHelper.XPathCompile(src, exprText, context);
                // Other return types, such as number, string or boolean, are rejected at compile
                // time, so Evaluate only ever meets these two.
                if (!IsSupportedReturnType(expr.ReturnType))
                {
                    throw new MappingException(src.Parent, string.Format("Expression evaluates to '{0}', expecting one of: '{1}' or '{2}'.", expr.ReturnType, XPathResultType.NodeSet, XPathResultType.Navigator));
                }
            }

            return new AttributeValueTemplate()
            {
                Name = src.Name,
                Text = text,
                Expression = expr,
            };
        }

        public XAttribute Serialize()
        {
            return new XAttribute(this.Name, this.Text);
        }

        /// <summary>
        /// Evaluates to string
        /// </summary>
        public string Evaluate(XElement source, IXmlNamespaceResolver resolver)
        {
            string eval = null;
            if (source != null && this.Expression != null)
            {
                switch (this.Expression.ReturnType)
                {
                    case XPathResultType.Navigator:
                        // The evaluation result is turned into text with ToString.
                        eval = source.XPathEvaluate(this.Expression.Expression, resolver)?.ToString();
                        break;
                    case XPathResultType.NodeSet:
                        // A node set yields the value of its first element; attribute or text
                        // nodes in the set are skipped by OfType.
                        eval = ((IEnumerable)source.XPathEvaluate(this.Expression.Expression, resolver)).OfType<XElement>().FirstOrDefault()?.Value;
                        break;
                    default:
                        throw new NotImplementedException(string.Format("{0}", this.Expression.ReturnType));
                }
            }
            // The raw attribute text is returned when there is no expression, no source, or the
            // expression yields nothing. For example, '{missing}' with no matching element returns
            // the text '{missing}' itself.
            return eval ?? this.Text;
        }

        public int? EvaluateToInteger(XElement source, IXmlNamespaceResolver resolver)
        {
            int? result = null;
            string svalue = this.Evaluate(source, resolver);
            if (!string.IsNullOrEmpty(svalue))
            {
                // Empty or non-numeric text such as 'abc' gives null. Parsing uses int.TryParse
                // with the current culture.
                if (int.TryParse(svalue, out int value))
                {
                    result = value;
                }
            }
            return result;
        }

        public Nullable<TEnum> EvaluateToEnum<TEnum>(XElement source, IXmlNamespaceResolver resolver) where TEnum : struct
        {
            Nullable<TEnum> result = null;
            string svalue = this.Evaluate(source, resolver);
            if (!string.IsNullOrEmpty(svalue))
            {
                // Enum.TryParse is case-sensitive here and also accepts numeric text, so '2'
                // converts even when no member has that value.
                if (Enum.TryParse<TEnum>(svalue, out TEnum value))
                {
                    result = value;
                }
            }
            return result;
        }

        private static bool IsSupportedReturnType(XPathResultType returnType)
        {
            if (returnType == XPathResultType.Navigator || returnType == XPathResultType.NodeSet)
            {
                return true;
            }
            return false;
        }
    }
}
