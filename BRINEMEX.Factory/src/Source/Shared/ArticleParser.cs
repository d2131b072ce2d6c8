/*
 * Turns article XML into IArticle objects, one for each Item element, whether the Items come as
 * children of a Root element or are found by an XmlReader. ParseArticle resolves IDs that start
 * with "~" against the context's default keyword dictionary. It keeps the Meta entries whose lang
 * matches the context language or is unset, and it takes the first matching Article element as the
 * content. ParseSection recurses: an element with Section children becomes a tree with optional
 * Header and Footer text, and any other element becomes a leaf that holds its inner XML.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Utilities;

namespace BRINEMEX.Factory.Source.Shared
{
	/// <summary>
	/// Used by the two Factory schema implementations to parse the article source into a common Article Collection
	/// </summary>
	public static class ArticleParser
	{
		/// <summary>
		/// XName and XmlReader.Name comparisons are case-sensitive, so these names must match the
		/// source exactly.
		/// </summary>
		private const string xmlRoot = "Root";
		private const string xmlItem = "Item";
		private const string xmlMeta = "Meta";
		private const string xmlArticle = "Article";
		private const string xmlHeader = "Header";
		private const string xmlSection = "Section";
		private const string xmlFooter = "Footer";
		private const string attID = "id";
		private const string attData = "data";
		private const string attLang = "lang";
		
		/// <summary>
		/// Matches Item elements at any depth, with no check for a Root element; each match is
		/// loaded whole through ReadSubtree. A null reader gives an empty list.
		/// </summary>
		public static IEnumerable<IArticle> BuildArticles(XmlReader reader, IFactoryContext context)
		{
			List<IArticle> articles = new List<IArticle>();
			if (reader == null) return articles;
			
			while (reader.Read())
				if (reader.Name == ArticleParser.xmlItem)
				{
					var xItem = XElement.Load(reader.ReadSubtree());
					articles.Add(ParseArticle(xItem, context));
				}
			return articles;
		}

		/// <summary>
		/// Only the direct Item children of Root are read; a null element gives an empty sequence,
		/// and any other root name throws.
		/// </summary>
		public static IEnumerable<IArticle> BuildArticles(XElement xml, IFactoryContext context)
		{
			if (xml == null) return Enumerable.Empty<IArticle>();

			// Ensure we find the root.
			if (xml.Name != xmlRoot) throw new XmlSchemaException();

			// Generate our list of articles.
			var articles = new List<IArticle>();
			// "Item" == an article and it's meta rollout
			foreach (var item in xml.Elements(xmlItem))
				articles.Add(ArticleParser.ParseArticle(item, context));

			return articles;
		}

		public static IArticle ParseArticle(XElement xml, IFactoryContext context)
		{
			var id = XmlFormatter.StringValue(xml.Attribute(attID));

			/* Two points of logic for supporting article shortcuts associated at a parent/child level:
			 * 1)		This method assumes that the ID of an article will have been translated into
			 *			an XIGL-parseable ID where required.
			 * 2)		This method assumes that any use of the ++ sequence refers to the use of grammar.
			 */
			if (id.StartsWith("~"))
			{
				string keyword = null;
				int? group = null;
				int? element = null;
				string[] split;
				try
				{
					// Example: "~Dependents++G2++E1" becomes "Dependents~G2~E1", which gives
					// keyword "Dependents", group 2 and element 1. Trim removes the letter from
					// both ends, and a part that is not a number makes Parse throw, which is
					// rethrown as XiglParseException.
					split = id.Substring(1).Replace("++", "~").Split(new char[] { '~' });
					keyword = split[0];
					group = split.Length > 1 ? (int?)Int32.Parse(split[1].Trim(new char[] { 'G' })) : null;
					element = split.Length > 2 ? (int?)Int32.Parse(split[2].Trim(new char[] { 'E' })) : null;
				}
				catch
				{
					throw new XiglParseException("The syntax of the identifier was improperly formatted: " + id);
				}

				if (group != null)
				{
					// Names are compared without regard to case; when nothing matches, id keeps
					// its original "~" text.
					var group_def = context.VR.DefaultDictionary.Groups.FirstOrDefault(q => string.Compare(q.GroupHeader.Name, keyword, true) == 0);
					if (group_def != null)
					{
						// The example above becomes "{KeywordID}_2_1", using the matched group
						// header's KeywordID text.
						id = string.Format("{0}_{1}", group_def.GroupHeader.KeywordID.ToString(), group.ToString());
						if (element != null)
							id += "_" + element.ToString();
					}
				}
				else
				{
					var item_def = context.VR.DefaultDictionary.Keywords.FirstOrDefault(q => string.Compare(q.Name, keyword, true) == 0);
					if (item_def != null)
					{
						id = item_def.KeywordID.ToString();
						if (element != null)
							id += "_" + element.ToString();
					}
				}
			}
			var article = new Article(id);

			foreach (var meta in xml.Elements(xmlMeta))
			{
				var lang = ParseLanguage(meta.Attribute(attLang));
				// Each matching Meta is added; its data attribute goes through ResourceParser
				// before Enum.Parse, which throws on a name that MetaEnum does not contain.
				if (lang == context.Language || lang == LanguageEnum.Unknown)
					article.AddMeta(new Meta(
						(MetaEnum)Enum.Parse(typeof(MetaEnum), ResourceParser.ProcessString(XmlFormatter.StringValue(meta.Attribute(attData)), context)),
						meta.Value
					));
			}

			foreach (var item in xml.Elements(xmlArticle))
			{
				var lang = ParseLanguage(item.Attribute(attLang));
				// Only the first Article in a matching language is used; if none matches, Content
				// is left unset.
				if (lang == context.Language || lang == LanguageEnum.Unknown)
				{
					article.Content = ParseSection(item);
					break;
				}
			}

			return article;
		}

		/// <summary>
		/// For example, an element with a Header and two Section children gives a section whose
		/// Header is set and which has two subsections parsed the same way.
		/// </summary>
		public static IArticleSection ParseSection(XElement xml)
		{
			ArticleSection section = null;
			if (xml.Elements(xmlSection).Any())
			{
				section = new ArticleSection();
				section.Header = xml.Elements(xmlHeader).FirstOrDefault()?.Value;
				foreach (XElement item in xml.Elements(xmlSection))
					section.AddSection(ParseSection(item));
				section.Footer = xml.Elements(xmlFooter).FirstOrDefault()?.Value;
			}
			else
			{
				section = new ArticleSection(InnerXml(xml));
			}
			return section;
		}

		/// <summary>
		/// Returns the element's content as markup without its own tags; for example,
		/// &lt;Article&gt;a&lt;p&gt;b&lt;/p&gt;&lt;/Article&gt; gives "a&lt;p&gt;b&lt;/p&gt;".
		/// </summary>
		private static string InnerXml(XElement xml)
		{
			using (var xmlReader = xml.CreateReader())
			{
				xmlReader.MoveToContent();
				return xmlReader.ReadInnerXml();
			}
		}

		/// <summary>
		/// A missing or empty attribute means Unknown, which matches any context language; any
		/// other value is trimmed and parsed case-sensitively, and a name that LanguageEnum does
		/// not contain throws.
		/// </summary>
		private static LanguageEnum ParseLanguage(XAttribute att)
		{
			if (att == null || string.IsNullOrEmpty(att.Value)) return LanguageEnum.Unknown;
			return (LanguageEnum)Enum.Parse(typeof(LanguageEnum), att.Value.Trim());
		}
	}
}
