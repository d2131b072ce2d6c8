using System;
using System.IO;

namespace BRINEMEX.Utilities.Tools;

/// <summary>
/// Provides a <see cref="MemoryStream"/> like mechanism for rewinding or repositioning
/// an existing stream in order to get the object data from a specific place in the stream.
/// </summary>
public class StreamBookmark
            : IDisposable
{
	public StreamBookmark(Stream sourceStream, long? jumpTo = null)
	{
		UnderlyingStream = sourceStream;
		SavedPosition = sourceStream != null && sourceStream.CanSeek ? sourceStream.Position : long.MinValue;
		if( sourceStream != null && sourceStream.CanSeek && jumpTo.HasValue )
			sourceStream.Position = jumpTo.Value;
	}
	
	public static StreamBookmark Rewind(Stream sourceStream)
	{
		return new StreamBookmark(sourceStream, 0);
	}

	public long SavedPosition { get; private set; }
	protected Stream UnderlyingStream { get; private set; }

	public void Dispose()
	{
		if( UnderlyingStream?.CanSeek ?? false )
			UnderlyingStream.Position = SavedPosition;
	}

}
