/*
 * Detects extract files by their disk header and produces a provider that holds the stream for
 * DTExtractImporter to parse. A prototype from CreatePrototype does the probing. LoadFile and
 * LoadFromStream return a new provider built from the prototype and a user ID, or null when the
 * header is rejected. A provider that already holds a stream refuses to load another.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.DTExtract;
using BRINEMEX.IO.Extensions;

// ReSharper disable once CheckNamespace
namespace BRINEMEX.IO.Conversions.DTExtract
{
	[DebuggerDisplay("{SourceIdentifier,nq}")]
	public class DTExtractFileProvider : BaseFileProviderEx
	{
		protected DTExtractFileProvider(string name)
			: base(name)
		{
            // The importer passes UnderlyingStreamEncoding to its BinaryReader, so record text is
            // decoded with this encoding.
            UnderlyingStreamEncoding = System.Text.Encoding.GetEncoding(850);
		}

		protected DTExtractFileProvider(DTExtractFileProvider other, Guid userID)
			: base(other, userID)
		{ }

		public static new DTExtractFileProvider CreatePrototype(string name)
		{
			return new DTExtractFileProvider(name);
		}

		public override IFileProviderEx LoadFile(Guid userID, string filePath, SecureString spwd = null)
		{
			if (UnderlyingStream != null)
			{
				throw new InvalidOperationException();
			}

			IFileProviderEx result = null;

			MemoryStream fileStream = null;

			// When LoadFromStream rejects the data, the in-memory copy is disposed here. On
			// success, the returned provider keeps it as UnderlyingStream.
			if (TryLoadFileIntoMemory(filePath, out fileStream))
			{
				result = LoadFromStream(userID, fileStream, spwd);

				if ((result == null)
					&& (fileStream != null))
				{
					fileStream.Dispose();

					fileStream = null;
				}
			}

			return result;
		}

		public override IFileProviderEx LoadFromStream(Guid userID, Stream sourceStream, SecureString spwd = null)
		{
			if (UnderlyingStream != null)
			{
				throw new InvalidOperationException();
			}

			IFileProviderEx result = null;

			if (sourceStream != null)
			{
				try
				{
					// Reading the header advances the stream, which is why it is rewound before
					// the stream is handed to the new provider, whose importer reads the header
					// again from the start.
					var diskHeader = sourceStream.ReadStructure<DiskHeaderType>();

					var taxType = Utils.FromSignature(diskHeader.Signature);

					var extractType = diskHeader.shortPtr;

					// Only a shortPtr from 1 to 19 is accepted. Any exception while reading or
					// mapping the header leaves result null, so the stream is treated as not being
					// this format.
					if (extractType > 0 && extractType < 20)
					{
						sourceStream.Rewind();

						result =
							new DTExtractFileProvider(this, userID)
							{
								SourceIdentifier = (this.SourceIdentifier + taxType.ToString()) ,
								TaxType = taxType ,
								UnderlyingStream = sourceStream
							};
					}
				}
				catch (Exception)
				{ }
			}

			return result;
		}
	}
}
