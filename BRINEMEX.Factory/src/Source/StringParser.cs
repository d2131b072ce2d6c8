/*
 * Converts HTML-like help text into a brace-delimited markup. CleanString swaps known tags for
 * brace tokens such as {b} and {para}, and turns <% and %> into the {{ and }} placeholders that
 * ResourceParser.ProcessString expands. It rewrites img and a tags into {image}, {help} and {link}
 * tokens by parsing each fragment as XML. It then drops unbalanced {b} and {para} openings and
 * turns any angle brackets that remain into braces. CheckString returns its input unchanged.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace BRINEMEX.Factory.Source
{
	/// <summary>
	/// Static class to parse and operate text strings.
	/// </summary>
	public static class StringParser
	{
		private const StringComparison ignorecase = StringComparison.CurrentCultureIgnoreCase;

		public static String CheckString(String input)
		{
			return input;
		}

		/// <summary>
		/// Main method used to clean strings of HTML formatting.
		/// </summary>
		public static String CleanString(String input)
		{
			String str = input;
			// Text without '<' is returned untouched, so entities such as &nbsp; are only replaced
			// when a tag is also present; a null input throws here.
			if (!str.Contains('<')) { return str; }

			// Font formatting:
			str = str.Replace("<b>", "{b}");
			// Only all-lower and all-upper spellings are matched, so a mixed-case tag such as <Em>
			// is left for the final bracket swap.
			str = str.Replace("<B>", "{b}");
			str = str.Replace("</b>", "{/b}");
			str = str.Replace("</B>", "{/b}");

			str = str.Replace("<i>", "{i}");
			str = str.Replace("<I>", "{i}");
			str = str.Replace("</i>", "{/i}");
			str = str.Replace("</I>", "{/i}");

			str = str.Replace("<u>", "{u}");
			str = str.Replace("<U>", "{u}");
			str = str.Replace("</u>", "{/u}");
			str = str.Replace("</U>", "{/u}");

			str = str.Replace("<em>", "{em}");
			str = str.Replace("<EM>", "{em}");
			str = str.Replace("</em>", "{/em}");
			str = str.Replace("</EM>", "{/em}");

			str = str.Replace("&nbsp;", "");
			str = str.Replace("&NBSP;", "");

			str = str.Replace("<br>", " ");
			str = str.Replace("<BR>", " ");

			str = str.Replace("<p>", "{para}");
			str = str.Replace("<P>", "{para}");
			str = str.Replace("</p>", "{/para}");
			str = str.Replace("</P>", "{/para}");

			// Handle code tags: replace <% and %> with {{ and }}
			str = str.Replace("<%", "{{");
			// This runs before the final bracket swap, so "<%name%>" becomes "{{name}}" instead of
			// "{%name%}".
			str = str.Replace("%>", "}}");

			// Character:
			str = str.Replace("&eacute;", "é");
			str = str.Replace("&apos;", "'");

			// List Items:
			str = str.Replace("<li>", "{li}");
			str = str.Replace("</li>", "{/li}");

			// Handle image tags:
			if (str.Contains("<IMG") || str.Contains("</IMG>")) { str = str.Replace("<IMG", "<img").Replace("</IMG>", "</img>"); }

			// Each pass replaces the first remaining "<img" with text that contains no "<img", so
			// the loop ends once all are rewritten.
			while (str.Contains("<img"))
			{
				int idimg = str.IndexOf("<img");
				int cimg = str.IndexOf("</img>", idimg);
				// tagimg is the length of the closing text kept in the fragment: 6 for "</img>"
				// and 1 for a bare ">". Example: "<img src='a/b.gif'>" has no "</img>", so the
				// fragment ends at ">" and becomes "<img src='a/b.gif'/>" before parsing.
				int tagimg = 6;
				if (cimg < 0)
				{
					cimg = str.IndexOf(">", idimg);
					tagimg = 1;
					// With no '>' at all, the fragment runs to the end of the string, and the
					// added "/>" gives it an ending so parsing can be tried.
					if (cimg < 0) { cimg = str.Length - 1; }
				}
				String fragimg = str.Substring(idimg, cimg + tagimg - idimg);
				if (!fragimg.EndsWith("</img>") && !fragimg.EndsWith("/>"))
				{
					fragimg = fragimg.TrimEnd('>') + "/>";
				}
				String replimg = "";

				try
				{
					String nameimg = null, pathimg = null;
					foreach (XAttribute attr in XElement.Parse(fragimg).Attributes())
					{
						if (attr.Name == "class")
							nameimg = attr.Value.Replace("gif", "") + "Icon";
						if (attr.Name == "img" || attr.Name == "src")
							pathimg = attr.Value.Substring(Math.Max(0, attr.Value.LastIndexOf("/")));
					}

					replimg = "{image";
					if (nameimg != null) { replimg += " class='" + nameimg + "'"; }
					if (pathimg != null) { replimg += " path='" + pathimg + "'"; }
					replimg += "/}";

					str = str.Substring(0, idimg) + replimg + str.Substring(cimg + tagimg);
				}
				catch
				{
					// A fragment that fails to parse is still cut out and replaced by a fixed
					// marker, so the loop keeps progressing.
					str = str.Substring(0, idimg) + "{GARBAGE REMOVED}" + str.Substring(cimg + tagimg);
				}
			}

			// Handle anchor tags:
			if (str.Contains("<A") || str.Contains("</A>")) { str = str.Replace("<A", "<a").Replace("</A>", "</a>"); }

			while (str.Contains("<a"))
			{
				int ida = str.IndexOf("<a");
				int ca = str.IndexOf("</a>", ida);
				// A missing "</a>" makes the fragment run to the end of the string, because ca + 4
				// then equals the length.
				if (ca < 0) { ca = str.Length - 4; }
				String frag = str.Substring(ida, ca + 4 - ida);

				// Single-quoted call arguments inside a single-quoted attribute would end the
				// attribute early, so onclick='f('x')' becomes onclick='f("x")' before parsing.
				if (frag.Contains("='") && frag.Contains("('")) { frag = frag.Replace("('", "(\"").Replace("')", "\")"); }
				if (frag.Contains("href=javascript")) { frag = frag.Replace("href=javascript", "href='javascript"); }

				try
				{
					String repl = "";
					System.Xml.Linq.XElement xml = System.Xml.Linq.XElement.Parse(frag);

					foreach (XAttribute attr in xml.Attributes())
					{
						if (attr.Name == "onclick")
						{
							// The text between the first '(' and the first ')' is the help target,
							// trimmed of backslashes, quotes and slashes, so show("/tips/a") gives
							// tips/a.
							String tip = attr.Value.Substring(attr.Value.IndexOf("(") + 1, attr.Value.IndexOf(")") - (attr.Value.IndexOf("(") + 1));
							tip = tip.TrimStart('\\', '"', '/');
							tip = tip.TrimEnd('\\', '"', '/');

							repl = "{help href='" + tip + "'}" + xml.Value + "{/help}";
						}

						// Attributes are visited in order, so when both rules match, the later
						// attribute's token wins. An anchor matching neither rule is removed along
						// with its text.
						if (attr.Name == "href" && !attr.Value.StartsWith("javascript")) { repl = "{link href='" + attr.Value + "'}" + xml.Value + "{/link}"; }
					}

					str = str.Substring(0, ida) + repl + str.Substring(ca + 4);
				}
				catch
				{
					str = str.Substring(0, ida) + "{GARBAGE REMOVED}" + str.Substring(ca + 4);
				}
			}

			// Remove unbalanced tags: at this point there are no html tags except for {...} tags. Remove unbalanced ones to avoid errors in our parser:
			int cntb = new Regex("{b}").Matches(str).Count;
			// In .NET, a brace not followed by digits is matched literally, so these patterns
			// count the tokens themselves.
			int cntbe = new Regex("{/b}").Matches(str).Count;

			// While the counts differ, the first {b} is deleted, so "{b}x{b}y{/b}" becomes
			// "x{b}y{/b}". If closings outnumber openings, no {b} is left to remove, so all {b}
			// and {/b} tokens are stripped.
			while (cntb != cntbe)
			{
				int idb = str.IndexOf("{b}");
				if (idb < 0) { str = str.Replace("{b}", "").Replace("{/b}", ""); break; }
				str = str.Remove(idb, 3);
				cntb = new Regex("{b}").Matches(str).Count;
				cntbe = new Regex("{/b}").Matches(str).Count;
			}

			int cntpara = new Regex("{para}").Matches(str).Count;
			int cntparae = new Regex("{/para}").Matches(str).Count;

			// Paragraphs follow the same rule, deleting the six characters of the first {para} on
			// each pass.
			while (cntpara != cntparae)
			{
				int idpara = str.IndexOf("{para}");
				if (idpara < 0) { str = str.Replace("{para}", "").Replace("{/para}", ""); break; }
				str = str.Remove(idpara, 6);
				cntpara = new Regex("{para}").Matches(str).Count;
				cntparae = new Regex("{/para}").Matches(str).Count;
			}

			// Substitute our markup character for {} bracketing:
			str = str.Replace("<", "{");
			// This swap runs last, so any tag not handled above, such as <ul>, ends up as a brace
			// token like {ul}.
			str = str.Replace(">", "}");

			return str;
		}
	}
}
