/*
 * Serializes IResourceItem trees to XML Resource elements, rebuilds them, and expands {{key}}
 * placeholders in text from a factory context's resources. A Resource element carries type and key
 * attributes. Dictionary items nest their children as Resource elements, and any other item stores
 * its value as element text. SerializeResources and SerializeResource call each other to recurse
 * into dictionaries, as do BuildResources and DeserializeResource on the way back. ProcessString
 * expands the value it finds for each placeholder again, so resource values may themselves contain
 * placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Text;
using BRINEMEX.Utilities;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Factory.Objects;

namespace BRINEMEX.Factory.Source
{
	/// <summary>
	/// Factory class of static methods to serialize and build IResourceItem objects.
	/// </summary>
	public static class ResourceParser
	{
		#region Serialize Resource Items

		private const String xmlRoot = "Root";
		private const String xmlResource = "Resource";
		private const String attKey = "key";
		private const String attType = "type";

		public static System.Xml.Linq.XElement SerializeAll(System.Collections.Generic.IEnumerable<BRINEMEX.Infrastructure.Interfaces.IResourceItem> collection)
		{
			System.Xml.Linq.XElement ret = new System.Xml.Linq.XElement(xmlRoot);

			foreach (XElement x in SerializeResources(collection))
			{
				ret.Add(x);
			}

			return ret;
		}

		public static System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> SerializeResources(System.Collections.Generic.IEnumerable<BRINEMEX.Infrastructure.Interfaces.IResourceItem> collection)
		{
			List<XElement> ret = new List<XElement>();

			// A null collection throws here, and SerializeAll passes its input straight through.
			foreach (IResourceItem item in collection)
			{
				ret.Add(SerializeResource(item));
			}

			return ret;
		}

		public static System.Xml.Linq.XElement SerializeResource(BRINEMEX.Infrastructure.Interfaces.IResourceItem item)
		{
			XElement ret = new XElement(xmlResource, new XAttribute(attType, item.Type.ToString()), new XAttribute(attKey, item.Key));

			// A dictionary item's Value is read as a sequence of IResourceItem, and each child
			// becomes a nested Resource element inside this one.
			if (item.Type == ValType.dictionary)
			{

				foreach (XElement x in SerializeResources(item.Value as IEnumerable<IResourceItem>))
				{
					ret.Add(x);
				}

			}
			else
			{
				ret.Value = item.Value.ConvertToString();
			}

			return ret;
		}

		#endregion

		#region Build Resource Items

		public static System.Collections.Generic.IEnumerable<IResourceItem> BuildResources(XElement collection)
		{
			List<IResourceItem> ret = new List<IResourceItem>();

			if (collection == null) { return ret; }

			// Only direct Resource children are read; nested dictionaries are reached by
			// DeserializeResource calling back here.
			foreach (XElement x in collection.Elements(xmlResource))
			{
				ret.Add(DeserializeResource(x));
			}

			return ret;
		}

		public static IResourceItem DeserializeResource(XElement x)
		{
			object value = null;
			// The type attribute decides whether the element's children or its text supply the
			// value.
			ValType type = XmlFormatter.StringValue(x.Attribute(attType)).ValueEnum();

			if (type == ValType.dictionary)
			{
				// The element itself is passed, so its Resource children become the dictionary's
				// items, held as an array.
				value = BuildResources(x).ToArray();
			}
			else
			{
				// The type's own ConvertTo turns the text back into a typed value.
				value = type.ConvertTo(x.Value);
			}

			return new ResourceItem(XmlFormatter.StringValue(x.Attribute(attKey)), type, value);
		}

		#endregion

		/// <summary>
		/// Performs string replacement to presolve the resource keys within the input string: And returns the result.
		/// </summary>
		public static String ProcessString(String input, IFactoryContext context)
		{
			if (input == null) { return null; }
			// Text without "{{" is returned as it is, so the context is needed only when there is
			// something to replace.
			if (!input.Contains("{{")) { return input; }

			// A missing context throws only in debug mode; otherwise every placeholder becomes
			// "?".
			if (context == null && ConfigValues.Instance.IsDebug) { throw new XiglParseException("Factory context is null when ProcessString has resources to replace."); }

			StringBuilder sb = new StringBuilder();
			int curr = 0;
			String key = null;
			// Example: for "a{{x}}b" with x resolving to "1", open is 1 and close is 4. "a" is
			// appended and the key is "x", curr becomes 6, and the remaining "b" is appended after
			// the loop, giving "a1b".
			int open = input.IndexOf("{{");
			int close = input.IndexOf("}}");

			while (open >= 0)
			{
				sb.Append(input.Substring(curr, open - curr));
				key = input.Substring(open + 2, close - open - 2).Trim();

				IResourceItem item = null;
				if (context != null && context.Resources != null) { context.Resources.TryGetValue(key, out item); }

				if (item == null)
				{
					// An unresolved key is reported through ExceptionReporter and replaced by "?"
					// instead of stopping the expansion.
					BRINEMEX.Utilities.ExceptionReporter.ReportException(DebugLevelEnum.parse, new XiglParseException("The resource key could not be resolved: " + key), true);
				}

				// The resolved value is expanded again with the same context, so placeholders
				// inside resource values also resolve.
				sb.Append(item != null ? ProcessString(item.Value.ConvertToString(), context) : "?");

				curr = close + 2;

				// Both markers are searched again from just past the last closing braces.
				open = input.IndexOf("{{", curr);
				close = input.IndexOf("}}", curr);
			}

			// Whatever text follows the last placeholder is appended unchanged.
			if (curr < input.Length) { sb.Append(input.Substring(curr)); }

			return sb.ToString();
		}
	}
}
