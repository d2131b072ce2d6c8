/*
 * Builds expression rule sets from XML and writes them back. A Set element with an id attribute
 * holds E elements whose text is the expression source and whose id and s attributes are passed to
 * ExpressionFactory.CreateExpression. BuildRuleSet adds each resulting IExpression to a new
 * ExpressionRuleSet. The two BuildRuleSets overloads collect sets into a dictionary keyed by set
 * ID, either by streaming an XmlReader or from a loaded element's direct Set children.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using BRINEMEX.Factory.Expressions;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Utilities;


namespace BRINEMEX.Factory.Source
{
	/// <summary>
	/// Static factory class to build a collection of ExpressionRuleSet objects.
	/// </summary>
	public class RuleSetParser
	{
		#region Constants

		private const String xmlRoot = "Root";
		private const String xmlSet = "Set";
		private const String xmlGlobal = "G";
		private const String xmlExpression = "E";
		private const String xmlValue = "V";
		private const String attID = "id";
		private const String attSubscribe = "s";

		#endregion

		public static Dictionary<String, IExpressionRuleSet> BuildRuleSets(XmlReader reader)
		{
			Dictionary<String, IExpressionRuleSet> ret = new Dictionary<String, IExpressionRuleSet>();
			if (reader == null) { return ret; }

			while (reader.Read())
			{
				if (reader.Name == xmlSet)
				{
					IExpressionRuleSet set = BuildRuleSet(XElement.Load(reader.ReadSubtree()));
					// Dictionary.Add throws on a repeated set ID, so IDs must be unique within one
					// input.
					ret.Add(set.ID, set);
				}
			}

			return ret;
		}

		public static Dictionary<String, IExpressionRuleSet> BuildRuleSets(XElement xml)
		{
			Dictionary<String, IExpressionRuleSet> ret = new Dictionary<String, IExpressionRuleSet>();
			// The root element's name is not checked here; only its direct Set children are read.
			if (xml == null) { return ret; }

			foreach (XElement x in xml.Elements(xmlSet))
			{
				IExpressionRuleSet set = BuildRuleSet(x);
				ret.Add(set.ID, set);
			}

			return ret;
		}

		public static IExpressionRuleSet BuildRuleSet(XElement xml)
		{
			// Only a Set element is accepted. Children other than E elements are ignored by the
			// loop below.
			if (xml.Name != xmlSet) { throw new XiglParseException("Expression rule set collection root expected: " + xmlSet); }
			ExpressionRuleSet ret = new ExpressionRuleSet(xml.Attribute(attID).StringValue());

			foreach (XElement x in xml.Elements(xmlExpression))
			{
				ret.AddExpression(BuildExpression(x));
			}

			return ret;
		}

		public static IExpression BuildExpression(XElement x)
		{
			if (x.Name != xmlExpression) { throw new XiglParseException("Expression element name expected: " + xmlExpression); }

			// The s attribute is read as a boolean and is the value SerializeRuleSet writes from
			// Subscribe.
			return ExpressionFactory.CreateExpression(x.Attribute(attID).StringValue(), x.Value, x.Attribute(attSubscribe).BooleanValue());
		}

		#region Serialize Rule Sets

		public static System.Xml.Linq.XElement SerializeRuleSets(IEnumerable<IExpressionRuleSet> collection)
		{
			XElement ret = new XElement(xmlRoot);

			// A null collection throws in this loop.
			foreach (IExpressionRuleSet set in collection) { ret.Add(SerializeRuleSet(set)); }

			return ret;
		}

		public static System.Xml.Linq.XElement SerializeRuleSet(IExpressionRuleSet set)
		{
			XElement ret = new XElement(xmlSet);
			ret.Add(new XAttribute(attID, set.ID));

			foreach (IExpression item in set.Expressions)
			{
				XElement x = new XElement(xmlExpression);
				// The id attribute is written only when non-empty and s only when true, so
				// serialized sets carry no empty or false attributes.
				if (!String.IsNullOrEmpty(item.ID)) { x.Add(new XAttribute(attID, item.ID)); }
				if (item.Subscribe) { x.Add(new XAttribute(attSubscribe, item.Subscribe)); }
				// The expression text comes from GetPart.GetString and is the source
				// BuildExpression hands back to ExpressionFactory.
				x.Value = item.GetPart.GetString();
				ret.Add(x);
			}

			return ret;
		}

		#endregion
	}
}
