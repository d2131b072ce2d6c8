/*
 * Loads every XML article file under the configured root's Articles folder into one flat list of
 * articles for a single tax type and year. BuildArticles loads the keyword dictionaries, wraps
 * them in a factory context that carries the requested language, and hands them to IDT. It then
 * walks the folder tree: in each folder the XML files are taken in name order, loaded, checked
 * against the Article schema that the constructor preloads, and passed to ArticleParser, and the
 * subfolders are walked after that. A static field holds the path of the file being read, so the
 * static validation callback can name that file in its errors. FormatForXigl is a separate static
 * helper that rewrites a fixed set of HTML-like tags into brace tokens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

using BRINEMEX.Factory.Objects;
using BRINEMEX.Factory.Source.Shared;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Utilities;

namespace BRINEMEX.Factory.Source.Nxgl
{
	/// <summary>
	/// Serves as its own ITaxContext built from the constructor's tax type and year, which lets it
	/// be passed to KeywordDictionaryFactory.LoadAll.
	/// </summary>
	public class ArticleFactory: ITaxContext
	{
		private TaxTypeEnum taxType;
		private short taxYear;

		/// <summary>
		/// The field initializers for schemaRoot and articleSchema run before this body, so both
		/// exist when the Article schema is added here; every later Validate call reuses that
		/// schema set.
		/// </summary>
		public ArticleFactory(TaxTypeEnum taxType, short taxYear)
		{
			this.taxType = taxType;
			this.taxYear = taxYear;

			// Preload our schema.
			articleSchema.Add(null, String.Format(this.schemaRoot, schemaArticle));
		}

		/// <summary>
		/// suppress applies only to the missing-folder report, because AppendSourceFolder always
		/// reports its failures with suppress set to false.
		/// </summary>
		public IEnumerable<IArticle> BuildArticles(LanguageEnum lang, bool suppress)
		{
			string folder = Path.Combine(ConfigValues.Instance.RootPath, "Articles");
			if (!Directory.Exists(folder)) ExceptionReporter.ReportException(ExceptionImpactEnum.Fatal, new DirectoryNotFoundException("Directory not found: " + folder), suppress);

			var dctn_keys = KeywordDictionaryFactory.LoadAll(this);

			// One context instance is shared by every file and subfolder, and AppendSourceFolder
			// overwrites its PageName for each file.
			var factorycontext = new FactoryContext(dctn_keys, null);
			factorycontext.Language = lang;

			// This runs before AppendSourceFolder, so the dictionary is in place before any
			// article is parsed.
			IDT.SetKeywordDictionary(dctn_keys); // This line ensures the IDT is set to the new KeywordDictionary.

			var articles = new List<IArticle>();
			this.AppendSourceFolder(folder, articles, factorycontext);

			return articles;
		}

		public TaxTypeEnum TaxMode
		{
			get
			{
				return taxType;
			}
		}

		public BRINEMEX.Infrastructure.TaxYear Year
		{
			get
			{
				return (BRINEMEX.Infrastructure.TaxYear)taxYear;
			}
		}
		public LanguageEnum Language
		{
			get
			{
				// Always returns Unknown, whatever language BuildArticles receives; the requested
				// language is carried on the FactoryContext instead.
				return LanguageEnum.Unknown;
			}
		}

		#region Read Source Folder Context
		/// <summary>
		/// Static, so all instances share it; it is set before each file is loaded because both the
		/// load-failure message and ValidationCallBack read it.
		/// </summary>
		private static string xmlpath = null;

		/// <summary>
		/// A format string whose {0} is replaced by the schema name, giving Article.xsd under
		/// SchemaRootPath.
		/// </summary>
		private readonly string schemaRoot = Path.Combine(ConfigValues.Instance.SchemaRootPath, "{0}.xsd");

		private const string schemaArticle = "Article";
		private const string extXML = ".xml";
		private readonly XmlSchemaSet articleSchema = new XmlSchemaSet();

		private void AppendSourceFolder(string folder, List<IArticle> articles, IFactoryContext context)
		{
			if (!Directory.Exists(folder)) ExceptionReporter.ReportException(ExceptionImpactEnum.Fatal, new Exception("Specified directory does not exist: " + folder), false);

			XDocument xBuild = null;
			var directory = new DirectoryInfo(folder);
			foreach (var file in directory.GetFileSystemInfos().OrderBy(q => q.Name))
			{
				if (file.Attributes != FileAttributes.Directory)
				{
					// The comparison is case-sensitive, so a file ending in ".XML" is skipped.
					if (file.Extension != extXML)
						continue;
					// For example, "Intro.xml" gives the page name "Intro".
					var pageName = NameString(file.Name);
					context.PageName = pageName;
					string file_path = Path.Combine(folder, file.Name);
					xmlpath = file_path;
					try { xBuild = XDocument.Load(file_path); }
					catch	// file read error.  need the failed filenam available. so has to be local copy at each read
					{
						xBuild = null;
						ExceptionReporter.ReportException(ExceptionImpactEnum.Fatal, new XmlException("The xml file " + xmlpath + " is improperly formatted."), false);
					}

					// Schema warnings and errors are sent to ValidationCallBack through
					// XmlEventHandler instead of being thrown.
					xBuild.Validate(this.articleSchema, this.XmlEventHandler);
					articles.AddRange(ArticleParser.BuildArticles(xBuild.Root, context));
				}
			}
			// Subfolders are handled only after all of this folder's files, and they reuse the
			// same list and context.
			foreach (string subfolder in Directory.GetDirectories(folder))
			{
				var pageName = NameString(subfolder);
				this.AppendSourceFolder(subfolder, articles, context);
			}
		}
		
		/// <summary>
		/// Normalizes backslashes to slashes, keeps the text after the last slash, and drops
		/// everything from the last dot onward; for example "C:\a\b.c.xml" becomes "b.c".
		/// </summary>
		private string NameString(string input)
		{
			string output = input.Replace('\\', '/');
			output = output.Substring(output.LastIndexOf('/') + 1);
			var index = output.LastIndexOf('.');
			if (index >= 0) return output.Substring(0, index);
			return output;
		}
		
		/// <summary>
		/// Warnings are reported with suppress set to true, while errors are reported as fatal,
		/// prefixed with the current xmlpath, and with suppress set to false.
		/// </summary>
		private static void ValidationCallBack(object sender, ValidationEventArgs args)
		{
			if (args.Severity == XmlSeverityType.Warning)
				ExceptionReporter.ReportException(ExceptionImpactEnum.Warning,
				    new XmlException("Warning: Matching schema not found.  No validation occurred." + args.Message),
				    true
				   );
			else
				ExceptionReporter.ReportException(ExceptionImpactEnum.Fatal,
				   
				    new XmlSchemaException(xmlpath + ":" + args.Message),
				    false
				   );
		}
		#endregion
		
		#region Process Text into Formatted Text

		/// <summary>
		/// Worked example: "a&lt;p&gt;x&lt;/p&gt;&lt;br&gt;" becomes "a{para}x{/para}&lt;br&gt;",
		/// because unknown tags are copied unchanged. section, b, i and u keep their names, as in
		/// "{b}", and both "&lt;li&gt;" and "&lt;/li&gt;" become "{}".
		/// </summary>
		public static string FormatForXigl(string input)
		{
			if (string.IsNullOrEmpty(input)) return string.Empty;
			// Find the first occurance of an open bracket.
			var pos = input.IndexOf('<');
			if (pos < 0) return input;
			// If one was found, process the item.
			var buffer = new StringBuilder();
			var prev = 0; var next = 0;

			string item = null;
			while (pos >= 0)
			{
				// Copies the plain text between the end of the previous tag and this '<'.
				buffer.Append(input.Substring(prev, pos - prev));
				next = input.IndexOf('>', pos);
				if (next >= 0)
				{
					// Trim('/') lets opening, closing and self-closing tags map the same; a
					// closing tag keeps its slash, so "</p>" becomes "{/para}" after "<p>"'s "{para}".
					item = input.Substring(pos + 1, next - pos - 1);
					var close = item.StartsWith("/") ? "/" : "";
					switch (item.Trim('/'))
					{
						case "header": item = close + "head"; break;
						case "footer": item = close + "para"; break;
						case "ul": item = close + "list"; break;
						case "li": item = ""; break;
						case "p": item = close + "para"; break;
						case "a": item = close + "link"; break;
						case "section":
						case "b":
						case "i":
						case "u":
							break;
						default:
							buffer.Append("<");
							buffer.Append(item);
							buffer.Append(">");
							item = null;
							break;
					}
					if (item != null)
					{
						buffer.Append("{");
						buffer.Append(item);
						buffer.Append("}");
					}
				}
				else
				{
					// If a '<' has no matching '>', the text from that '<' onward is appended
					// unchanged after the loop.
					prev = pos;
					break;
				}
				// Advance to the next element.
				prev = next + 1;
				pos = input.IndexOf("<", prev);
			}
			// Append the remainder of the string.
			buffer.Append(input.Substring(prev));
			return buffer.ToString();
		}

		public static string[] vars = { "<header>", "</header>", "<section>", "</section>", "<footer>", "</footer>", "<p>", "</p>", "<ul>", "</ul>", "<li>", "</li>", "<a>", "</a>", "<b>", "</b>", "<i>", "</i>" };
		#endregion
		/// <summary>
		/// Wraps the static ValidationCallBack so it can be passed to XDocument.Validate.
		/// </summary>
		private ValidationEventHandler XmlEventHandler = new ValidationEventHandler(ValidationCallBack);
	}
}
