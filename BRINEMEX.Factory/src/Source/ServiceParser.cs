/*
 * Reads and writes ITaxService records as XML. A Service element carries jur, name and active
 * attributes and Unlimited, Effective and Ending child elements. ParseService builds a TaxService
 * from these, parsing jur as a FilingService member. BuildService either streams Service elements
 * from an XmlReader or reads the direct Service children of a Root element. SerializeService
 * writes the same shape under a new Root, adding each child element only when it has a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Objects;
using BRINEMEX.Utilities;

namespace BRINEMEX.Factory.Source
{
	/// <summary>
	/// Static helper class to parse an XmlReader or XElement to serialize and build collections of ITaxService objects.
	/// </summary>
	public static class ServiceParser
	{
		private const String xmlRoot = "Root";
		private const String xmlService = "Service";
		private const String xmlEffective = "Effective";
		private const String xmlEnding = "Ending";
		private const String xmlUnlimited = "Unlimited";

		private const String attJur = "jur";
		private const String attName = "name";
		private const String attActive = "active";

		#region Build Services

		public static System.Collections.Generic.IEnumerable<ITaxService> BuildService(XmlReader reader)
		{
			List<ITaxService> ret = new List<ITaxService>();
			if (reader == null) { return ret; }

			while (reader.Read())
			{
				// Any node named Service is taken at any depth, and ReadSubtree loads just that
				// element before reading continues after it.
				if (reader.Name == xmlService)
				{
					ret.Add(ParseService(XElement.Load(reader.ReadSubtree())));
				}
			}

			return ret;
		}

		public static System.Collections.Generic.IEnumerable<ITaxService> BuildService(XElement xml)
		{
			if (xml == null) { return Enumerable.Empty<TaxService>(); }
			// Only an element named Root is accepted and any other name throws, while a null input
			// yields an empty sequence.
			if (xml.Name != xmlRoot) { throw new XmlSchemaException(); }

			List<ITaxService> ret = new List<ITaxService>();

			foreach (XElement x in xml.Elements(xmlService))
			{
				ret.Add(ParseService(x));
			}

			return ret;
		}

		private static ITaxService ParseService(XElement x)
		{
			return new TaxService(
				(FilingService)Enum.Parse(typeof(FilingService), x.Attribute(attJur).StringValue()),
				x.Attribute(attName).StringValue(),
				x.Attribute(attActive).BooleanValue(),
				x.Element(xmlUnlimited).BooleanValue(),
				x.Element(xmlEffective).DateValue(),
				x.Element(xmlEnding).DateValue()
			);
		}

		#endregion

		#region Serialize Tax Services

		public static System.Xml.Linq.XElement SerializeService(IEnumerable<ITaxService> serviceObjects)
		{
			XElement ret = new XElement(xmlRoot);

			// A null or empty collection still yields an empty Root element, and null services are
			// dropped by the Where filter.
			if ((serviceObjects != null) && serviceObjects.Any())
			{
				ret.Add(serviceObjects.Select(x =>
				{
					return SerializeService(x);
				}).Where(x => x != null)
				);
			}

			return ret;
		}

		private static XElement SerializeService(ITaxService service)
		{
			XElement ret = null;

			if (service != null)
			{
				ret = new XElement(xmlService,
					new XAttribute(attJur, service.Jurisdiction.ToString()),
					new XAttribute(attName, service.Name),
					new XAttribute(attActive, service.Active)
					);

				// Unlimited is written only when true, and each date only when it is not null.
				if (service.Unlimited) { ret.Add(new XElement(xmlUnlimited, service.Unlimited.ConvertToString())); }
				if (service.Effective != null) { ret.Add(new XElement(xmlEffective, service.Effective.ConvertToString())); }
				if (service.Ending != null) { ret.Add(new XElement(xmlEnding, service.Ending.ConvertToString())); }
			}

			return ret;
		}

		#endregion
	}
}
