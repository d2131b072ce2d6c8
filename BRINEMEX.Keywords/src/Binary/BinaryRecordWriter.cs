/*
 * Writes records to a stream in the legacy binary layout. Each record is a 16-bit ID followed by a
 * zero-terminated text: Field1, then optionally a space and Field2, then optionally the escape
 * marker, two spaces and the other text. The method returns the running length it counted.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Text;

namespace BRINEMEX.Keywords.Binary
{
        public class BinaryRecordWriter
        {
                public static int Write(Stream stream, IEnumerable<IBinaryRecord> records)
                {
                        if (stream == null || records == null) { throw new ArgumentNullException(); }
                        var length = 0;
                        // A stream that cannot be written is left untouched and the method returns
                        // 0. The writer is created with leaveOpen true, so the caller's stream
                        // stays open afterwards.
                        if (stream.CanWrite)
                        {
                                using (var writer = new BinaryWriter(stream, BinaryHelper.LegacyDataEncoding, true))
                                {
                                        foreach (var record in records)
                                        {
                                                // Convert.ToInt16 throws OverflowException for IDs
                                                // above 32767.
                                                writer.Write(Convert.ToInt16(record.ID));
                                                length += 2;
                                                string field1 = record.Field1,
                                                           field2 = record.Field2,
                                                           other = record.OtherText;
                                                var builder = new StringBuilder();
                                                if (record.Field2 != null && record.Field1 == null) { field1 = "0"; }
                                                // With no Field1, and no Field2 to force the "0",
                                                // only the terminator is written, so the other text
                                                // is dropped as well.
                                                if (field1 != null)
                                                {
                                                        builder.Append(field1);
                                                        if (field2 != null) { builder.Append(' ').Append(field2); }
                                                        if (other != null) { builder.Append(BinaryHelper.ESCSYM).Append(' ').Append(' ').Append(other); }
                                                }
                                                builder.Append('\0');
                                                var chars = builder.ToString().ToCharArray();
                                                writer.Write(chars);
                                                // Length counts characters, not encoded bytes: ID 5
                                                // with Field1 "12" and Field2 "3" adds 2 for the ID
                                                // plus 4 characters for "12 3" and 1 for the
                                                // terminator, giving 7.
                                                length += chars.Length;
                                        }
                                }
                        }
                        return length;
                }
        }
}
