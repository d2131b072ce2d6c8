/*
 * Converts global items to and from XML. Serialize writes a Root element holding one G element per
 * item, each with id, shared and type attributes plus optional V value and E expression children.
 * BuildGlobals reads items back, either streaming from an XmlReader or from a loaded element.
 * BuildGlobal rebuilds each item and its expression from one such element.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities;

namespace BRINEMEX.Factory.Source.Internal
{
	public class SerializeGlobals

	{
		private const string xmlRoot = "Root";
		private const string xmlGlobal = "G";
		private const string xmlExpression = "E";
		private const string xmlValue = "V";
		private const string attID = "id";
		private const string attType = "type";
		private const string attShared = "shared";
		private const string attSubscribe = "ss";

		public static XElement Serialize(IEnumerable<IGlobalItem> collection)
		{
			var x = new XElement(xmlRoot);
			foreach (var g in collection) {
				var gg = new XElement(xmlGlobal);
				gg.Add(new XAttribute(attID, g.Key), 
					new XAttribute(attShared, g.Shared), 
					new XAttribute(attType, EnumFormatter.String(g.Type)));

				if (g.Val != null) {
					gg.Add(new XElement(xmlValue, g.Val));
				}

				if (g.Expression != null) {
					gg.Add(new XElement(xmlExpression,
						g.Expression.GetPart.GetString(),
						new XAttribute(attID, g.Expression.ID != null ? g.Expression.ID : string.Empty),
						new XAttribute(attSubscribe, g.Expression.Subscribe)));
				}

				x.Add(gg);
			}
			return x;
		}

		public static IEnumerable<IGlobalItem> BuildGlobals(XmlReader reader) {
			var ret = new List<IGlobalItem>();
			while (reader.Read()) {
				// Matches G elements at any depth, and ReadSubtree limits XElement.Load to that
				// one element before reading continues past it.
				if (reader.Name != xmlGlobal) continue;
				ret.Add(BuildGlobal(XElement.Load(reader.ReadSubtree())));
			}
			return ret;
		}

		public static IEnumerable<IGlobalItem> BuildGlobals(XElement xml) {
			var ret = new List<IGlobalItem>();
			// Every child element is treated as a global, whatever its name.
			foreach (var x in xml.Elements()) {
				ret.Add(BuildGlobal(x));
			}
			return ret;
		}

		/// <summary>
		/// When the E element is absent, the null-conditional accesses pass nulls to
		/// ExpressionFactory, and the subscribe flag uses BooleanTrueValue while shared uses
		/// BooleanValue.
		/// </summary>
		public static IGlobalItem BuildGlobal(XElement x) => new GlobalItem(
			XmlFormatter.StringValue(x.Attribute(attID)),
			XmlFormatter.ElementValue(x.Element(xmlValue)),
			XmlFormatter.BooleanValue(x.Attribute(attShared)),
			EnumFormatter.ValueEnum(XmlFormatter.StringValue(x.Attribute(attType))),
			ExpressionFactory.CreateExpression(
				XmlFormatter.StringValue(x.Element(xmlExpression)?.Attribute(attID)),
				XmlFormatter.ElementValue(x.Element(xmlExpression)), 
				XmlFormatter.BooleanTrueValue(x.Element(xmlExpression)?.Attribute(attSubscribe)))
			);
	}
}
