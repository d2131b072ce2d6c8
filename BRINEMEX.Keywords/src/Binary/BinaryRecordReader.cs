/*
 * Turns a text stream of null-terminated records into IBinaryRecord objects, splitting each
 * record's text according to the keyword dictionary and normalizing the values with a
 * BinaryFieldFormatter. Peek parses at most one record ahead and caches it in _Peeked.
 * MoveToNextRecord promotes that cached record to Current and clears the cache, so calling Peek
 * repeatedly between moves returns the same record. At the end of the stream Peek gives null,
 * which leaves Current null and makes MoveToNextRecord return false.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Text;
using BRINEMEX.Infrastructure.Keywords;

#endregion

namespace BRINEMEX.Keywords.Binary
{
        /// <summary>
        /// Reads null-terminated text records from the stream, allowing one record of lookahead
        /// through Peek.
        /// </summary>
        [DebuggerDisplay("{Current,nq}")]
        internal class BinaryRecordReader : IBinaryRecordReader
        {
                /// <summary>
                /// Both checks share one exception that names no parameter.
                /// </summary>
                public BinaryRecordReader(IKeywordDictionary dictionary, System.IO.TextReader reader)
                {
                        if (dictionary == null || reader == null) { throw new ArgumentNullException(); }
                        KeywordDictionary = dictionary;
                        Reader = reader;
                }

                public IBinaryRecord Current => _Current;

                /// <summary>
                /// Clearing _Peeked after taking it forces the next Peek to read from the stream
                /// again.
                /// </summary>
                public bool MoveToNextRecord()
                {
                        _Current = Peek();
                        _Peeked = null;
                        return _Current != null;
                }

                public IBinaryRecord Peek()
                {
                        // Keeps reading while records are empty or unparsable, so those are
                        // skipped rather than ending the read.
                        while (_Peeked == null && Reader != null && Reader.Peek() != BinaryHelper.EOF)
                        {
                                var record = new StringBuilder();
                                // Each character is peeked before it is consumed, so end of stream
                                // stops the loop cleanly; a final record with no terminating null
                                // is still parsed.
                                for (var c = Reader.Peek(); c != BinaryHelper.EOF; c = Reader.Peek())
                                {
                                        char character = (char)c;
                                        Reader.Read();
                                        // The null character ends a record. Control characters
                                        // inside it are dropped, and the loop reads past it.
                                        if (character == '\0') { break; }
                                        if (!char.IsControl(character)) { record.Append(character); }
                                }
                                // A record made only of control characters ends up empty and is
                                // skipped without being returned.
                                if (record.Length > 0)
                                {
                                        string remainder = null;
                                        string field2 = null;
                                        string other = null;
                                        // The leading text up to the first space is the keyword
                                        // ID; the rest is the value text.
                                        if (int.TryParse(BinaryHelper.DivideString(' ', record.ToString(), out remainder), out int id))
                                        {
                                                // This is reached only when the leading text parses
                                                // as an integer; any other record is discarded, and
                                                // the outer loop tries the next one.
                                                IKeywordDefinition keyword = KeywordDictionary.GetKeyword(id);
                                                if (keyword != null)
                                                {
                                                        // For example, for "120 abc def" the ID part is
                                                        // "120" and the remainder is "abc def"; when the
                                                        // keyword has a second field, this splits it into
                                                        // Field1 "abc" and Field2 "def".
                                                        if (keyword.TypeField2 != null)
                                                        {
                                                                remainder = BinaryHelper.DivideString(' ', remainder, out field2);
                                                                // Other text follows ESCSYM in the last field
                                                                // present.
                                                                if (keyword.OtherTextEnum != null) { field2 = BinaryHelper.DivideString(BinaryHelper.ESCSYM, field2, out other); }
                                                        }
                                                        else if (keyword.OtherTextEnum != null) { remainder = BinaryHelper.DivideString(BinaryHelper.ESCSYM, remainder, out other); }
                                                        // An unknown keyword keeps its raw remainder as
                                                        // Field1, unsplit and unformatted.
                                                        remainder = _Formatter.Format(remainder, keyword.TypeField1);
                                                        // Other text is never formatted, and Field2 is
                                                        // formatted only when the keyword defines a type for
                                                        // it.
                                                        if (keyword.TypeField2 != null) { field2 = _Formatter.Format(field2, keyword.TypeField2.Value); }
                                                }
                                                // The stream gives no note, so a record read here
                                                // carries only the ID, the two fields and the other
                                                // text.
                                                _Peeked = new BinaryRecord(id, remainder, field2, other);
                                        }
                                }
                        }
                        return _Peeked;
                }

                private IBinaryRecord _Current;

                /// <summary>
                /// A non-null value means one record is already buffered, and Peek's loop condition
                /// then stops any further reading.
                /// </summary>
                private IBinaryRecord _Peeked;

                private readonly ITaxDataFieldFormatter _Formatter = new BinaryFieldFormatter();

        #region ~~~~~ PROTECTED PROPERTIES ~~~~~

                public IKeywordDictionary KeywordDictionary { get; private set; }

                /// <summary>
                /// The text reader is only read from here and is never closed.
                /// </summary>
                protected System.IO.TextReader Reader { get; private set; }

        #endregion

                protected string _DebuggerDisplay => $"{Current}";
        }
}
