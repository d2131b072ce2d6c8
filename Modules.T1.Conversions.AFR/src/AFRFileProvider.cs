/*
 * Recognises a file as AFR input by parsing it as XML and deriving a tax year from the namespace
 * of its IndividualTaxpayerIdentifier element. An unloaded prototype made by CreatePrototype does
 * the probing. On success, LoadFromStream returns a new provider that copies the prototype, takes
 * ownership of the stream and keeps the parsed XDocument for the importer. A provider that already
 * holds a stream refuses to load again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Xml.Linq;
using System.Xml.XPath;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Utilities.Tools;

using static BRINEMEX.IO.MappingCore;

namespace Modules.T1.Conversions.AFR
{
	[DebuggerDisplay("{SourceIdentifier,nq}")]
	public class AFRFileProvider : BaseFileProviderEx
	{
		internal XDocument Document { get; private set; }

		protected AFRFileProvider(string name)
			: base(name)
		{
			this.TaxType = TaxTypeEnum.T1;
			this.UnderlyingStreamEncoding = BinaryHelper.LegacyDataEncoding;
		}

		protected AFRFileProvider(AFRFileProvider other, Guid userID)
			: base(other, userID)
		{
			;
		}

		public static AFRFileProvider CreatePrototype(string name)
		{
			return new AFRFileProvider(name);
		}

		public override IFileProviderEx LoadFile(Guid userID, string filePath, SecureString spwd = null)
		{
			if (this.UnderlyingStream != null)
				throw new InvalidOperationException();

			IFileProviderEx result = null;

			// A successful load hands this memory stream to the new provider as its
			// UnderlyingStream, so it is disposed here only when nothing took it.
			if (this.TryLoadFileIntoMemory(filePath, out MemoryStream fileContentsMemoryStream))
			{
				result = this.LoadFromStream(userID, fileContentsMemoryStream, spwd);

				// If the stream was ultimately unused, then release held memory
				if (result == null && fileContentsMemoryStream != null)
				{
					fileContentsMemoryStream.Dispose();
					fileContentsMemoryStream = null;
				}
			}

			return result;
		}

		public override IFileProviderEx LoadFromStream(Guid userID, Stream sourceStream, SecureString spwd = null)
		{
			if (this.UnderlyingStream != null)
				throw new InvalidOperationException();

			AFRFileProvider result = null;

			if (sourceStream != null)
			{
				try
				{
					// Parsing runs inside the StreamBookmark scope, so that scope is disposed
					// before the stream is stored on the new provider.
					using (StreamBookmark.Rewind(sourceStream))
					{
						var doc = LoadDocument(sourceStream);
						// local-name() matches the element whatever its namespace prefix; the year
						// comes from the namespace URI of the first match in document order.
						var year = AFRSpec.GetYear(doc.XPathEvaluate("namespace-uri(//*[local-name()='IndividualTaxpayerIdentifier'])").ConvertToString());

						// Without a recognised year the file is not treated as AFR, and null is
						// returned.
						if (year.HasValue)
						{
							result = new AFRFileProvider(this, userID)
							{
								TaxYear = year.Value,
								UnderlyingStream = sourceStream,
								Document = doc
							};
						}
					}
				}
				catch (Exception)
				{
				}
			}

			return result;
		}
	}
}
