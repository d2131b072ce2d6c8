/*
 * Builds a binary keyword dictionary file in memory and writes it to disk. It starts with a fixed
 * header and a table of 1001 zeroed uint offset slots. It then writes each section in turn and
 * records where each one starts in a map keyed by section number. Finally it seeks back and writes
 * each recorded position into that section's slot. Names and texts are encoded with code page 850
 * into fixed-size, zero-padded fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Program.Tests.Keywords
{
    /// <summary>
    /// Writes a small keyword dictionary system file (dt{mode}w1_{yy}.dt{E|F}) in the layout
    /// KDictionary reads: a header of section offsets, the keyword section, the enum sets, items
    /// and texts, an empty section index and empty help sections.
    /// </summary>
    internal static class DictionaryFile
    {
        internal sealed class Keyword
        {
            /// <summary>
            /// Type1 and Type2 are stored as the keyword record's two type fields. EnumSet 0 means
            /// no enum set.
            /// </summary>
            public short Id; public string Name; public byte Group; public int Type1; public int Type2; public ushort EnumSet;
        }

        /// <summary>Enum set 1: option 1 "Ontario", option 2 "Other" (the other-text option).</summary>
        internal static string Write(string directory, string fileName, params Keyword[] keywords)
        {
            var enc = Encoding.GetEncoding(850);
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            var offsets = new Dictionary<int, long>();
            // The magic bytes and two ints take 12 bytes, which is why slot k of the offset table
            // sits at 12 + 4k.
            w.Write(enc.GetBytes("DTSY")); w.Write(1); w.Write(0);
            // Sections that are never written keep a zero offset.
            for (var i = 0; i < 1001; i++) w.Write(0u);

            // With three keywords, lines is 4, and every per-line table below is sized for 4
            // entries.
            var lines = keywords.Length + 1; // record 0 is a placeholder
            offsets[1] = ms.Position;
            w.Write(20u); w.Write(1); w.Write(20); w.Write(lines); w.Write(19);
            w.Write(new byte[18]);
            foreach (var k in keywords)
            {
                // Each keyword record is the id, a zero, the enum set, a zero, the group byte and
                // five zero bytes, followed by the two type words.
                w.Write(k.Id); w.Write((ushort)0); w.Write(k.EnumSet); w.Write((ushort)0);
                w.Write(k.Group); w.Write((byte)0); w.Write((byte)0); w.Write((byte)0); w.Write((byte)0); w.Write((byte)0);
                // Type1 goes into the high byte and Type2 into the low word. For example, Type1 4
                // is written as 0x0400.
                w.Write((ushort)(k.Type1 << 8)); w.Write((ushort)k.Type2);
            }
            w.Write(new byte[2 * lines]);
            w.Write((byte)0); w.Write(new byte[18]);      // one (unused) limit entry
            w.Write((short)0); w.Write((short)0);           // super subset, super jurisdiction
            w.Write(new byte[2 * lines]);
            // These zeroed 19 bytes are the name of placeholder record 0.
            w.Write(new byte[19]);
            // Names are zero-padded to 19 bytes. CopyTo throws if an encoded name is longer than
            // 19 bytes.
            foreach (var k in keywords) { var id = new byte[19]; enc.GetBytes(k.Name).CopyTo(id, 0); w.Write(id); }
            w.Write((short)0); w.Write((short)0);           // no sub-groups, no domains

            offsets[6] = ms.Position;
            w.Write((ushort)2); w.Write((ushort)2); w.Write(0u);
            w.Write(new byte[8]);
            w.Write((ushort)0); w.Write((ushort)2); w.Write((ushort)10); w.Write((ushort)2);
            offsets[7] = ms.Position;
            // Writes the two option records of enum set 1, the first with 0 and the second with 1
            // as its stored index.
            for (ushort h = 1; h <= 2; h++)
            {
                w.Write((uint)h); w.Write((byte)0); w.Write((byte)0); w.Write((ushort)(h - 1));
                w.Write((byte)(h == 1 ? 8 : 6)); w.Write((byte)0); w.Write((ushort)0); w.Write((ushort)0); w.Write(0u); w.Write(0u);
            }
            w.Write((ushort)0);
            offsets[8] = ms.Position;
            // The option texts use 16-byte zero-padded slots in option order, so a longer text
            // makes CopyTo throw.
            foreach (var text in new[] { "Ontario", "Other" }) { var b = new byte[16]; enc.GetBytes(text).CopyTo(b, 0); w.Write(b); }

            offsets[26] = ms.Position; w.Write((short)0); w.Write((short)0);
            offsets[17] = ms.Position; w.Write((byte)0);
            offsets[18] = ms.Position; w.Write(new byte[4 * lines]);
            offsets[12] = ms.Position; w.Write(new byte[6 * lines]);
            // Section 11 starts at the end of the data, so it is empty.
            offsets[11] = ms.Position;

            // This backpatches the header. For example, section 1's position goes into the slot at
            // byte 16. Positions are narrowed to uint.
            foreach (var o in offsets) { ms.Position = 12 + 4 * o.Key; w.Write((uint)o.Value); }
            var path = Path.Combine(directory, fileName);
            File.WriteAllBytes(path, ms.ToArray());
            return path;
        }
    }
}
