/*
 * Opens a binary file read-only, reads a fixed-layout header at construction, and offers
 * little-endian and marshalled reads from the current stream position. MoveToSection uses the
 * header's offset table to set the position, and the Read helpers then consume bytes in sequence
 * from there, so callers seek before reading a section. Every fixed-size read goes through
 * ReadBytes, which throws on a truncated file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.Binary;

namespace BRINEMEX.Keywords.KLinq.Internals
{
  internal class CSysFile : FileStream
  {
    public CSysFile( string path ) : base( path, FileMode.Open, FileAccess.Read )
    {
      // The header is read first because the stream starts at position zero, and every later seek
      // depends on its offset table.
      _SystemFileHeader = this.ReadStructure<SystemFileHeader>();
    }

    /// <summary>
    /// Reopens the same path as a separate stream with its own position, re-reading the header.
    /// </summary>
    public CSysFile( CSysFile sysFile ) : this( sysFile.Name )
    {
    }

    internal SystemFileHeader Header { get { return _SystemFileHeader; } }

    #region Helper Methods

    /// <summary>
    /// Only ids from 1 to MAX_SYS_FILE_SECTIONS minus 1 move the position; zero, negative or
    /// too-large ids leave it where it is, and the current position is returned either way.
    /// </summary>
    internal long MoveToSection( int sectionID )
    {
      if ( sectionID > 0 && sectionID < CSysFileSections.MAX_SYS_FILE_SECTIONS )
        Position = Header.SectionOffset[ sectionID ];
      return Position;
    }

    internal TStruct ReadStructure<TStruct>()
    {
      var bytes = ReadBytes( Marshal.SizeOf( typeof( TStruct ) ) );
      return MarshalTheBytes<TStruct>( bytes );
    }

    /// <summary>
    /// Loops because Read can return fewer bytes than asked; a zero count means end of file, so a
    /// short read throws EndOfStreamException rather than returning a part-filled buffer.
    /// </summary>
    internal byte[] ReadBytes( int numBytes )
    {
      var bytesRead = 0;
      var buffer = new byte[numBytes];

      while ( bytesRead < numBytes )
      {
        var count = Read( buffer, bytesRead, numBytes - bytesRead );
        if ( count == 0 )
          throw new EndOfStreamException();
        bytesRead += count;
      }

      return buffer;
    }

    internal string ReadFixedString( int numBytes )
    {
      var bytes = ReadBytes( numBytes );
      return BinaryHelper.LegacyVREncoding.GetString( bytes );
    }

    /// <summary>
    /// Stops at the first zero byte or at end of file, where ReadByte returns -1; the terminator is
    /// consumed but not kept, so a following call that starts on another padding null returns an
    /// empty string.
    /// </summary>
    internal string ReadString()
    {
      // caps strings are padded with any number of trailing nulls. 
      
      var bytes = new List<byte>();
      for ( var byteVal = ReadByte(); CanRead && byteVal > 0; byteVal = ReadByte() )
        bytes.Add( ( byte ) byteVal );

      return BinaryHelper.LegacyVREncoding.GetString( bytes.ToArray() );
    }

    /// <summary>
    /// Little-endian: bytes 01 02 00 00 give 513, and a set high bit in the last byte makes the
    /// result negative.
    /// </summary>
    internal int ReadUInt()
    {
      var bytes = ReadBytes( 4 );

      return bytes[ 0 ] | ( bytes[ 1 ] << 8 ) | ( bytes[ 2 ] << 16 ) | ( bytes[ 3 ] << 24 );
    }

    internal int ReadShort()
    {
      var bytes = ReadBytes( 2 );

      return ( bytes[ 0 ] | ( bytes[ 1 ] << 8 ) );
    }

    internal int ReadUShort()
    {
      var bytes = ReadBytes( 2 );

      return ( ushort ) ( bytes[ 0 ] | ( bytes[ 1 ] << 8 ) );
    }

    /// <summary>
    /// The array is pinned so its address stays fixed while PtrToStructure copies the bytes into a
    /// new TStruct according to its marshalling layout.
    /// </summary>
    internal TStruct MarshalTheBytes<TStruct>( byte[] bytes )
    {
      if ( bytes == null )
        throw new System.ArgumentNullException();

      var handle = GCHandle.Alloc( bytes, GCHandleType.Pinned );
      var result = ( TStruct ) Marshal.PtrToStructure( handle.AddrOfPinnedObject(), typeof( TStruct ) );
      handle.Free();

      return result;
    }

    #endregion // Helper Methods

    #region Classes n' Structs

    /// <summary>
    /// Layout read by the constructor: tag, version, a reserved word, and one offset per section id
    /// for MoveToSection.
    /// </summary>
    public struct SystemFileHeader
    {
      [MarshalAs( UnmanagedType.ByValArray, SizeConst = 4 )]
      public char[] Tag;
      public int Version;
      public int Reserved;
      [MarshalAs( UnmanagedType.ByValArray, SizeConst = 1001 )]
      public uint[] SectionOffset;
    };

    public struct KwSectHeader
    {
      public uint cbStructLen;
      public int KwSectVer;
      public int TxvrStartYear;
      public int nLines;
      public int cbKeywordLen;
    };

    #endregion Classes n' Structs

    #region Class Fields

    private readonly SystemFileHeader _SystemFileHeader;

    #endregion // Fields
  }
}
