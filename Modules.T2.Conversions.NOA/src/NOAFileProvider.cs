/*
 * Reads a notice of assessment XML stream into memory and parses it. When a Correspondence
 * element's namespace maps to a tax year, it builds a new provider from this prototype, holding
 * that year, the source stream and a document with that element. Decoding tries strict UTF-8 first
 * and falls back to Windows-1252. Before parsing, it escapes the ampersand in two known terms and
 * adds an XML declaration when the text has none. Any failure while loading yields a null provider
 * instead of an exception.
 */
using System;
using System.IO;
using System.Security;
using System.Xml.Linq;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Utilities.Tools;
using System.Xml;
using System.Xml.XPath;

namespace Modules.T2.Conversions.NOA
{
	public class NOAFileProvider : BRINEMEX.IO.Conversions.BaseFileProviderEx
	{
		private const string DefaultXmlVersion = "1.0";
		private const string DefaultXmlEncodingName = "Windows-1252";
		/// <summary>
		/// A null standalone value leaves the standalone attribute out of the generated
		/// declaration.
		/// </summary>
		private const string DefaultXmlStandaloneDocumentValue = null;

		protected NOAFileProvider(string name) : base(name)
		{
			TaxType = BRINEMEX.Infrastructure.Enums.TaxTypeEnum.CorporationTax;
		}

		/// <summary>
		/// LoadFromStream uses this to build a loaded provider, for the given user, from the
		/// prototype.
		/// </summary>
		protected NOAFileProvider(BRINEMEX.IO.Conversions.BaseFileProviderEx other, Guid userID) : base(other, userID)
		{
		}

		public static NOAFileProvider CreatePrototype(string name) => new NOAFileProvider(name);

		public string RootNamespace { get; private set; }

		internal XDocument Document { get; private set; }

		public override IFileProviderEx LoadFile(Guid userID, string filePath, SecureString spwd = null)
		{
			IFileProviderEx provider = null;

			if (TryLoadFileIntoMemory(filePath, out var stream))
			{
				try
				{
					provider = LoadFromStream(userID, stream, spwd);
				}
				catch (Exception)
				{
					provider = null;
				}
				finally
				{
					// The stream is disposed only when loading failed; on success the new provider
					// holds it as its underlying stream.
					if (provider == null)
					{
						stream?.Dispose();
					}
				}
			}

			return provider;
		}

		public override IFileProviderEx LoadFromStream(Guid userID, Stream sourceStream, SecureString spwd = default(SecureString))
		{
			IFileProviderEx provider = null;

			if (sourceStream != null)
			{
				try {
					using (StreamBookmark.Rewind(sourceStream))
					{
						XDocument document = ReadDocument(sourceStream);

						using (XmlReader reader = document.CreateReader())
						{
							XmlNamespaceManager ns = Spec.CreateNamespaceManager(reader.NameTable);

							foreach (var element in document.XPathSelectElements("//*[local-name()='Correspondence']", ns))
							{
								// Only the first Correspondence element whose namespace maps to a
								// year is used; later matches are skipped.
								if (provider != null)
								{
									break;
								}

								string namespaceName = element.Name.NamespaceName;
								// A null year means the namespace is not one the spec maps, and
								// the element is passed over.
								short? taxYear = Spec.LookupPrefix(ns, namespaceName);

								if (taxYear.HasValue)
								{
									// copy resources from original
									provider = new NOAFileProvider(this, userID)
									{
										TaxYear = taxYear.Value,
										UnderlyingStream = sourceStream,
										RootNamespace = namespaceName,
										Document = new XDocument(element)
									};
								}
							}
						}
					}
				}
				catch (Exception)
				{
					 // Parse errors and lookup errors both end as null, so the caller sees the
					 // stream as not a notice.
					 provider = null;
				}
			}

			return provider;
		}

		public static XDocument LoadDocument(string filePath)
			=> Parse(File.ReadAllText(filePath));

		public static XDocument Parse(string source)
		{
			XDocument document = null;

			// Null or empty text gives a null document instead of a parse exception.
			if (!string.IsNullOrEmpty(source))
			{

				// The replacements escape the bare ampersand in these two terms, which
				// XDocument.Parse would otherwise reject.
				document = XDocument.Parse(InsertDeclarationIfMissing(source
					.Replace("SR&ED", "SR&amp;ED")
					.Replace("RS&DE", "RS&amp;DE")));
			}

			return document;
		}

		public static XDocument ReadDocument(Stream sourceStream)
		{
			XDocument document = null;

			using (StreamBookmark.Rewind(sourceStream))
			{
				using (var memoryStream = new MemoryStream())
				{
					sourceStream.CopyTo(memoryStream);

					// Sets the copy back to its start so the reader begins at the first byte; the
					// fallback's ToArray reads the whole buffer whatever the position.
					memoryStream.Position = 0;

					// Reads as UTF-8, or as a byte-order mark says; bytes that are not valid UTF-8 are
					// read with the declared Windows-1252 encoding.
					string text;
					try
					{
						using (var streamReader = new StreamReader(memoryStream, new System.Text.UTF8Encoding(false, true), true))
						{
							text = streamReader.ReadToEnd();
						}
					}
					catch (System.Text.DecoderFallbackException)
					{
						text = System.Text.Encoding.GetEncoding(DefaultXmlEncodingName).GetString(memoryStream.ToArray());
					}
					document = Parse(text);
				}
			}

			return document;
		}

		private static string InsertDeclarationIfMissing(string source)
		{
			string prefix = null;

			// Text that does not begin with "<?xml" gets a version 1.0, Windows-1252 declaration
			// in front; otherwise the null prefix adds nothing.
			if (!string.IsNullOrEmpty(source) && !source.StartsWith("<?xml"))
			{
				prefix = GetDefaultXmlDeclaration().ToString();
			}

			return prefix + source;
		}

		private static XDeclaration GetDefaultXmlDeclaration()
			=> new XDeclaration(DefaultXmlVersion, DefaultXmlEncodingName, DefaultXmlStandaloneDocumentValue);
	}
}
