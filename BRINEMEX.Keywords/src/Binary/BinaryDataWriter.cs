/*
 * Serializes a tax data tree back into the binary keyword record format as text. Write walks the
 * root's children and uses dynamic dispatch to pick the group or keyword overload by each item's
 * runtime type. A group emits a header record, then its children, then a sentinel. A keyword emits
 * one record and then its children. Every record passes through WriteRecord, and writing stops
 * with false as soon as any nested write returns false.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
    public class BinaryDataWriter : ITaxDataWriter
    {
        private static readonly Encoding _encoding = Encoding.GetEncoding(1252);
        /// <summary>
        /// Separator before the other text: the single character that one byte decodes to under
        /// code page 1252.
        /// </summary>
        private static readonly char ESCSYM = _encoding.GetString(new byte[] { 0xf1 })[0];

        protected const char SEP_NULL = '\0';
        protected const char SEP_SPACE = ' ';

        private const string _DefaultValue = "0";

        public BinaryDataWriter(TextWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException();

            Writer = writer;
        }

        protected TextWriter Writer { get; private set; }

        public bool Write(ITaxDataItem data)
        {
            if (data != null)
            {
                foreach (var item in data.Children)
                {
                    // Casting to dynamic defers overload choice to runtime, so an IGroupData or
                    // IKeywordData child reaches its specific overload rather than this general
                    // one.
                    if (!Write((dynamic)item))
                        return false;
                }
            }

            return true;
        }

        protected bool Write(IGroupData data)
        {
            if (data != null)
            {
                WriteRecord(data.Type.TypeToBinaryHeader(), data.GroupID.ToString());

                foreach (var item in data.Children)
                {
                    if (!Write((dynamic)item))
                        return false;
                }

                WriteRecord(data.Type.TypeToBinarySentinel());
            }

            return true;
        }

        protected bool Write(IKeywordData data)
        {
            if (data != null)
            {
                WriteRecord(data.KeywordID, data.Field1, data.Field2, data.OtherText);

                foreach (var item in data.Children)
                {
                    if (!Write((dynamic)item))
                        return false;
                }
            }

            return true;
        }

        protected void WriteRecord(
            int ID,
            string field1 = null,
            string field2 = null,
            string otherText = null)
        {
            // IDs of zero or less write nothing at all.
            if (ID > 0)
            {
                var value = new StringBuilder();

                value.Append(ID);

                // A field2 without field1 gets "0" in field1's place, so field2 stays in the
                // second position; e.g. ID 100 with only field2 "X" writes "100 0 X" followed by
                // NUL.
                if (field2 != null && field1 == null)
                    field1 = _DefaultValue;

                if (field1 != null)
                {
                    value.Append(SEP_SPACE);
                    value.Append(field1);

                    if (field2 != null)
                    {
                        value.Append(SEP_SPACE);
                        value.Append(field2);
                    }

                    // otherText is written only when a field1 exists, given or defaulted, so text
                    // on a record with neither field is dropped.
                    if (otherText != null)
                    {
                        value.Append(ESCSYM);
                        value.Append(otherText);
                    }
                }

                // Every record ends with a NUL character, including one that carries only its ID.
                value.Append(SEP_NULL);

                Writer.Write(value.ToString());
            }
        }
    }
}
