/*
 * Stream helpers for fixed-length byte reads, encoded strings, struct marshaling, peeking,
 * whole-stream copies and temp files. ReadEncodedString, ReadStructure and PeekBytes each take
 * their bytes through ReadBytes. PeekBytes, FullCopyStreamTo and Rewind set Position directly, so
 * they need a seekable stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using BRINEMEX.Infrastructure;

namespace BRINEMEX.IO.Extensions
{
	public static class StreamExtensions
	{
		public static byte[] ReadBytes(this Stream stream, int numBytes)
		{
			// The result always has numBytes entries, and bytes the stream does not supply stay
			// zero. For example, asking for 10 with 4 left yields 4 data bytes followed by 6
			// zeros.
			byte[] retVal = new byte[numBytes];
			if (stream is object)
			{
				int cursor = 0;
				while (stream.CanRead && cursor < numBytes)
				{
					// Read may return fewer bytes than asked, so the loop keeps filling from
					// cursor until the count is met or Read returns 0 at end of stream.
					int read = stream.Read(retVal, cursor, numBytes - cursor);
					if (read <= 0)
					{
						break;
					}
					cursor += read;
				}
			}
			return retVal;
		}

		public static string ReadEncodedString(this Stream stream, int numBytes, Encoding encoding)
		{
			string retVal = null;
			if (stream != null && encoding != null)
			{
				byte[] bytes = ReadBytes(stream, numBytes);
				retVal = encoding.GetString(bytes);
			}
			return retVal;
		}

		public static void WriteEncodedString(this Stream stream, string s, Encoding encoding)
		{
			if (stream != null && s != null && encoding != null)
			{
				byte[] bytes = encoding.GetBytes(s);
				stream.Write(bytes, 0, bytes.Length);
			}
		}

		public static TStruct ReadStructure<TStruct>(this Stream stream) where TStruct : struct
		{
			if (stream is object && stream.CanRead)
			{
				// The struct's unmanaged size sets how many bytes are read, and a short stream
				// leaves the tail zeroed before marshaling.
				byte[] buffer = ReadBytes(stream, Marshal.SizeOf(typeof(TStruct)));
				// Pinning keeps the garbage collector from moving the buffer while its address is
				// handed to PtrToStructure.
				var pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
				TStruct retVal = (TStruct)Marshal.PtrToStructure(pinnedBuffer.AddrOfPinnedObject(), typeof(TStruct));
				pinnedBuffer.Free();
				return retVal;
			}
			return default(TStruct);
		}

		public static void WriteStructure<TStruct>(this Stream stream, TStruct data) where TStruct : struct
		{
			if (stream != null && stream.CanWrite)
			{
				int structSize = Marshal.SizeOf(data);
				byte[] buffer = new byte[structSize];
				System.IntPtr ptrStruct = Marshal.AllocHGlobal(structSize);
				// Passing false here, since the new, uninitialized native block holds no old
				// contents to release.
				Marshal.StructureToPtr(data, ptrStruct, false);
				Marshal.Copy(ptrStruct, buffer, 0, structSize);
				stream.Write(buffer, 0, structSize);
				Marshal.FreeHGlobal(ptrStruct);
			}
		}

		public static byte[] PeekBytes(this Stream stream, int numBytes = 10)
		{
			List<byte> retVal = new List<byte>();
			if (stream is object && stream.CanRead)
			{
				// The start position is restored after reading, so the next read sees the peeked
				// bytes again.
				long startPosition = stream.Position;
				retVal.AddRange(ReadBytes(stream, numBytes));
				stream.Position = startPosition;
			}
			return retVal.ToArray();
		}

		public static void FullCopyStreamTo(this Stream stream, Stream destination)
		{
			if (stream != null && destination != null)
			{
				// Copies from offset 0 whatever the current position is, then puts the position
				// back.
				long startPosition = stream.Position;
				stream.Position = 0;
				stream.CopyTo(destination);
				stream.Position = startPosition;
			}
		}

		public static void Rewind(this Stream stream)
		{
			if (stream != null)
			{
				stream.Position = 0L;
			}
		}

		/// <summary>
		/// Writes a stream to disk in the temp area that is listed in the ConfigValues, and returns the path
		/// </summary>
		/// <param name="stream">The Stream to be written.</param>
		/// <returns>Returns the path to which the physical file was written</returns>
		public static string WriteToTempFile(this Stream stream)
		{
			// GetRandomFileName gives a fresh name, and CreateNew throws rather than overwrite a
			// file that already exists.
			var retVal = Path.Combine(ConfigValues.Instance.TempPath, Path.GetRandomFileName());
			using (var fileStream = new FileStream(retVal, FileMode.CreateNew, FileAccess.Write, FileShare.None))
			{
				stream.FullCopyStreamTo(fileStream);
			}
			return retVal;
		}
	}
}
