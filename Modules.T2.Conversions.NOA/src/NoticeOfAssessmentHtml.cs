/*
 * Produces the notice as one self-contained HTML string. A resolver obtained for the import
 * context supplies two stylesheets. The first rewrites the source XML using address parameters
 * taken from the context's global values, then DownloadInfo is dropped, and the second renders the
 * result as HTML text. That text is trimmed to the html document, and image paths, the favicon
 * link and the stylesheet links are replaced with encoded resource text from the same resolver.
 */
namespace Modules.T2.Conversions.NOA
{
    using System;
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.Schema;
	using System.Xml.Xsl;
	using Modules.T2.Conversions.NOA.Extensions;
    using BRINEMEX.Infrastructure.Interfaces.Providers;
	using BRINEMEX.IO.Extensions;
	using BRINEMEX.IO.Tools;

	public class NoticeOfAssessmentHtml : NoticeOfAssessment
    {
        public NoticeOfAssessmentHtml(string content)
            : base(content)
        {
        }

        public static NoticeOfAssessmentHtml GenerateNotice(XDocument source, IImportContext context)
        {
            return new NoticeOfAssessmentHtml(GenerateNOA(source, context));
        }

        private static string GenerateNOA(XDocument source, IImportContext context)
        {
            var resolver = GetResourceResolver(context);
            // The first pass uses XsltSettings.Default, which keeps document() and embedded script
            // off; the rendering pass enables both through TrustedXslt.
            var replaceTransform = new XTransform(resolver.GetResourceString("t2-notice-replace.xsl"), XsltSettings.Default, resolver);
            var arguments = BuildArgumentList(context);
            var document = replaceTransform.Transform(source, arguments, resolver);
            // Only a DownloadInfo that is a direct child of the root is removed; the
            // null-conditional leaves documents without one unchanged.
            document.Root.Element(Spec.ns_cra_tdd_noa_1_0_0 + "DownloadInfo")?.Remove();
            // The second stylesheet produces text rather than XML, so the resource embedding works
            // on plain strings.
            return EmbedResources(new XTransform(resolver.GetResourceString("t2-transform.xsl"), XsltSettings.TrustedXslt, resolver).TransformToText(document), context, resolver);
        }

        /// <summary>
        /// Missing address values reach the stylesheet as empty strings through the string overload
        /// of AddGlobalParam.
        /// </summary>
        private static XsltArgumentList BuildArgumentList(IImportContext context)
        {
            var args = new XsltArgumentList();

            var formatter = new CRAFieldFormatter();

            var street = context.GetGlobalValue<string>("Street");
            args.AddGlobalParam("Street", street);

            var apt = context.GetGlobalValue<string>("Apt");
            args.AddGlobalParam("Apt", apt);

            var city = context.GetGlobalValue<string>("City");
            args.AddGlobalParam("City", city);

            // The Prov key is read only when Province is null; an empty Province string does not
            // trigger the fallback.
            var province = GetProvince(context.GetGlobalValue<string>("Province") ?? context.GetGlobalValue<string>("Prov"), context);
            args.AddGlobalParam("Province", province);

            var postal = context.GetGlobalValue<string>("Postcode");
            // A null result from the formatter becomes an empty string.
            postal = formatter.Format(postal, BRINEMEX.Infrastructure.Enums.KeywordDataType.PostalCode) ?? String.Empty;
            args.AddGlobalParam("Postcode", postal);

            return args;
        }

        /// <summary>
        /// Trimming runs first so that replacements act only on the html document. The CSS resource
        /// text is inserted before &lt;/head&gt;, and the two original stylesheet links are removed
        /// at the end.
        /// </summary>
        private static string EmbedResources(string html, IImportContext context, XmlUrlResolver resolver)
        {
            string outputDoc = html;
			if (!string.IsNullOrWhiteSpace(html))
			{
				outputDoc = TrimBeforeHtml(outputDoc);
				outputDoc = TrimAfterHtml(outputDoc);
				outputDoc = EmbedEncodedResource(outputDoc, context, resolver, "encoded.wmms-blk.svg.txt", "images/wmms-blk.svg", null);
				outputDoc = EmbedEncodedResource(outputDoc, context, resolver, "encoded.sig-blk-en.svg.txt", "images/sig-blk-en.svg", null);
				outputDoc = EmbedEncodedResource(outputDoc, context, resolver, "encoded.sig-blk-fr.svg.txt", "images/sig-blk-fr.svg", null);
				// The rendered favicon tag uses rel=stylesheet, and the whole tag is swapped for a
				// rel=icon link whose href is the resource text.
				outputDoc = EmbedEncodedResource(outputDoc, context, resolver, "encoded.favicon.ico.txt", "<link rel=\"stylesheet\" href=\"images/favicon.ico\">", (string s) => "<link rel=\"icon\" href=\"" + s + "\">");
				// The CSS goes before every </head>; a document with no </head> gets no CSS.
				outputDoc = EmbedEncodedResource(outputDoc, context, resolver, "encoded.css.txt", "</head>", (string s) => s + "</head>");
				outputDoc = outputDoc.Replace("<link rel=\"stylesheet\" href=\"css/theme.min.css\">", string.Empty);
				outputDoc = outputDoc.Replace("<link rel=\"stylesheet\" href=\"css/cra-branding.css\">", string.Empty);
			}
			return outputDoc;
        }

        /// <summary>
        /// Blank input comes back unchanged; otherwise every occurrence of oldValue is replaced. A
        /// missing resource makes GetResourceString throw rather than being skipped.
        /// </summary>
        private static string EmbedEncodedResource(string source, IImportContext context, XmlUrlResolver resolver, string resourceName, string oldValue, Func<string, string> transformation = null)
        {
            var output = source;
			if (!string.IsNullOrWhiteSpace(source))
			{
				string encoded = resolver.GetResourceString(resourceName);
				if (transformation != null)
				{
					encoded = transformation(encoded);
				}
				output = source.Replace(oldValue, encoded);
			}
			return output;
        }

        /// <summary>
        /// Drops everything before the first "&lt;html" or "&lt;!DOCTYPE html&gt;", whichever comes
        /// first, ignoring case.
        /// </summary>
        private static string TrimBeforeHtml(string source)
        {
			var returnString = source;

			var htmlIndex = source.IndexOf("<html", StringComparison.InvariantCultureIgnoreCase);
			var htmlIndex2 = source.IndexOf("<!DOCTYPE html>", StringComparison.InvariantCultureIgnoreCase);
			// Example: for "xx<!DOCTYPE html><html>" the indices are 8 and 2, so minIndex is 2 and
			// text from there is kept. If neither is found, minIndex is -1; that case and a match
			// at 0 both return the input as it is.
			var minIndex = htmlIndex < 0 ? htmlIndex2 : (htmlIndex2 < 0 ? htmlIndex : Math.Min(htmlIndex, htmlIndex2));
			if (minIndex > 0)
			{
				returnString = source.Substring(minIndex);
			}
			return returnString;
		}

        /// <summary>
        /// Keeps text up to and including the last "&lt;/html&gt;", ignoring case, and drops
        /// anything after it; with no end tag the string is unchanged.
        /// </summary>
        private static string TrimAfterHtml(string source)
        {
			string returnString = source;	

			var htmlEndTag = "</html>";
			var htmlIndex = source.LastIndexOf(htmlEndTag, StringComparison.InvariantCultureIgnoreCase);
			if (htmlIndex != -1)
			{
				returnString = source.Substring(0, htmlIndex + htmlEndTag.Length);
			}
			return returnString;
		}
    }
}
