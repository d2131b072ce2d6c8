using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Parsers;
/// <summary>
/// Helper responsible for constructing resource objects from an XML content.
/// </summary>
public static class ResourceVarsParser
{
	// vars.xml format
	// <Root>
	//		<Resource key="key">
	//			<x/><x/><x/>
	//		</Resource>
	// </Root>
	// <x> %= The language/culture code.

	#region Constants

	private const string xmlRoot = "Root";
	private const string xmlResource = "Resource";
	private const string attKey = "key";

	#endregion

	/// <summary>
	/// Reads an XML reader and extracts language specific data from it.
	/// </summary>
	/// <param name="reader">The xml reader.</param>
	/// <returns>A dictionary of resources read from the XML content.</returns>
	public static IDictionary<string, IResourceVariable> BuildResources(XmlReader reader)
	{
		var toReturn = new Dictionary<string, IResourceVariable>();

		if( reader != null )
		{
			while( reader.Read() )
			{
				if( reader.Name == xmlResource )
				{
					ParseResource(XElement.Load(reader.ReadSubtree()), toReturn);
				}
			}
		}

		return toReturn;
	}

	/// <summary>
	/// Builds the resources.
	/// </summary>
	/// <param name="xml">The XML.</param>
	/// <returns>A dictionary of string-resource objects from the input XML data (<see cref="XElement"/> object).</returns>
	/// <exception cref="System.Xml.Schema.XmlSchemaException">When the root element is not the expected one.</exception>
	/// <exception cref="System.FormatException"></exception>
	public static IDictionary<string, IResourceVariable> BuildResources(XElement xml)
	{
		var toReturn = new Dictionary<string, IResourceVariable>();

		if( xml == null )
		{
			return toReturn;
		}

		if( xml.Name != xmlRoot )
		{
			throw new XmlSchemaException();
		}

		foreach( var r in xml.Elements(xmlResource) )
		{
			ParseResource(r, toReturn);
		}

		return toReturn;
	}
	/// <summary>Parses a resource.
	/// </summary>
	/// <param name="x">The x.</param>
	/// <param name="dictionary">The dictionary.</param>
	/// <exception cref="System.FormatException"></exception>
	private static void ParseResource(XElement x, IDictionary<string, IResourceVariable> dictionary)
	{
		string key = XmlFormatter.StringValue(x.Attribute(attKey));
		string text = null;


		if( string.IsNullOrWhiteSpace(key) )
		{
			throw new FormatException();
		}

		IResourceVariable rvar = new ResourceVariable(key, text);

		foreach( var localized in x.Elements() )
		{
			LanguageEnum language = (LanguageEnum)Enum.Parse(typeof(LanguageEnum), localized.Name.ToString(), true);
			string content = localized.Value;

			if( rvar.Localized.ContainsKey(language) )
			{
				rvar.Localized[language] = content;
			}
			else
			{
				rvar.Localized.Add(language, content);
			}
		}

		dictionary.Add(key, rvar);
	}
	/// <summary>Serializes the resources.
	/// </summary>
	/// <param name="resObjects">The resource objects.</param>
	/// <returns><see cref="XElement"/> representation of the provided resources.</returns>
	public static XElement SerializeResources(IEnumerable<IResourceVariable> resObjects)
	{
		var root = new XElement(xmlRoot);
		if( resObjects != null && resObjects.Any() )
		{
			root.Add(resObjects.Select(x => SerializeResource(x)).Where(x => x != null));
		}
		return root;
	}
	/// <summary>Serializes the resource.
	/// </summary>
	/// <param name="resObject">The resource object.</param>
	/// <returns><see cref="XElement"/> representation of the resource object.</returns>
	private static XElement SerializeResource(IResourceVariable resObject)
	{
		XElement x = null;
		if( resObject != null )
		{
			x = new XElement(xmlResource, new XAttribute(attKey, resObject.Key));
			foreach( var entry in resObject.Localized.Where(e => e.Value != null) )
			{
				x.Add(new XElement(entry.Key.ToString()) { Value = entry.Value });
			}
		}
		return x;
	}


}
