using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions
{
	/// <summary>
	/// Defines an unknown <see cref="IFileProvider"/> instance with an associated stream.
	/// </summary>
	[DebuggerDisplay( "{_DebuggerDisplay,nq}" )]
	public class UnknownFileProvider : IFileProviderEx
	{
		#region Init

		/// <summary>
		/// Unknown File Provider.
		/// </summary>
		public UnknownFileProvider()
		{
		}

		/// <summary>
		/// Provides a File Provider with an unknown <see cref="TaxType"/> and <see cref="TaxYear"/>.
		/// </summary>
		public UnknownFileProvider( string name )
		{
			// The name becomes SourceIdentifier; the parameterless constructor leaves it null, so
			// the debugger text falls back to the type name.
			SourceIdentifier = name;
		}

		#endregion

		#region IFileProvider

		/// <summary>
		/// Identifies the User this <see cref="IFileProvider"/> belongs to if loaded.
		/// </summary>
		public Guid UserID { get; } = Guid.Empty;

		/// <summary>
		/// Uniquely identifies the underlying file loaded by this <see cref="IFileProvider"/>.
		/// </summary>
		public Guid ID { get; } = Guid.NewGuid();

		/// <summary>
		/// Identifies the underlying source for this <see cref="IFileProvider"/>.
		/// </summary>
		public string SourceIdentifier { get; private set; }

		/// <summary>
		/// Provides the default encoding of the underlying stream.
		/// </summary>
		public Encoding UnderlyingStreamEncoding { get; } = Encoding.UTF8;

		/// <summary>
		/// Always returns the default <see cref="TaxTypeEnum"/>.
		/// </summary>
		public TaxTypeEnum TaxType { get; }

		/// <summary>
		/// Always returns <code>0</code>.
		/// </summary>
		public short TaxYear { get; }

		/// <summary>
		/// Loads a file of any tax type and tax year into an <see cref="IFileProviderEx"/>
		/// </summary>
		public IFileProviderEx LoadFile( Guid userID, string filePath, SecureString spwd = null )
		{
			// Stays null when the path does not exist, so a missing file yields null rather than
			// an exception.
			IFileProviderEx brinemex = null;

			if ( File.Exists( filePath ) )
			{
				// The stream is disposed here, so LoadFromStream must finish reading before
				// returning.
				using ( var stream = File.OpenRead( filePath ) )
				{
					brinemex = LoadFromStream( userID, stream, spwd );
				}
			}

			return brinemex;
		}

		/// <summary>
		/// Processes an unknown stream into an <see cref="IFileProviderEx"/>.
		/// </summary>
		public IFileProviderEx LoadFromStream( Guid userID, Stream sourceStream, SecureString spwd = null )
		{
			// A null stream is not an error; it simply yields null.
			if ( sourceStream != null )
			{
				//read the first 4 characters of the file into bytes.
				var buffer = new byte[4];
				// The return count is ignored, so with fewer than four bytes the rest stay zero
				// and match neither signature.
				sourceStream.Read( buffer, 0, 4 );

				//[M,Z] == EXE.
				if ( buffer[0] == 0x4D && buffer[1] == 0x5A )
				{
					//must be an executable.
					throw new ConversionException( ConversionErrorCode.ExecutableFile );
				}

				//[%, P, D, F] == PDF.
				if ( Encoding.ASCII.GetString( buffer ) == "%PDF" )
				{
					//must be a pdf.
					throw new ConversionException( ConversionErrorCode.ExecutableFile, new ConversionException( ConversionErrorCode.Obfuscated ) );
				}
			}

			// Even a stream that passes both checks is never loaded; the result is always null.
			return null;
		}

		/// <summary>
		/// Gets the underlying stream from the provider.
		/// </summary>
		public Stream UnderlyingStream { get; }

		#endregion

		#region Debug

		/// <summary>
		/// Hidden from the debugger's member list because the DebuggerDisplay attribute already
		/// shows it.
		/// </summary>
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		private string _DebuggerDisplay => SourceIdentifier ?? "UnknownFileProvider";

		#endregion

		#region Dispose

		public void Dispose()
		{
		}

		#endregion

	}

} //Conversions
