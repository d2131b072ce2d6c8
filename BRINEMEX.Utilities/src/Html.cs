/*
 * Turns a markup string into HTML. Both entry points first pass the input through
 * SubstituteValuesStatic. Format then walks the top-level elements and wraps each recognised block
 * type in an HTML block tag, rendering the block's content inline. SimpleFormat skips the block
 * pass and renders inline straight away. Inline rendering splits the text around its first element
 * and recurses on the text before, inside and after that element. The only shared state is the
 * StringBuilder handed down the recursion, which every call appends to in document order.
 */
#pragma warning disable

using System;
using System.Linq;
using System.Text;
using System.Web;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Utilities
{
    public static class Html
    {
        public static string CompleteUrlHost()
        {
            string result = string.Empty;
            if (ConfigValues.Instance != null)
            {
                result = String.Format("{0}://{1}{2}{3}", 
                        ConfigValues.Instance.Scheme,
                        ConfigValues.Instance.Host,
                        ConfigValues.Instance.PortNumber == 80 || ConfigValues.Instance.PortNumber == 443 ? string.Empty : ":" + ConfigValues.Instance.PortNumber.ToString(),
                        ConfigValues.Instance.ApplicationPath);
                // The result always ends in a slash, so an image path attribute is appended
                // directly after it.
                if (result.EndsWith("/") == false) { result += "/"; }
            }
            return result;
        }

        /// <summary>
        /// Only inline element types are handled here. An element typed section or table reaching
        /// the inline switch falls to the default case and throws.
        /// </summary>
        public static String SimpleFormat(String input)
        {
            var str = new StringBuilder();
            recurseInline(str, input.SubstituteValuesStatic());
            return str.ToString();
        }
        /// <summary>
        /// Block rendering first; the string is rendered inline only when no block element is
        /// recognised.
        /// </summary>
        public static String Format(String input)
        {
            var str = new StringBuilder();
            recurseBlock(str, input.SubstituteValuesStatic());
            return str.ToString();
        }

        /// <summary>
        /// wrapped counts the elements recognised at block level. When none are found, the whole
        /// string is rendered inline instead.
        /// </summary>
        private static void recurseBlock(StringBuilder collection, string str)
        {
            if (String.IsNullOrEmpty(str)) { return; } //ignore empty
            int wrapped = 0;
            foreach (var t in str.Elements())
            {
                // Each element arrives as a triple of type, attributes and inner content. The
                // attributes are never used at block level.
                var type = t[0]; var attrib = t[1]; var inner = t[2];
                switch (type)
                {
                    case "section":
                        {
                            collection.Append("<div>"); wrapped++;
                            recurseInline(collection, inner);
                            collection.Append("</div>");
                        }
                        break;
                    case "table":
                        {
                            collection.Append("<table>"); wrapped++;
                            // Rows and cells are taken positionally, and their tag names are
                            // ignored; any child element becomes a row or cell.
                            foreach (var tr in inner.Elements())
                            {
                                collection.Append("<tr>");
                                // Cell content is tr[2], the row's inner text, split into its own
                                // elements. Each cell's inner text is then rendered inline.
                                foreach (var td in tr[2].Elements())
                                {
                                    collection.Append("<td>");
                                    recurseInline(collection, td[2]);
                                    collection.Append("</td>");
                                }
                                collection.Append("</tr>");
                            }
                            collection.Append("</table>");
                        }
                        break;
                    case "list":
                        {
                            collection.Append("<ul>"); wrapped++;
                            // As with table rows, any child element becomes a list item whatever
                            // its tag name.
                            foreach (var li in inner.Elements())
                            {
                                collection.Append("<li>");
                                recurseInline(collection, li[2]);
                                collection.Append("</li>");
                            }
                            collection.Append("</ul>");
                        }
                        break;
                    // Break and para produce identical paragraph output.
                    case "break":
                        {
                            collection.Append("<p>"); wrapped++;
                            recurseInline(collection, inner);
                            collection.Append("</p>");
                        }
                        break;
                    case "para":
                        {
                            collection.Append("<p>"); wrapped++;
                            recurseInline(collection, inner);
                            collection.Append("</p>");
                        }
                        break;
                    // A block element counts as wrapped but emits nothing, including its content.
                    case "block":
                        wrapped++;
                        break;
                    case "head":
                        {
                            collection.Append("<h3>"); wrapped++;
                            recurseInline(collection, inner);
                            collection.Append("</h3>");
                        }
                        break;
                }
            }
            // A block type missing from the switch is ignored without counting. A string made only
            // of such elements is therefore re-rendered inline, where any type missing from the
            // inline switch throws.
            if (wrapped == 0) { wrapped++; recurseInline(collection, str); } //this is a guard verify that something was wrapped in an element
        }

        private static void recurseInline(StringBuilder collection, string str)
        {
            // An empty head, data or foot ends the recursion here.
            if (String.IsNullOrEmpty(str)) { return; } //ignore empty
            string type, attrib, data, head, foot;
            // head and foot are the text before and after the first element, and each is rendered
            // recursively, so sibling elements are handled in turn.
            ContentFormatter.SplitElement(str, out type, out attrib, out data, out head, out foot);
            // Text before the element is rendered first, which keeps the output in the same order
            // as the input.
            if (!string.IsNullOrEmpty(head)) recurseInline(collection, head);
            switch (type)
            {
                case "b":
                    {
                        collection.Append("<strong>");
                        recurseInline(collection, data);
                        collection.Append("</strong>");
                    }
                    break;
                case "i":
                    {
                        collection.Append("<span style='font-style:italic;'>");
                        recurseInline(collection, data);
                        collection.Append("</span>");
                    }
                    break;
                case "u":
                    {
                        collection.Append("<span style='text-decoration: underline;'>");
                        recurseInline(collection, data);
                        collection.Append("</span>");
                    }
                    break;
                case "br":
                    {
                        // The break tag comes before any content the element holds, and that
                        // content is still rendered.
                        collection.Append("<br />");
                        recurseInline(collection, data);
                    }
                    break;
                case "em":
                    {
                        collection.Append("<em>");
                        recurseInline(collection, data);
                        collection.Append("</em>");
                    }
                    break;
                case "li":
                    {
                        // The item is emitted without an enclosing list tag, so the caller's
                        // markup has to supply one.
                        collection.Append("<li>");
                        recurseInline(collection, data);
                        collection.Append("</li>");
                    }
                    break;
                case "help":
                    {
                        // When the attributes contain both "path" and "href", the link is emitted
                        // twice. Attributes are copied into the tag as given.
                        if (attrib.Contains("path"))
                        {
                            collection.Append("<a " + attrib + " ng-click='' class='help-link'>");
                            recurseInline(collection, data);
                            collection.Append("</a>");
                        }
                        if (attrib.Contains("href"))
                        {
                            collection.Append("<a " + attrib + " ng-click='' class='help-link'>");
                            recurseInline(collection, data);
                            collection.Append("</a>");
                        }
                    }
                    break;
                case "image":
                    {
                        string completeUrlHost;
                        // Only path, class and tooltip attributes are written out; any other
                        // attribute is dropped.
                        collection.Append("<img ");
                        foreach (var attr in attrib.Attributes())
                        {
                            switch (attr[0])
                            {
                                case "path":
                                    completeUrlHost = CompleteUrlHost();
                                    // attr[0] is "path" in this case, so the Replace always writes
                                    // "src".
                                    collection.Append(" " + attr[0].Replace("path", "src") + "=");
                                    collection.Append("'" + completeUrlHost + attr[1] + "' ");
                                    break;
                                case "class":
                                    collection.Append(attr[0] + "=");
                                    collection.Append("'" + attr[1] + "' ");
                                    break;
                                case "tooltip":
                                    // The tooltip value becomes the image's alt text.
                                    collection.Append(attr[0].Replace("tooltip", "alt") + "= ");
                                    collection.Append("'" + attr[1] + "'");
                                    break;
                                case "alt":
                                    // This only clears the local variable; an image never renders
                                    // its inner data in any case.
                                    data = null;
                                    break;
                            }
                        }
                        collection.Append(">");
                    }
                    break;
                // Plain text, meaning no element at all, is appended as is.
                case null:
                    collection.Append(data);
                    break;
                // These elements are dropped together with their content.
                case "esc":
                    break;
                case "link":
                    break;
                case "fixme":
                    break;
                default:
                    // Any unknown element type aborts the whole formatting call.
                    throw new NotImplementedException();
            }
            // Text after the element is rendered last, so any later sibling elements are handled
            // by this recursion.
            if (!string.IsNullOrEmpty(foot)) { recurseInline(collection, foot); }
        }

    }
}
