using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Utilities.Tools;

namespace Modules.T1.Conversions.FENVALIN
{
	/// <summary>
	/// Provides a FENVALIN document as a file provider. A prototype instance loads streams and yields
	/// new, populated instances bound to a user.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("{SourceIdentifier,nq}")]
	public class FENVALINFileProvider : BaseFileProviderEx
	{
		private readonly IFileProviderEx _FailureLoader;

		/// <summary>
		///		The root element name of GP file.
		/// </summary>
		internal const string GPRootName = "ObtenirDonneesFiscalesCitoyenGPResponse";

		/// <summary>
		///		The root element name of PRO file.
		/// </summary>
		internal const string PRORootName = "ObtenirDonneesFiscalesCitoyenResponse";

		/// <summary>
		///		The root element name of "préparateur" file.
		/// </summary>
		internal const string PreparateurRootName = "ObtenirDonneesFiscalesCitoyenPrepResponse";

		private const string XmlDeclarationPattern = @"<\?xml.*?>";

		/// <summary>
		///		Initializes a new instance of FENVALINFileProvider with the specified name.
		/// </summary>
		protected FENVALINFileProvider(string name) : base(name)
		{
			TaxType = TaxTypeEnum.T1;
			UnderlyingStreamEncoding = BinaryHelper.LegacyDataEncoding;
			// Inputs that are not XML at all are passed to this loader so it can produce an error
			// document.
			_FailureLoader = FENVALINExceptionMessage.CreatePrototype(name);
		}

		/// <summary>
		///		Initializes a new instance of FENVALINFileProvider with the properties of specified BaseFileProviderEx.
		/// </summary>
		protected FENVALINFileProvider(FENVALINFileProvider other, Guid userID) : base(other, userID)
		{ }

		/// <summary>
		/// The returned prototype holds no stream. Each successful load returns a separate
		/// instance.
		/// </summary>
		public static FENVALINFileProvider CreatePrototype(string name)
			=> new FENVALINFileProvider(name);

		internal string RootName
			=> FullRootName?.LocalName;

		public XName FullRootName { get; private set; }
		internal XDocument Document { get; set; }

		/// <summary>
		///		Load the whole content of FENVALIN document.
		/// </summary>
		/// <param name="userID">The caller identifier.</param>
		/// <param name="filePath">The full path to FENVALIN document.</param>
		/// <param name="spwd">Not support.</param>
		/// <remarks>Exception not thrown</remarks>
		public override IFileProviderEx LoadFile(Guid userID, string filePath, SecureString spwd = null)
		{
			// A prototype may load only once it holds no stream. A loaded instance cannot be
			// reused as a loader.
			if (UnderlyingStream != null)
				throw new InvalidOperationException();

			IFileProviderEx result = null;
			MemoryStream memstream = null;
			if (TryLoadFileIntoMemory(filePath, out memstream))
			{
				result = LoadFromStream(userID, memstream, spwd);

				// The memory stream is kept alive only when a provider took ownership of it as
				// UnderlyingStream.
				if (result == null && memstream != null)
				{
					memstream.Dispose();
					memstream = null;
				}
			}

			return result;
		}

		/// <summary>
		///		Load the whole content of FENVALIN stream.
		/// </summary>
		/// <param name="userID">The caller identifier.</param>
		/// <param name="sourceStream">The document stream.</param>
		/// <param name="spwd">Not support.</param>
		/// <remarks>Exception not thrown</remarks>
		public override IFileProviderEx LoadFromStream(Guid userID, Stream sourceStream, SecureString spwd = null)
		{
			if (UnderlyingStream != null)
				throw new InvalidOperationException();

			var acceptable = true;
			IFileProviderEx result = null;
			if (sourceStream != null)
			{
				try
				{
					// Rewinding restores the caller's stream position, so the stream stays
					// readable for the failure loader or the new provider.
					using (StreamBookmark.Rewind(sourceStream))
					{
						var document = LoadSource(sourceStream);
						var rootNames = FENVALINSpec.SupportedRootNames.ToArray();

						// The root is matched by local name anywhere in the tree, because it can
						// sit below an envelope. The tax year then comes only from that element's
						// namespace.
						var rootElement = document.Descendants().FirstOrDefault(x => rootNames.Contains(x.Name.LocalName));
						var year = FENVALINSpec.GetYear(rootElement.Name.NamespaceName);
						// An unknown namespace gives a null year and a null result, without an
						// error-document fallback.
						if (year != null)
						{
							result =
								new FENVALINFileProvider(this, userID)
								{
									TaxYear = year.Value,
									UnderlyingStream = sourceStream,
									FullRootName = rootElement.Name,
									Document = document
								};
						}
					} // using
				} // try
				catch(XmlException xmlException)
					when (xmlException.LineNumber == 1 && xmlException.LinePosition == 1)
				{
					acceptable = false;
				}
				catch (Exception)
				{
					/* exception ignores. */
				}

				if (result == null && !acceptable)
				{
					// Called only for input that is not XML. It receives the same stream, which
					// the rewinding bookmark has restored.
					result = _FailureLoader?.LoadFromStream(userID, sourceStream, spwd);
				}			
			}

			return result;
		}//LoadFromStream

		/// <summary>
		/// Reads text with byte-order-mark detection and drops any leading bytes before the first
		/// '&lt;'. For example, "junk&lt;a/&gt;" parses as "&lt;a/&gt;".
		/// </summary>
		private static XDocument LoadSource(Stream sourceStream)
		{
			XDocument document = null;

			using (StreamBookmark.Rewind(sourceStream))
			using (var memstream = new MemoryStream())
			{
				sourceStream.CopyTo(memstream);
				memstream.Position = 0;

				using (var streamReader = new StreamReader(memstream, detectEncodingFromByteOrderMarks: true))
				{
					var source = streamReader.ReadToEnd();
					var start = source.IndexOf('<');
					if (start == -1)
						throw new XmlException("Not XML", null, 1, 1);
					if (start > 0)
						source = source.Substring(start);

					// Keeps the declaration only when it now starts the text, and removes any
					// later ones that would make XDocument.Parse fail.
					source = XmlDeclarationRegex.Replace(source, match => match.Index == 0 ? match.Value : string.Empty);
					document = XDocument.Parse(source, LoadOptions.SetBaseUri | LoadOptions.SetLineInfo);
				} // using
			} // using

			return document;
		}

		private static readonly Regex XmlDeclarationRegex = new Regex(@"<\?xml.*?>", RegexOptions.None, Configure.RegexTimeout);

	}//FENVALINFileProvider
}
