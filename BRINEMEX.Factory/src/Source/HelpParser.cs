/*
 * Converts between XML help documents and IHelpStored objects in both directions. Each Tip element
 * carries id, link and types attributes, plus Title and Description elements whose Label children
 * hold one text per language, named by a lang attribute. Both BuildHelp overloads hand each Tip
 * element to ParseTip: one streams an XmlReader and the other walks a loaded Root element.
 * SerializeHelp writes the same shape back under a new Root element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities;

namespace BRINEMEX.Factory.Source
{
	/// <summary>
	/// Static helper class to parse an XmlReader or XElement to build collection of IHelpStored objects.
	/// </summary>
	public static class HelpParser
	{
		private const String xmlRoot = "Root";
		private const String xmlTip = "Tip";
		private const String xmlTitle = "Title";
		private const String xmlDescription = "Description";
		private const String xmlLabel = "Label";

		private const String attID = "id";
		private const String attLink = "link";
		private const String attTypes = "types";
		private const String attLang = "lang";

		#region Build Help

		public static System.Collections.Generic.IEnumerable<IHelpStored> BuildHelp(XmlReader reader)
		{
			List<IHelpStored> ret = new List<IHelpStored>();
			if (reader == null) { return ret; }

			while (reader.Read())
			{
				// Any node named Tip is taken, at any depth, with no check of the root name.
				// ReadSubtree loads just that element and leaves the reader at its end, so the
				// next Read continues after it.
				if (reader.Name == xmlTip)
				{
					ret.Add(ParseTip(XElement.Load(reader.ReadSubtree())));
				}
			}

			return ret;
		}

		public static System.Collections.Generic.IEnumerable<IHelpStored> BuildHelp(XElement xml)
		{
			if (xml == null) { return Enumerable.Empty<HelpStored>(); }
			// Only an element named Root is accepted and any other name throws, while a null input
			// yields an empty sequence.
			if (xml.Name != xmlRoot) { throw new XmlSchemaException(); }

			List<IHelpStored> ret = new List<IHelpStored>();

			// Only direct Tip children are read; other children are ignored.
			foreach (XElement x in xml.Elements(xmlTip))
			{
				ret.Add(ParseTip(x));
			}

			return ret;
		}

		private static IHelpStored ParseTip(XElement x)
		{
			// The id, link and types attributes and the Title and Description elements are
			// required, since a missing one leaves a null whose Value or Elements access throws.
			IHelpStored ret = new HelpStored(x.Attribute(attID).Value, x.Attribute(attLink).Value, x.Attribute(attTypes).Value);

			foreach (XElement t in x.Element(xmlTitle).Elements())
			{
				// Any child other than Label throws, and the lang text must name a LanguageEnum
				// member or Enum.Parse throws.
				if (t.Name != xmlLabel) { throw new XmlSchemaException(); }

				ret.Title.Add((BRINEMEX.Infrastructure.Enums.LanguageEnum)Enum.Parse(typeof(BRINEMEX.Infrastructure.Enums.LanguageEnum), t.Attribute(attLang).Value), t.Value);
			}

			foreach (XElement d in x.Element(xmlDescription).Elements())
			{
				if (d.Name != xmlLabel) { throw new XmlSchemaException(); }

				ret.Description.Add((BRINEMEX.Infrastructure.Enums.LanguageEnum)Enum.Parse(typeof(BRINEMEX.Infrastructure.Enums.LanguageEnum), d.Attribute(attLang).Value), d.Value);
			}

			return ret;
		}

		#endregion

		#region Serialize Help

		public static System.Xml.Linq.XElement SerializeHelp(IEnumerable<IHelpStored> helpObjects)
		{
			XElement ret = new XElement(xmlRoot);

			// A null or empty collection still yields an empty Root element, and null items are
			// dropped by the Where filter.
			if ((helpObjects != null) && helpObjects.Any())
			{
				ret.Add(helpObjects.Select(x =>
				{
					return SerializeHelp(x);
				}).Where(x => x != null)
				);
			}

			return ret;
		}

		private static XElement SerializeHelp(IHelpStored helpObject)
		{
			XElement ret = null;

			if (helpObject != null)
			{
				// Each Title and Description pair becomes a Label whose lang attribute holds the
				// key, the shape ParseTip reads back.
				ret = new XElement(xmlTip,
					new XAttribute(attID, helpObject.ID),
					new XAttribute(attLink, helpObject.Link),
					new XAttribute(attTypes, helpObject.Types),
					new XElement(xmlTitle, helpObject.Title.Select(x =>
						{
							return new XElement(xmlLabel,
								new XAttribute(attLang, x.Key),
								x.Value
								);
						})
					),
					new XElement(xmlDescription, helpObject.Description.Select(x =>
						{
							return new XElement(xmlLabel,
								new XAttribute(attLang, x.Key),
								x.Value
								);
						})
					)
				);
			}

			return ret;
		}

		#endregion
	}
}
