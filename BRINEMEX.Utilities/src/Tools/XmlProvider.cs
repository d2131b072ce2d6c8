using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Tools;

/// <summary>
/// Defines a xml content provider exposing a set of properties, facilities and processes.
/// </summary>
public class XmlProvider
	: IXmlProvider
{
	private static readonly TimeSpan slidingExpirationTimeSpan = TimeSpan.FromMinutes(30);
	private static readonly string appPath = BRINEMEX.Infrastructure.ConfigValues.Instance.RootPath;

	private const string XmlCachPrefix = "ParsedXML-";

	/// <summary> Determines the server-relative path pointing to the XML content.
	/// </summary>
	/// <param name="path">Any unprocessed server-relative or environment (absolute) path.</param>
	/// <returns>The fully qualified file path to the object in question for dispensation.</returns>
	public string MapPath(string path)
	{
		return Path.Combine(appPath, path);
	}

	/// <summary>
	/// Determines the physical path to load XML content based on its parameters.
	/// </summary>
	/// <param name="taxType">The taxType of the requested XML.</param>
	/// <param name="taxYear">The taxType year of the request.</param>
	/// <param name="lang">The lang of the request.</param>
	/// <param name="docName">The document name of the request.</param>
	/// <returns>
	/// A fully qualified physical file path for the requested XML content.
	/// </returns>
	public string MapXmlPath(TaxTypeEnum taxType, int taxYear, LanguageEnum lang, string docName)
	{
		if( TaxYear.IsSupported((short)taxYear) == false )
		{
			return null;
		}

		if( docName.Contains(".") == false )
		{
			docName += ".xml";
		}
		if( docName.Contains("/") )
		{
			docName = docName.Replace("/", "\\");
		}
		return docName;
	}

	/// <summary>
	/// Reads resource elements from a pre-defined set of input parameters.
	/// </summary>
	/// <param name="uri">A path or URL to an XML resource.</param>
	/// <param name="cached">true if the reference should be searched in the cache.</param>
	/// <param name="cache">If the resource is not part of the cache, then cache it while reading. Default false.</param>
	/// <param name="encoding">The encoding used to load the file. Default UTF-8.</param>
	/// <returns>The XML content in an <see cref="System.Xml.Linq.XElement"/> container.</returns>
	/// <exception cref="Exception"> thrown when an error occurs while loading or parsing the content.
	/// Content loaded are expected to reside on the file system.
	/// Useful to quickly access a class object. Note that editing the data retrieved should not affect
	/// the cached information. Otherwise set the copy parameter to true.
	/// </exception>
	public XElement XmlElem(string uri, bool cached, bool cache = false, string encoding = "UTF-8")
	{
		XElement toReturn = null;

		if( cached )
		{
			toReturn = GetXmlFromCache(uri);
		}

		if( toReturn != null )
		{
			return toReturn;
		}

		toReturn = GetXmlFromFile(uri, encoding);

		if( cache && (toReturn != null) )
		{
			AddXmlToCache(uri, toReturn);
		}

		return toReturn;
	}

	/// <summary>
	/// Retrieves the specified elements from the cache.
	/// </summary>
	/// <param name="uri">The URI.</param>
	/// <returns><see cref="XElement"/> object, null if the data is not available on the cache.</returns>
	private XElement GetXmlFromCache(string uri, bool copy = true)
	{
		return null;
	}

	/// <summary>
	/// Adds the specified elements to the cache.
	/// </summary>
	/// <param name="uri">The URI.</param>
	/// <param name="xml">The XML.</param>
	private void AddXmlToCache(string uri, XElement xml, bool copy = true)
	{
	}

	/// <summary>
	/// Gets the XML from file.
	/// </summary>
	/// <param name="uri">The URI.</param>
	/// <param name="encoding">The encoding.</param>
	/// <exception cref="Exception"><see cref="XElement"/> is case.</exception>
	/// <returns>The XML in the <see cref="XElement"/> format</returns>
	private XElement GetXmlFromFile(string uri, string encoding)
	{
		uri = this.MapPath(uri);

		if( File.Exists(uri) )
		{
			var xmlString = "";

			using( var sr = new StreamReader(uri, Encoding.GetEncoding(encoding)) )
			{
				xmlString = sr.ReadToEnd();
				sr.Close();
			}

			xmlString = XmlFormatter.CleanXml(xmlString);
			XElement returnXml = null;


			if( uri.EndsWith(".asp") )
			{
				xmlString = xmlString.Substring(xmlString.IndexOf("<HTML"));
				returnXml = new XElement("WIGL");
				returnXml.Value = xmlString;
			}
			else
			{
				returnXml = XElement.Parse(xmlString);
			}

			return returnXml;
		}

		return null;
	}

	/// <summary>
	/// Reads resource elements from a HTTP address.
	/// </summary>
	/// <param name="url">A path or URL to an XML resource.</param>
	/// <param name="cache">If the resource is not part of the cache, then cache it while reading.</param>
	/// <returns>The XML content in an <see cref="XElement"/> container, or null.</returns>
	/// <exception cref="Exception"> thrown when an error occurs while loading or parsing the content.
	/// Note that the content is expected to be XML and will attempt to parse it accordingly.
	/// </exception>
	public XElement XmlWeb(string url, bool cache)
	{
		if( cache )
		{
			XElement xml = GetXmlFromCache(url);
			if( xml != null )
			{
				return xml;
			}
			xml = GetFromWeb(url);
			if( xml == null )
			{
				return null;
			}

			AddXmlToCache(url, xml);
			return xml;
		}

		return GetFromWeb(url);
	}

	/// <summary>Gets from web.
	/// </summary>
	/// <param name="url">The URL.</param>
	/// <returns>XML in the <see cref="XElement"/> format.</returns>
	private XElement GetFromWeb(string url)
	{
		var wClient = new WebClient();
		string str = null;

		try
		{
			str = wClient.DownloadString(url);
		}
		catch
		{
			return null;
		}

		XElement returnXml = null;

		try
		{
			returnXml = XElement.Parse(str);
		}
		catch
		{
			returnXml = new XElement("str", str);
		}

		return returnXml;
	}


}
