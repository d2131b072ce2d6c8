/*
 * Turns XDocument and XElement trees into JSON, either as indented text or as a parsed JToken. The
 * untyped Convert checks the type pair through CanConvert, then picks a typed overload by the
 * source's runtime type and by whether the requested type matches JToken. It returns null when the
 * pair is not supported or the source is neither XML type. Elements are wrapped in a new
 * XDocument, and every path ends in the string overload, which serializes with
 * MappedXmlNodeConverter; the JToken overloads parse that text back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Xml;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Tools;

#nullable enable

namespace Modules.TX.Map.EFILE.Converters
{
	public class XmlJsonConverter
		: IDataConverter<XDocument, JToken>
		, IDataConverter<XElement, JToken>
		, IDataConverter<XDocument, string>
		, IDataConverter<XElement, string>
	{
		public bool CanConvert(Type sourceType, Type destinationType, IConversionContext? context)
		{
			return this.ImplementsConversion(sourceType, destinationType);
		}

		public object? Convert(Type sourceType, object? source, Type destinationType, IConversionContext? context)
		{
			object? destination = null;

			if (CanConvert(sourceType, destinationType, context))
			{
				if (source is XDocument xSource)
				{
					if (destinationType.Matches<JToken>())
					{
						// The typed null only selects the overload; each typed Convert ignores its
						// incoming destination and returns a new value.
						destination = Convert(xSource, Null.As<JToken>(), context);
					}
					else
					{
						destination = Convert(xSource, Null.As<String>(), context);
					}
				}
				else if (source is XElement xeSource)
				{
					if (destinationType.Matches<JToken>())
					{
						destination = Convert(xeSource, Null.As<JToken>(), context);
					}
					else
					{
						destination = Convert(xeSource, Null.As<String>(), context);
					}

				}
			}

			return destination;
		}

		public JToken? Convert(XDocument? source, JToken? destination, IConversionContext? context)
		{
			destination = JToken.Parse(Convert(source, Null.As<string>(), context));
			return destination;
		}

		public JToken? Convert(XElement? source, JToken? destination, IConversionContext? context)
		{
			var xDoc = new XDocument(source);
			destination = Convert(xDoc, destination, context);
			return destination;
		}

		public string Convert(XDocument? source, string? destination, IConversionContext? context)
		{
			destination = JsonConvert.SerializeObject(source, Newtonsoft.Json.Formatting.Indented,
				new MappedXmlNodeConverter(omitRootObject: true));
			return destination;
		}

		public string Convert(XElement? source, string? destination, IConversionContext? context)
		{
			var xDoc = new XDocument(source);
			destination = Convert(xDoc, destination, context);
			return destination;
		}
	}
}
