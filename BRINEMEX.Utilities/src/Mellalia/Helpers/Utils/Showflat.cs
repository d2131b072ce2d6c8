/*
 * Turns a binary print queue, or a separate keyword queue, into a readable text listing in a file
 * so generated output can be checked by eye. ShowPrintQueue skips a fixed-size header and then
 * walks the array one verb byte at a time. Each verb decides how many operand bytes follow it and
 * what line is written for it. ShowKeywords walks 16-bit tokens, each followed by a
 * null-terminated string. Both methods share one running position, so each case must consume
 * exactly its own bytes or every later record is misread; multi-byte values use BitConverter, so
 * byte order follows the running machine.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;

namespace Mellalia.Helpers.Utils
{
    /// <summary>
    /// Utilities for showing Generated Print Output.
    /// </summary>
    public static class Showflat
    {
        /* heavily drifted from the code in mefprint.c */
        /* Page verbs */
        private const byte PAGECODE = 228; /* drifted */
        private const byte ENDOFPAGE = 239;  /* drifted */
        private const byte ENDOFCLIENT = 226;
        /* Field verbs */
        private const byte FIELDDOLLARCODE = 1;
        private const byte FIELDCENTSCODE = 2;  /* cents */
        private const byte FIELDSTRINGLCODE = 4;
        private const byte FIELDTICKCODE = 6;
        private const byte FIELDTOKENCODE = 7;
        private const byte FIELDINTEGERCODE = 8;
        private const byte FIELDDOLLAR64CODE = 9;
        private const byte FIELDCENTS64CODE = 3;  /* 20080625 drifted */
        /* Format verbs */
        private const byte PAGENEWLINE = 10; /* drifted */
        private const byte FIELDENUMTOKENCODE = 11;  /* new for pfx46 20080605 */
        private const byte PAGEFORMFEED = 12;        /* drifted */
        private const byte FIELDENUMTOKENNISACODE = 20;
        private const byte FIELDTABLECODE = 14;      /* new for pfx46 20080605 */
        private const byte FIELDTABLEENDCODE = 15;   /* new for pfx46 20080605 */
        private const byte EFILEONLYCODE = 16;
        /// <summary>
        /// Count of leading bytes in a print queue that ShowPrintQueue steps over before it reads
        /// the first verb.
        /// </summary>
        private const int PRINTQHEADERLEN = 164;

        // Used as string terminator.
        private const char SEP_NULL = (char)0x00;

        /// <summary>
        /// Writes out generated print queue data to verify all fields are present.
        /// </summary>
        /// <param name="printQueue">Print queue.</param>
        /// <param name="filename">Filename.</param>
        public static void ShowPrintQueue(byte[] printQueue, string filename)
        {
            // With append set to false, an existing file of the same name is overwritten; the
            // using block disposes the writer even when parsing throws.
            using (var sw = new StreamWriter(filename, false))
            {
                var pos = PRINTQHEADERLEN;    // start after middleware print header

                // A record cut short by the end of the array makes BitConverter or the indexer
                // throw rather than write a partial line.
                while (pos < printQueue.Length)
                {
                    var l = "";
                    UInt16 field = 0;

                    // The verb byte is consumed here, so every case below starts reading at its
                    // first operand.
                    var verb = printQueue[pos++];

                    switch (verb)
                    {
                        // Layout is a 16-bit field number, then a signed 32-bit count of cents;
                        // raw 12345 prints as 123.45. The "#####" custom format right-aligns the
                        // field in five columns and prints nothing at all for field 0.
                        case FIELDCENTSCODE:
                            {
                                field = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                var raw = BitConverter.ToInt32(printQueue, pos);
                                pos += 4;

                                double dd = raw / 100.0;
                                l = $" Field {field,5:#####} cents {dd.ToString("F2", CultureInfo.InvariantCulture)}\n";
                            }
                            break;
                        // Same as the cents case but with an 8-byte amount, which is divided by
                        // 100 as a float before being printed with two decimals.
                        case FIELDCENTS64CODE:
                            {
                                field = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                var raw64 = BitConverter.ToInt64(printQueue, pos);
                                pos += 8;

                                float dd = raw64 / 100.0f;
                                l = $" Field {field} big cents {dd.ToString("F2", CultureInfo.InvariantCulture)}\n";
                            }
                            break;
                        // A whole-dollar amount in 4 bytes is printed as it is, with no scaling.
                        case FIELDDOLLARCODE:
                            {
                                field = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                var dollar = BitConverter.ToInt32(printQueue, pos);
                                pos += 4;

                                l = $" Field {field,5:#####}   $ {dollar}\n";
                            }
                            break;
                        // 8-byte dollar amount; this line prints the field number without the
                        // five-column padding.
                        case FIELDDOLLAR64CODE:
                            {
                                field = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                var dollar = BitConverter.ToInt64(printQueue, pos);
                                pos += 8;

                                l = $" Field {field}   $$ {dollar}\n";
                            }
                            break;
                        // Both verbs share one layout of three 16-bit values. The dataset is
                        // zero-padded to four digits and the enum to five, then the two are
                        // joined, so dataset 12 and enum 345 print as 001200345.
                        case FIELDENUMTOKENCODE:
                        case FIELDENUMTOKENNISACODE:
                            { // written code:  fieldnum as int, dataset, then enum as int
                                field = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                var ds = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                var e = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                l = $" Field {field,5:#####}  Enum {ds:D4}{e:D5} \n";
                            }
                            break;
                        // The string runs up to a zero byte, and that terminator is consumed too.
                        // Each byte becomes the char with the same code, so bytes above 127 are
                        // not decoded as UTF-8.
                        case FIELDSTRINGLCODE:
                            {
                                field = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                var str = "";
                                for (; ; )
                                {
                                    var c = printQueue[pos++];

                                    if (c == SEP_NULL)
                                    {
                                        break;
                                    }
                                    str += Convert.ToChar(c).ToString();
                                }
                                l = $" Field {field,5:#####} String: \"{str}\" \n";
                            }
                            break;
                        // Four operand bytes follow the verb: the field number and one more 16-bit
                        // value, and both must be consumed to keep the next verb aligned.
                        case FIELDTOKENCODE:
                            {
                                field = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                var keyword = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                l = $" Field {field,5:#####} Token:  \n";
                            }
                            break;
                        // Same four-byte layout as the token case. The opening rule goes straight
                        // to the writer, so it lands before the "Start Table" line written at the
                        // end of the loop.
                        case FIELDTABLECODE:
                            {
                                field = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                var tableId = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                sw.Write("\n|--------\n");
                                l = $"|Start Table {field} \n";
                            }
                            break;
                        // The value is a signed 16-bit integer.
                        case FIELDINTEGERCODE:
                            {
                                field = BitConverter.ToUInt16(printQueue, pos);
                                pos += 2;

                                var value = BitConverter.ToInt16(printQueue, pos);
                                pos += 2;

                                l = $" Field {field,5:#####} # {value} \n";
                            }
                            break;
                        // A tick carries only its field number.
                        case FIELDTICKCODE:
                            field = BitConverter.ToUInt16(printQueue, pos);
                            pos += 2;

                            l = $" Field {field,5:#####}  (tick)\n";
                            break;
                        // Format verbs have no operands and consume only the verb byte.
                        case PAGENEWLINE:
                            l = "(Newline)\n";
                            break;
                        case ENDOFPAGE:
                            l = "---------------------------------------------------------------------\n\n";
                            break;
                        case PAGEFORMFEED:
                            l = "FORMFEED\n\n";
                            break;
                        case EFILEONLYCODE:
                            l = "Efile only\n";
                            break;
                        case ENDOFCLIENT:
                            l = "====================== end of client ======================\n";
                            break;
                        // "End Table" is written first, and the closing rule follows from the
                        // shared write below.
                        case FIELDTABLEENDCODE:
                            sw.Write("|End Table\n");
                            l = "|--------\n\n";
                            break;
                        // Six bytes in all: the verb, three bytes decoded as UTF-8 text, then two
                        // further bytes.
                        case PAGECODE:
                            var tax = new byte[3];
                            tax[0] = printQueue[pos++];
                            tax[1] = printQueue[pos++];
                            tax[2] = printQueue[pos++];

                            // These two bytes are skipped without being shown, which keeps the
                            // next verb aligned.
                            pos += 1;
                            pos += 1;

                            var s = Encoding.UTF8.GetString(tax);

                            l = $"Start page  {s}E:  \n";
                            break;
                        // An unknown verb consumes only its own byte, so the bytes after it are
                        // read as verbs.
                        default:
                            l = $"Unknown code: {verb}\n";
                            break;
                    }

                    // A zero byte falls to the default case but writes nothing, so zero padding
                    // between records is passed over silently.
                    if (verb > 0)
                    {
                        sw.Write(l);
                    }
                }

                sw.Close();
            }
        }

        /// <summary>
        /// Writes out keyword data, for verification of generated print
        /// queue fields.
        /// </summary>
        /// <param name="keywordQueue">Keyword queue.</param>
        /// <param name="filename">Filename.</param>
        public static void ShowKeywords(byte[] keywordQueue, string filename)
        {
            using (var sw = new StreamWriter(filename, false))
            {
                // Keyword queues have no header, so reading starts at the first byte.
                var pos = 0;

                while (pos < keywordQueue.Length)
                {
                    // Each entry is a signed 16-bit token followed by a null-terminated string; on
                    // a little-endian machine the bytes 05 00 41 42 00 give the line "    5 : AB".
                    var token = BitConverter.ToInt16(keywordQueue, pos);
                    pos += 2;

                    var str = "";
                    for (; ; )
                    {
                        var c = keywordQueue[pos++];

                        if (c == SEP_NULL)
                        {
                            break;
                        }
                        str += Convert.ToChar(c).ToString();
                    }
                    // As in the field lines, a token of 0 prints as five blank columns.
                    var l = $"{token,5:#####} : {str}\n";
                    sw.Write(l);
                }

                sw.Close();
            }
        }
    }
}
