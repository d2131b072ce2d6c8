/*
 * Converts a tax return between a flat byte stream and an in-memory tree of header globals, pages
 * and fields, in both directions. The stream starts with a fixed-width header whose fields and
 * widths depend on the tax type. After it comes a run of tagged records: each starts with one tag
 * byte, and field records then carry a 2-byte id and a value laid out by the tag. Reading fills an
 * xReturnData from that header and those records. Writing walks an IReturnData in the same order
 * and emits the same tags and widths. The two directions share only the tag constants and the code
 * page 1252 encoding, so any layout change must be made to both the Extract/Add-to-object methods
 * and the Encode/Add-to-list methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Modules;

using BRINEMEX.Portable.Calc;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Portable
{
    /// <summary>
    /// All members are static and hold no mutable state. Every call works only on its arguments,
    /// and decode progress lives in locals of ConvertToCalcData.
    /// </summary>
    public static class PrintQueuePort
    {
        /// <summary>
        /// Strings are read and written one byte per character in code page 1252, so a header
        /// string of width N always takes exactly N bytes. On .NET Core and later,
        /// GetEncoding(1252) throws unless a code-pages encoding provider has been registered.
        /// </summary>
        private static Encoding LegacyEncoding
        {
            get { return Encoding.GetEncoding(1252); }
        }

        /// <summary>
        /// Page-level tags. PAGECODE opens a page and is followed by its 5-byte page header. The
        /// writer emits ENDOFPAGE after each page and ENDOFCLIENT once after the last page. The
        /// reader skips both end tags, so page boundaries come only from PAGECODE.
        /// </summary>
        private const Byte PAGECODE = 228;
        private const Byte ENDOFPAGE = 239;
        private const Byte ENDOFCLIENT = 226;

        /// <summary>
        /// Field record tags. Each is followed by a 2-byte field id and then a value whose width
        /// the tag fixes: 4 bytes for cents, dollar and 32-bit integer, 8 for the 64-bit variants,
        /// 2 for a short integer, 2 for a token, none for a tick, and a zero-terminated run for a
        /// string. The values only need to be distinct and match on both sides; their order carries
        /// no meaning.
        /// </summary>
        private const Byte FIELDDOLLARCODE = 1;
        private const Byte FIELDCENTSCODE = 2;
        private const Byte FIELDSTRINGLCODE = 4;
        private const Byte FIELDTICKCODE = 6;
        private const Byte FIELDTOKENCODE = 7;
        private const Byte FIELDINTEGERCODE = 8;
        private const Byte FIELDINTEGERCODE32 = 21;
        private const Byte FIELDDOLLAR64CODE = 9;
        private const Byte FIELDCENTS64CODE = 3;

        /// <summary>
        /// Layout and structure tags. NEWLINE, FORMFEED and EFILEONLY are single bytes with no id.
        /// TABLE opens a group whose later records become children until TABLEEND. ENUMTOKEN,
        /// ENUMTOKENNISA and PARA carry composite values that decode into a parent field with
        /// positional children.
        /// </summary>
        private const Byte PAGENEWLINE = 10;
        private const Byte FIELDENUMTOKENCODE = 11;
        private const Byte PAGEFORMFEED = 12;
        private const Byte FIELDENUMTOKENNISACODE = 20;
        private const Byte FIELDTABLECODE = 14;
        private const Byte FIELDTABLEENDCODE = 15;
        private const Byte EFILEONLYCODE = 16;
        private const Byte FIELDPARACODE = 18;

        //---we convert printqueue bytes to Calc object
        public static xReturnData ConvertToCalcData(byte[] printQueue, TaxTypeEnum taxType, Boolean hasTaxReturn = true)
        {
            // A null or empty array gives null, not an empty object. Any non-empty array shorter
            // than the header for its tax type throws inside the header readers.
            if (printQueue == null || printQueue.Length == 0) return null;

            xReturnData applicantData = new xReturnData();

            // Header globals come first and the returned index is where the first record byte
            // sits. For example, T1 returns 164 and T2 returns 265, as traced in the header
            // readers below.
            int index = ExtractHeaderGlobals(printQueue, taxType, applicantData);

            // isTableField routes decoded fields into the children of the table opened most
            // recently. firstPageHit stays false until the first PAGECODE, and every byte before
            // that is discarded.
            bool isTableField = false;
            bool firstPageHit = false;  //there is garbage at top of some archives

            // When hasTaxReturn is false only the header is decoded, so the result has Globals
            // filled and an empty Pages list.
            if (hasTaxReturn)
            {
                while (index < printQueue.Length)
                {
                    UInt16 fieldId = 0;
                    // Each pass consumes one tag byte, and the case then consumes the record body.
                    // A byte that matches no case, or any byte seen before the first page, is
                    // dropped on its own and the next byte is tried as a tag.
                    Byte b = printQueue[index++];
                    // The first-page guard also keeps AddField and its siblings from running
                    // before any page exists. They all write into Pages.Last(), which would throw
                    // on an empty list.
                    if (firstPageHit || b == PAGECODE)//skip garbage at top of archives
                    {
                        switch (b)
                        {
                            // ENDOFCLIENT does not stop decoding. The loop ends only when index
                            // reaches the array length, so bytes after it are still parsed as
                            // records.
                            case ENDOFCLIENT:
                                continue;
                            case ENDOFPAGE:
                                continue;
                            // page -----------------------------------------------------------------------------
                            // page id = 3 bytes   page = 1 byte  print reason = 1 byte
                            case PAGECODE:

                                // Array initializer elements are evaluated left to right, so the
                                // three id bytes are taken in stream order. Then come one instance
                                // byte and one print-reason byte, 5 bytes in all after the tag.
                                byte[] pageidbytes = { printQueue[index++], printQueue[index++], printQueue[index++] };
                                Byte pageInstance = printQueue[index++];
                                Byte printReason = printQueue[index++];

                                string pageId = LegacyEncoding.GetString(pageidbytes);

                                AddPage(applicantData, pageId, pageInstance, printReason);
                                // Starting a page closes any table left open, so fields of the new
                                // page go to its own field list rather than into the previous
                                // page's table.
                                isTableField = false;                               
                                firstPageHit = true; 
                                continue;
                            // table start -----------------------------------------------------------------------
                            // table id = 2 bytes   reserved = 2 bytes
                            case FIELDTABLECODE:
                                // BitConverter uses the machine byte order, little-endian on
                                // common platforms. So bytes 2C 01 give id 300, and the writer's
                                // BitConverter.GetBytes produces the same order.
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                // The two reserved bytes are skipped unread. The writer always
                                // fills them with zeros.
                                index += 2;

                                AddTable(applicantData, fieldId);
                                // AddTable appended the table as the page's last field, and later
                                // table children are added to its Children rather than to the page
                                // list. So Fields.Last() keeps pointing at this table until the
                                // flag is cleared.
                                isTableField = true;
                                continue;
                            // table end -------------------------------------------------------------------------
                            case FIELDTABLEENDCODE:
                                isTableField = false;
                                continue;
                            // integer fields -------------------------------------------------------------------
                            // id = 2 bytes   value = 4 bytes
                            case FIELDCENTSCODE:
                                // A cents record is 7 bytes including the tag. For example, 02 2C
                                // 01 D2 04 00 00 decodes to field 300 with value 1234.
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                Int32 centValue = BitConverter.ToInt32(printQueue, index);
                                index += 4;
                                AddField(applicantData, fieldId, ValType.Integer, CalcValueCode.Cents, centValue, isTableField);
                                continue;
                            // The 64-bit form reads an 8-byte value, 11 bytes per record with the
                            // tag, and stores it as a LongInteger.
                            case FIELDCENTS64CODE:
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                Int64 cent64Value = BitConverter.ToInt64(printQueue, index);
                                index += 8;
                                AddField(applicantData, fieldId, ValType.LongInteger, CalcValueCode.Cents64, cent64Value, isTableField);
                                continue;
                            // Dollar and cents records share one byte layout and value type. Only
                            // the CalcValueCode differs, and that code is what the writer uses to
                            // pick the tag again.
                            case FIELDDOLLARCODE:
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                Int32 dollarValue = BitConverter.ToInt32(printQueue, index);
                                index += 4;
                                AddField(applicantData, fieldId, ValType.Integer, CalcValueCode.Dollar, dollarValue, isTableField);
                                continue;
                            case FIELDDOLLAR64CODE:
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                Int64 dollar64Value = BitConverter.ToInt64(printQueue, index);
                                index += 8;
                                AddField(applicantData, fieldId, ValType.LongInteger, CalcValueCode.Dollar64, dollar64Value, isTableField);
                                continue;
                            // --enum token
                            // id = 2 bytes  .c_value = 2 bytes, TokenId=2 bytes 
                            case FIELDENUMTOKENCODE:
                                // The body is 6 bytes: id, then the c_value, then the token id,
                                // each 2 bytes. They are bundled so AddEnumTokenField can build a
                                // parent field with the two values as ordered children.
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;

                                UInt16 tokenValue = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                UInt16 tokenId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;

                                var enumTokenValues = new Tuple<ushort, ushort>(tokenValue, tokenId);
                                AddEnumTokenField(applicantData, fieldId, enumTokenValues, isTableField);

                                continue;
                            // enum token NISA -
                            // id = 2 bytes  .c_value = 2 bytes, TokenId=4 bytes
                            case FIELDENUMTOKENNISACODE:
                                // Same as the enum token record except the token is 4 bytes, so
                                // the body is 8 bytes and the second child holds a UInt32.
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;

                                UInt16 nisaEnumCValue = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                UInt32 nisaToken = BitConverter.ToUInt32(printQueue, index);
                                index += 4;

                                var nisaEnumTokenValues = new Tuple<ushort, UInt32>(nisaEnumCValue, nisaToken);
                                AddEnumTokenNisaField(applicantData, fieldId, nisaEnumTokenValues, isTableField);

                                continue;
                            // --String
                            // id = 2 bytes  string of "Length" characters terminated by 0
                            case FIELDSTRINGLCODE:
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                string s = "";
                                // This reads until a zero byte and has no length limit. A missing
                                // terminator runs off the end of the array and throws. Each byte
                                // is read as code page 1252, as the writer encodes it.
                                while (true)
                                {
                                    Byte sb = printQueue[index++];
                                    if (sb == 0)
                                    {
                                        break;
                                    }
                                    s = s + LegacyEncoding.GetString(new[] { sb });
                                }
                                // Plain strings are tagged CalcValueCode.Numeric. The writer maps
                                // Numeric back to FIELDSTRINGLCODE, so this code must stay paired
                                // with the string tag.
                                AddField(applicantData, fieldId, ValType.String, CalcValueCode.Numeric, s, isTableField);
                                continue;
                            // --string token
                            // id = 2 bytes  string of 2 characters
                            case FIELDTOKENCODE:
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                // A token is exactly two bytes and so decodes to two characters.
                                // The writer does not add a terminator, so only this fixed width
                                // delimits it.
                                byte[] tokenbytes = { printQueue[index++], printQueue[index++] };
                                string token = LegacyEncoding.GetString(tokenbytes);
                                AddField(applicantData, fieldId, ValType.String, CalcValueCode.Token, token, isTableField);
                                continue;
                            // --integer
                            // id = 2 bytes   value = 2 bytes
                            case FIELDINTEGERCODE:
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                // The 2-byte value is signed, so FF FF decodes to -1, not 65535.
                                Int16 intValue = BitConverter.ToInt16(printQueue, index);
                                index += 2;
                                AddField(applicantData, fieldId, ValType.Short, CalcValueCode.Integer, intValue, isTableField);
                                continue;
                            case FIELDINTEGERCODE32:
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                Int32 intValue32 = BitConverter.ToInt32(printQueue, index);
                                index += 4;
                                AddField(applicantData, fieldId, ValType.Integer, CalcValueCode.Integer32, intValue32, isTableField);
                                continue;
                            // --tick
                            // id = 2 bytes
                            case FIELDTICKCODE:
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                // A tick has no value bytes. Its presence alone means true, and
                                // the writer emits a tick record for every Tick field whatever its
                                // Value holds.
                                AddField(applicantData, fieldId, ValType.Boolean, CalcValueCode.Tick, true, isTableField);
                                continue;
                            // --Paragraph field
                            // id = 2 bytes  int = 1 byte + .c_value = 2 bytes, TokenId=2 bytes + 2 bytes 
                            case FIELDPARACODE:
                                fieldId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                // The paragraph body is one byte plus two 2-byte values after the
                                // id: 7 bytes, or 8 with the tag.
                                Byte intPara = printQueue[index++];

                                UInt16 paraCValue = BitConverter.ToUInt16(printQueue, index);
                                index += 2;
                                UInt16 paraTokenId = BitConverter.ToUInt16(printQueue, index);
                                index += 2;

                                // For T2 two more bytes follow and are skipped, making the record
                                // 10 bytes with the tag. The writer appends two zero bytes in the
                                // same case.
                                if (taxType == TaxTypeEnum.T2)
                                { index += 2; } //t2 is padded                                

                                var enumParagraphValues = new Tuple<byte, ushort, ushort>(intPara, paraCValue, paraTokenId);

                                AddParagraphField(applicantData, fieldId, enumParagraphValues, isTableField);
                                continue;
                            // --new line
                            case PAGENEWLINE:
                                 // Layout markers become fields with id 0 and a null value. Inside
                                 // an open table they are added to the table's children like any
                                 // other field.
                                 AddField(applicantData, 0, ValType.None, CalcValueCode.NewLine, null, isTableField);
                                continue;
                            // --form feed
                            case PAGEFORMFEED:
                                AddField(applicantData, 0, ValType.None, CalcValueCode.FormFeed, null, isTableField);
                                continue;
                            // --Efile only
                            case EFILEONLYCODE:
                                AddField(applicantData, 0, ValType.None, CalcValueCode.Efileonly, null, isTableField);
                                continue;
                        }
                    }
                }
            }
            return applicantData;
        }
        /// <summary>
        /// Reads the header as a fixed sequence of named values, and each reader appends one
        /// xGlobalValue and returns the advanced index. The shared part is always 100 bytes:
        /// 4+4+58+4+2+2+2+2+11+1+4+1+1+2+1+1. A tax-type tail follows. A tax type outside the four
        /// switch cases gets no tail, so its records start at offset 100.
        /// </summary>
        private static int ExtractHeaderGlobals(byte[] printQueue, TaxTypeEnum taxType, xReturnData applicantData)
        {
            int index = 0;
            index = ExtractValueInt("ClientNumber", printQueue, applicantData, index);
            index = ExtractValueString("Accountant", 4, printQueue, applicantData, index);
            // For T1 the 58 name bytes are split 30+28 into LastName and FirstName. Every later
            // offset is therefore the same for all tax types.
            if (taxType == TaxTypeEnum.T1)
            {
                index = ExtractValueString("LastName", 30, printQueue, applicantData, index);
                index = ExtractValueString("FirstName", 28, printQueue, applicantData, index);
            }
            else
            {
                index = ExtractValueString("Name", 58, printQueue, applicantData, index);
            }
            index = ExtractValueInt("Destination", printQueue, applicantData, index);
            index = ExtractValueShort("Bits", printQueue, applicantData, index);
            index = ExtractValueShort("HeaderSize", printQueue, applicantData, index);
            // T1 stores two 1-byte statuses where other types store one 2-byte status. Both take 2
            // bytes, so Version stays at the same offset.
            if (taxType == TaxTypeEnum.T1)
            {
                index = ExtractValueSByte("EFileStatusQuebec", printQueue, applicantData, index);
                index = ExtractValueSByte("EFileStatusFederal", printQueue, applicantData, index);
            }
            else 
            {
                index = ExtractValueShort("EfileStatus", printQueue, applicantData, index);
            }
            index = ExtractValueShort("Version", printQueue, applicantData, index);
            index = ExtractValueString("SIN", 11, printQueue, applicantData, index);
            index = ExtractValueLanguage("Language", printQueue, applicantData, index);
            index = ExtractValueDate("Date", printQueue, applicantData, index);
            index = ExtractValueSByte("Plan", printQueue, applicantData, index);
            index = ExtractValueSByte("Overflow", printQueue, applicantData, index);
            index = ExtractValueShort("BufferSize", printQueue, applicantData, index);
            index = ExtractValueByte("ChainBuffer", printQueue, applicantData, index);
            index = ExtractValueSByte("FlagCode", printQueue, applicantData, index);

            switch (taxType)
            {
                case TaxTypeEnum.T1:
                    index = ExtractInfoT1(printQueue, applicantData, index);
                    break;

                case TaxTypeEnum.T2:
                    index = ExtractInfoT2(printQueue, applicantData, index);
                    break;

                case TaxTypeEnum.T3:
                    index = ExtractInfoT3(printQueue, applicantData, index);
                    break;

                case TaxTypeEnum.T5013:
                    index = ExtractInfoT5013(printQueue, applicantData, index);
                    break;
            }
            return index;
        }
        /// <summary>
        /// The T1 tail is 40+22+2 = 64 bytes, so the full T1 header is 164 bytes.
        /// </summary>
        private static int ExtractInfoT1(byte[] printQueue, xReturnData applicantData, int index)
        {
            index = ExtractValueString("PlanTitle", 40, printQueue, applicantData, index);
            index = ExtractValueString("ClientCode", 22, printQueue, applicantData, index);
            index = ExtractValueShort("ProductID", printQueue, applicantData, index);
            return index;
        }
        /// <summary>
        /// The T2 tail is 11+16+19+16*5+28+11 = 165 bytes, so the full T2 header is 265 bytes.
        /// </summary>
        private static int ExtractInfoT2(byte[] printQueue, xReturnData applicantData, int index)
        {
            index = ExtractValueString("YearEnd", 11, printQueue, applicantData, index);
            index = ExtractValueString("FederalAccount", 16, printQueue, applicantData, index);
            index = ExtractValueString("QuebecAccount", 19, printQueue, applicantData, index);
            index = ExtractValueString("OntarioAccount", 16, printQueue, applicantData, index);
            index = ExtractValueString("AlbertaAccount", 16, printQueue, applicantData, index);
            index = ExtractValueString("BCAccount", 16, printQueue, applicantData, index);
            index = ExtractValueString("SaskatchewanAccount", 16, printQueue, applicantData, index);
            index = ExtractValueString("ManitobaAccount", 16, printQueue, applicantData, index);
            index = ExtractValueString("ERTN", 28, printQueue, applicantData, index);
            index = ExtractValueString("QuebecNEQ", 11, printQueue, applicantData, index);

            return index;
        }
        /// <summary>
        /// The T3 tail is 11+12+19 = 42 bytes, so the full T3 header is 142 bytes. FederalAccount
        /// here is 12 bytes wide, not 16.
        /// </summary>
        private static int ExtractInfoT3(byte[] printQueue, xReturnData applicantData, int index)
        {
            index = ExtractValueString("YearEnd", 11, printQueue, applicantData, index);
            index = ExtractValueString("FederalAccount", 12, printQueue, applicantData, index);
            index = ExtractValueString("QuebecAccount", 19, printQueue, applicantData, index);
            return index;
        }
        /// <summary>
        /// The T5013 tail is 11+16+19+11 = 57 bytes, so the full T5013 header is 157 bytes.
        /// </summary>
        private static int ExtractInfoT5013(byte[] printQueue, xReturnData applicantData, int index)
        {
            index = ExtractValueString("YearEnd", 11, printQueue, applicantData, index);
            index = ExtractValueString("FederalAccount", 16, printQueue, applicantData, index);
            index = ExtractValueString("QuebecAccount", 19, printQueue, applicantData, index);
            index = ExtractValueString("QuebecNEQ", 11, printQueue, applicantData, index);
            return index;
        }
        /// <summary>
        /// Copies exactly strLen bytes and decodes them without trimming, so zero padding stays in
        /// Value as '\0' characters. For example, bytes 41 42 00 00 with width 4 give "AB\0\0",
        /// which EncodeValueString writes back unchanged. Array.Copy throws if fewer than strLen
        /// bytes remain.
        /// </summary>
        private static int ExtractValueString(String key, int strLen, byte[] printQueue, xReturnData applicantData, int index)
        {
            Byte[] stringBytes = new Byte[strLen];
            Array.Copy(printQueue, index, stringBytes, 0, strLen);
            index += strLen;
            string value = LegacyEncoding.GetString(stringBytes);
            xGlobalValue global = new xGlobalValue();
            global.Key = key;
            global.Value = value;
            global.Type = ValType.String;
            applicantData.Globals.Add(global);
            return index;
        }
        /// <summary>
        /// Reads 4 bytes in machine byte order and stores them as an Integer global under the given
        /// key.
        /// </summary>
        private static int ExtractValueInt(String key, byte[] printQueue, xReturnData applicantData, int index)
        {
            int intValue = BitConverter.ToInt32(printQueue, index);
            index += 4;
            xGlobalValue global = new xGlobalValue();
            global.Key = key;
            global.Value = intValue;
            global.Type = ValType.Integer;
            applicantData.Globals.Add(global);
            return index;
        }
        private static int ExtractValueUInt(String key, byte[] printQueue, xReturnData applicantData, int index)
        {
            uint uintValue = BitConverter.ToUInt32(printQueue, index);
            index += 4;
            xGlobalValue global = new xGlobalValue();
            global.Key = key;
            global.Value = uintValue;
            global.Type = ValType.UnsignedInteger;
            applicantData.Globals.Add(global);
            return index;
        }
        /// <summary>
        /// Reads 2 bytes as a signed Int16 and stores it as a Short global.
        /// </summary>
        private static int ExtractValueShort(String key, byte[] printQueue, xReturnData applicantData, int index)
        {
            short shortValue = BitConverter.ToInt16(printQueue, index);
            index += 2;
            xGlobalValue global = new xGlobalValue();
            global.Key = key;
            global.Value = shortValue;
            global.Type = ValType.Short;
            applicantData.Globals.Add(global);
            return index;
        }
        private static int ExtractValueUShort(String key, byte[] printQueue, xReturnData applicantData, int index)
        {
            ushort ushortValue = BitConverter.ToUInt16(printQueue, index);
            index += 2;
            xGlobalValue global = new xGlobalValue();
            global.Key = key;
            global.Value = ushortValue;
            global.Type = ValType.UnsignedShort;
            applicantData.Globals.Add(global);
            return index;
        }
        /// <summary>
        /// Takes one byte as-is and stores it unsigned.
        /// </summary>
        private static int ExtractValueByte(String key, byte[] printQueue, xReturnData applicantData, int index)
        {
            Byte byteValue = printQueue[index++];
            xGlobalValue global = new xGlobalValue();
            global.Key = key;
            global.Value = byteValue;
            global.Type = ValType.Byte;
            applicantData.Globals.Add(global);
            return index;
        }
        /// <summary>
        /// The cast reinterprets the byte in the default unchecked context, so 200 becomes -56.
        /// EncodeValueSByte casts it back to 200.
        /// </summary>
        private static int ExtractValueSByte(String key, byte[] printQueue, xReturnData applicantData, int index)
        {
            SByte sbyteValue = (SByte)printQueue[index++];
            xGlobalValue global = new xGlobalValue();
            global.Key = key;
            global.Value = sbyteValue;
            global.Type = ValType.SignedByte;
            applicantData.Globals.Add(global);
            return index;
        }
        /// <summary>
        /// The 4-byte value counts seconds from 1970-01-01 midnight. For example, 86400 gives
        /// 1970-01-02 and a negative count gives a date before 1970. The result's DateTimeKind is
        /// Unspecified.
        /// </summary>
        private static int ExtractValueDate(String key, byte[] printQueue, xReturnData applicantData, int index)
        {
            int intValue = BitConverter.ToInt32(printQueue, index);
            index += 4;
            DateTime dateTimeValue = (new DateTime(1970, 1, 1)).AddSeconds(intValue);
            xGlobalValue global = new xGlobalValue();
            global.Key = key;
            global.Value = dateTimeValue;
            global.Type = ValType.Date;
            applicantData.Globals.Add(global);
            return index;
        }
        /// <summary>
        /// Only a byte equal to 'F' maps to French; any other byte, including zero, maps to
        /// English. The global stores the enum as a byte, and EncodeValueLanguage turns it back
        /// into 'F' or 'E'.
        /// </summary>
        private static int ExtractValueLanguage(String key, byte[] printQueue, xReturnData applicantData, int index)
        {
            LanguageEnum languageValue = printQueue[index++] == Convert.ToByte('F') ? LanguageEnum.FR : LanguageEnum.EN;
            xGlobalValue global = new xGlobalValue();
            global.Key = key;
            global.Value = (byte)languageValue;
            global.Type = ValType.Byte;
            applicantData.Globals.Add(global);
            return index;
        }
        /// <summary>
        /// The instance byte is widened to Int16, which can never overflow. The new page becomes
        /// Pages.Last(), the target of every field that follows.
        /// </summary>
        private static void AddPage(xReturnData applicantData, string pageId, byte instance, byte printReason)
        {
            xPage page = new xPage();
            page.ID = pageId;
            page.Instance = Convert.ToInt16(instance);
            page.PrintReason = printReason;
            applicantData.Pages.Add(page);
        }
        /// <summary>
        /// The table is added to the page with an empty Children list. Later records decoded while
        /// the table flag is set are appended to that list.
        /// </summary>
        private static void AddTable(xReturnData applicantData, ushort tableId)
        {
            xField field = new xField();
            field.ID = tableId;
            field.Type = ValType.Table;
            field.Code = CalcValueCode.Table;
            List<xField> tableFields = new List<xField>();
            field.Children = tableFields;

            applicantData.Pages.Last().Fields.Add(field);
        }
        /// <summary>
        /// Appends either to the current page or to the children of its last field, which is the
        /// open table when isTableField is true. No caller in the decoder passes instance, so
        /// Instance is always null for decoded fields.
        /// </summary>
        private static void AddField(xReturnData applicantData, ushort fieldId, ValType valueType, CalcValueCode calcCode, object value, bool isTableField, short? instance = null)
        {
            xField field = new xField();
            field.ID = fieldId;
            field.Instance = instance;
            field.Type = valueType;
            field.Code = calcCode;
            field.Value = value;
            if (isTableField)
            {
                applicantData.Pages.Last().Fields.Last().Children.Add(field);
            }
            else
            {
                applicantData.Pages.Last().Fields.Add(field);
            }
        }
        /// <summary>
        /// Builds a parent field with two children, the c_value first and the token id second. The
        /// writer reads them back by position 0 and 1 under CalcValueCode.C_Value. The parent's
        /// Type is Table, but the writer dispatches on Code, so it is still written as an
        /// enum-token record.
        /// </summary>
        private static void AddEnumTokenField(xReturnData applicantData, ushort fieldId, Tuple<ushort, ushort> enumValues, bool isTableField, short? instance = null)
        {
            xField c_valueField = new xField();
            c_valueField.ID = fieldId;
            c_valueField.Instance = instance;
            c_valueField.Type = ValType.UnsignedShort;
            c_valueField.Code = CalcValueCode.C_Value;
            c_valueField.Value = enumValues.Item1;

            xField tokenField = new xField();
            tokenField.ID = fieldId;
            tokenField.Instance = instance;
            tokenField.Type = ValType.UnsignedShort;
            tokenField.Code = CalcValueCode.C_Value;
            tokenField.Value = enumValues.Item2;

            List<xField> fieldChildren = new List<xField>(new xField[] { c_valueField, tokenField }); //order is important

            xField field = new xField();
            field.ID = fieldId;
            field.Instance = instance;
            field.Type = ValType.Table;
            field.Code = CalcValueCode.C_Value;
            field.Children = fieldChildren;

            if (isTableField)
            {
                applicantData.Pages.Last().Fields.Last().Children.Add(field);
            }
            else
            {
                applicantData.Pages.Last().Fields.Add(field);
            }
        }
        /// <summary>
        /// Same shape as the enum token parent, but the second child holds a 32-bit token. The
        /// writer reads it with ConvertToUInteger, and all three fields carry C_Value_Nisa.
        /// </summary>
        private static void AddEnumTokenNisaField(xReturnData applicantData, ushort fieldId, Tuple<ushort, UInt32> enumValues, bool isTableField, short? instance = null)
        {
            xField c_valueField = new xField();
            c_valueField.ID = fieldId;
            c_valueField.Instance = instance;
            c_valueField.Type = ValType.UnsignedShort;
            c_valueField.Code = CalcValueCode.C_Value_Nisa;
            c_valueField.Value = enumValues.Item1;

            xField tokenField = new xField();
            tokenField.ID = fieldId;
            tokenField.Instance = instance;
            tokenField.Type = ValType.UnsignedInteger;
            tokenField.Code = CalcValueCode.C_Value_Nisa;
            tokenField.Value = enumValues.Item2;

            List<xField> fieldChildren = new List<xField>(new xField[] { c_valueField, tokenField }); //order is important

            xField field = new xField();
            field.ID = fieldId;
            field.Instance = instance;
            field.Type = ValType.Table;
            field.Code = CalcValueCode.C_Value_Nisa;
            field.Children = fieldChildren;

            if (isTableField)
            {
                applicantData.Pages.Last().Fields.Last().Children.Add(field);
            }
            else
            {
                applicantData.Pages.Last().Fields.Add(field);
            }
        }

        /// <summary>
        /// Builds a parent with three positional children: the single byte, the c_value and the
        /// token id. The writer reads them back as ElementAt 0, 1 and 2, so the child order here
        /// and there must match.
        /// </summary>
        private static void AddParagraphField(xReturnData applicantData, ushort fieldId, Tuple<byte, ushort, ushort> paragraphValues, bool isTableField, short? instance = null)
        {
            xField intPara = new xField();
            intPara.ID = fieldId;
            intPara.Instance = instance;
            intPara.Type = ValType.Byte;
            intPara.Code = CalcValueCode.Para;
            intPara.Value = paragraphValues.Item1;

            xField paraCValueField = new xField();
            paraCValueField.ID = fieldId;
            paraCValueField.Instance = instance;
            paraCValueField.Type = ValType.UnsignedInteger;
            paraCValueField.Code = CalcValueCode.Para;
            paraCValueField.Value = paragraphValues.Item2;

            xField paraTokenField = new xField();
            paraTokenField.ID = fieldId;
            paraTokenField.Instance = instance;
            paraTokenField.Type = ValType.UnsignedInteger;
            paraTokenField.Code = CalcValueCode.Para;
            paraTokenField.Value = paragraphValues.Item3;

            List<xField> fieldChildren = new List<xField>(new xField[] { intPara, paraCValueField, paraTokenField }); //order is important

            xField field = new xField();
            field.ID = fieldId;
            field.Instance = instance;
            field.Type = ValType.Table;
            field.Code = CalcValueCode.Para;
            field.Children = fieldChildren;

            if (isTableField)
            {
                applicantData.Pages.Last().Fields.Last().Children.Add(field);
            }
            else
            {
                applicantData.Pages.Last().Fields.Add(field);
            }
        }
        //---we convert Calc object to printqueue bytes
        public static byte[] ConvertToPrintQueue(IReturnData applicantData, TaxTypeEnum taxType)
        {
            // Returns null when the return, its globals or its pages are null. Otherwise the
            // output is the header, then for each page PAGECODE plus its 5-byte page header, its
            // field records and ENDOFPAGE, and finally one ENDOFCLIENT.
            if (applicantData == null || applicantData.GetGlobals == null || applicantData.GetPages == null) return null;

            List<Byte> printQueue = new List<Byte>();

            // Header values missing from the globals are still written, as zeros, '\0' padding,
            // the current time or English. This keeps the header width fixed so the reader's
            // offsets line up.
            EncodeHeaderGlobals(printQueue, taxType, applicantData.GetGlobals);

            foreach (IPage page in applicantData.GetPages)
            {
                printQueue.Add(PAGECODE);
                // The reader takes exactly three bytes for the page id, so page.ID must encode to
                // three characters for the stream to read back. Convert.ToByte throws
                // OverflowException if Instance is outside 0 to 255. Each element of GetFields is
                // cast to xField, so each must be one.
                Byte[] idbytes = LegacyEncoding.GetBytes(page.ID);
                printQueue.AddRange(idbytes);
                printQueue.Add(Convert.ToByte(page.Instance));
                printQueue.Add(page.PrintReason);
                //---fields
                foreach (xField field in page.GetFields) AddField(field, taxType, printQueue);
                //---end page
                printQueue.Add(ENDOFPAGE);

            }
            // Written once after the last page. The reader skips it rather than treating it as an
            // end marker.
            printQueue.Add(ENDOFCLIENT);

            return printQueue.ToArray();
        }
        /// <summary>
        /// Picks the record layout from field.Code, not field.Type. A code that matches no case
        /// writes nothing for that field.
        /// </summary>
        private static void AddField(IField field, TaxTypeEnum taxType, List<Byte> printQueue)
        {
            Byte[] fieldIdBytes = null;
            Byte[] valueBytes = null;

            UInt16 fieldId = (ushort)field.ID;

            switch (field.Code)
            {

                // table
                case CalcValueCode.Table:
                    // A table writes its own opening tag, its children through this same method,
                    // and its closing tag.
                    AddTable(field, taxType, printQueue);
                    break;
                // Integer fields
                case CalcValueCode.Cents:
                    // For id 300 and value 1234 this emits 02 2C 01 D2 04 00 00 on a little-endian
                    // machine, the same bytes the reader's cents case consumes.
                    printQueue.Add(FIELDCENTSCODE);
                    //---convert id
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);
                    //---convert the value
                    valueBytes = BitConverter.GetBytes(Conversion.ConvertToInteger(field.Value).Value);
                    printQueue.AddRange(valueBytes);
                    break;
                case CalcValueCode.Cents64:
                    printQueue.Add(FIELDCENTS64CODE);
                    //---convert id
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);
                    //---convert the value
                    valueBytes = BitConverter.GetBytes(Conversion.ConvertToLong(field.Value).Value);
                    printQueue.AddRange(valueBytes);
                    break;
                case CalcValueCode.Dollar:
                    printQueue.Add(FIELDDOLLARCODE);
                    //---convert id
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);
                    //---convert the value
                    valueBytes = BitConverter.GetBytes(Conversion.ConvertToInteger(field.Value).Value);
                    printQueue.AddRange(valueBytes);
                    break;
                case CalcValueCode.Dollar64:
                    printQueue.Add(FIELDDOLLAR64CODE);
                    //---convert id
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);
                    //---convert the value
                    valueBytes = BitConverter.GetBytes(Conversion.ConvertToLong(field.Value).Value);
                    printQueue.AddRange(valueBytes);
                    break;

                // Child 0 must hold the c_value and child 1 the token id, the order
                // AddEnumTokenField creates. Both are written as 2-byte values.
                case CalcValueCode.C_Value:
                    printQueue.Add(FIELDENUMTOKENCODE);
                    //---convert id
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);
                    //---convert the enums
                    valueBytes = BitConverter.GetBytes(field.GetChildren.ElementAt(0).Value.ConvertToUShort().Value);
                    printQueue.AddRange(valueBytes);
                    valueBytes = BitConverter.GetBytes(field.GetChildren.ElementAt(1).Value.ConvertToUShort().Value);
                    printQueue.AddRange(valueBytes);
                    break;
                // Same as the enum token record except the second child is written as 4 bytes,
                // matching the reader's ToUInt32.
                case CalcValueCode.C_Value_Nisa:
                    printQueue.Add(FIELDENUMTOKENNISACODE);
                    //---convert id
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);
                    //---convert the enums
                    valueBytes = BitConverter.GetBytes(field.GetChildren.ElementAt(0).Value.ConvertToUShort().Value);
                    printQueue.AddRange(valueBytes);
                    valueBytes = BitConverter.GetBytes(field.GetChildren.ElementAt(1).Value.ConvertToUInteger().Value);
                    printQueue.AddRange(valueBytes);
                    break;
                // string fields
                case CalcValueCode.Numeric:
                    printQueue.Add(FIELDSTRINGLCODE);
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);
                    valueBytes = LegacyEncoding.GetBytes((string)field.Value);
                    printQueue.AddRange(valueBytes);
                    printQueue.Add(0);
                    break;
                // No terminator or length is written. The reader takes exactly two bytes, so the
                // value must be two characters for the stream to stay aligned.
                case CalcValueCode.Token:
                    printQueue.Add(FIELDTOKENCODE);
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);
                    valueBytes = LegacyEncoding.GetBytes((string)field.Value);
                    printQueue.AddRange(valueBytes);
                    break;
                // Writes a 2-byte signed value, matching the reader's ToInt16.
                case CalcValueCode.Integer:
                    printQueue.Add(FIELDINTEGERCODE);
                    //---convert id
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);
                    //---convert the value
                    valueBytes = BitConverter.GetBytes(Conversion.ConvertToShort(field.Value).Value);
                    printQueue.AddRange(valueBytes);
                    break;
                // Writes a 4-byte value under the separate 32-bit integer tag, so it reads back as
                // Integer32 and not as a 2-byte Integer.
                case CalcValueCode.Integer32:
                    printQueue.Add(FIELDINTEGERCODE32);
                    //---convert id
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);
                    //---convert the value
                    valueBytes = BitConverter.GetBytes(Conversion.ConvertToInteger(field.Value).Value);
                    printQueue.AddRange(valueBytes);
                    break;
                // Only the tag and id are written. The field's Value is not consulted.
                case CalcValueCode.Tick:
                    printQueue.Add(FIELDTICKCODE);
                    //---convert id
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);
                    break;

                // The byte and the two 2-byte values come from children 0, 1 and 2 in the order
                // AddParagraphField builds them, 8 bytes with the tag.
                case CalcValueCode.Para:
                    printQueue.Add(FIELDPARACODE);
                    fieldIdBytes = BitConverter.GetBytes(fieldId);
                    printQueue.AddRange(fieldIdBytes);

                    printQueue.Add(Conversion.ConvertToByte(field.GetChildren.ElementAt(0).Value).Value);
                    valueBytes = BitConverter.GetBytes(field.GetChildren.ElementAt(1).Value.ConvertToUShort().Value);
                    printQueue.AddRange(valueBytes);
                    valueBytes = BitConverter.GetBytes(field.GetChildren.ElementAt(2).Value.ConvertToUShort().Value);
                    printQueue.AddRange(valueBytes);

                    // Adds the two zero bytes that the reader's T2 paragraph case skips. Without
                    // them every later T2 record would be read two bytes early.
                    if (taxType == TaxTypeEnum.T2)
                    {
                        byte[] padding = new byte[] { 0, 0 }; //t2 padded
                        printQueue.AddRange(padding);
                    }
                    break;

                // Layout markers are single tag bytes with no id or value, matching the reader's
                // id-0 marker fields.
                case CalcValueCode.NewLine:
                    printQueue.Add(PAGENEWLINE);
                    break;
                case CalcValueCode.FormFeed:
                    printQueue.Add(PAGEFORMFEED);
                    break;
                case CalcValueCode.Efileonly:
                    printQueue.Add(EFILEONLYCODE);
                    break;
            }
        }
        /// <summary>
        /// Writes the tag, the 2-byte id and two zero reserved bytes, then each child through
        /// AddField, then the end tag. This matches the reader's 4-byte table header and its
        /// end-of-table reset.
        /// </summary>
        private static void AddTable(IField field, TaxTypeEnum taxType, List<Byte> printQueue)
        {
            printQueue.Add(FIELDTABLECODE);
            UInt16 fieldId = (ushort)field.ID;
            //---convert id
            Byte[] fieldIdBytes = BitConverter.GetBytes(fieldId);
            printQueue.AddRange(fieldIdBytes);
            //---reserved
            byte[] reserved = new Byte[2];
            printQueue.AddRange(reserved);

            foreach (IField child in field.GetChildren)
            {
                AddField(child, taxType, printQueue);
            }
            printQueue.Add(FIELDTABLEENDCODE);
        }
        /// <summary>
        /// Writes the header in exactly the order and widths ExtractHeaderGlobals reads: 100 shared
        /// bytes plus the tax-type tail. Adding, removing or resizing any entry here needs the same
        /// change there. Each value is looked up by key, so the order of the globals collection
        /// does not matter.
        /// </summary>
        private static void EncodeHeaderGlobals(List<Byte> printQueue, TaxTypeEnum taxType, IEnumerable<IGlobalValue> globals)
        {
            EncodeValueInt("ClientNumber", printQueue, globals);
            EncodeValueString("Accountant", 4, printQueue, globals);
            if (taxType == TaxTypeEnum.T1)
            {
                EncodeValueString("LastName", 30, printQueue, globals);
                EncodeValueString("FirstName", 28, printQueue, globals);
            }
            else
            {
                EncodeValueString("Name", 58, printQueue, globals);
            }
            EncodeValueInt("Destination", printQueue, globals);
            EncodeValueShort("Bits", printQueue, globals);
            EncodeValueShort("HeaderSize", printQueue, globals);
            if (taxType == TaxTypeEnum.T1)
            {
                EncodeValueSByte("EFileStatusQuebec", printQueue, globals);
                EncodeValueSByte("EFileStatusFederal", printQueue, globals);
            }
            else
            {
                EncodeValueShort("EfileStatus", printQueue, globals);
            }
            EncodeValueShort("Version", printQueue, globals);
            EncodeValueString("SIN", 11, printQueue, globals);
            EncodeValueLanguage("Language", printQueue, globals);
            EncodeValueDate("Date", printQueue, globals);
            EncodeValueSByte("Plan", printQueue, globals);
            EncodeValueSByte("Overflow", printQueue, globals);
            EncodeValueShort("BufferSize", printQueue, globals);
            EncodeValueByte("ChainBuffer", printQueue, globals);
            EncodeValueSByte("FlagCode", printQueue, globals);

            switch (taxType)
            {
                case TaxTypeEnum.T1:
                    EncodeInfoT1(printQueue, globals);
                    break;

                case TaxTypeEnum.T2:
                    EncodeInfoT2(printQueue, globals);
                    break;

                case TaxTypeEnum.T3:
                    EncodeInfoT3(printQueue, globals);
                    break;

                case TaxTypeEnum.T5013:
                    EncodeInfoT5013(printQueue, globals);
                    break;
            }
        }
        private static void EncodeInfoT1(List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            EncodeValueString("PlanTitle", 40, printQueue, globals);
            EncodeValueString("ClientCode", 22, printQueue, globals);
            EncodeValueShort("ProductID", printQueue, globals);
        }
        private static void EncodeInfoT2(List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            EncodeValueString("YearEnd", 11, printQueue, globals);
            EncodeValueString("FederalAccount", 16, printQueue, globals);
            EncodeValueString("QuebecAccount", 19, printQueue, globals);
            EncodeValueString("OntarioAccount", 16, printQueue, globals);
            EncodeValueString("AlbertaAccount", 16, printQueue, globals);
            EncodeValueString("BCAccount", 16, printQueue, globals);
            EncodeValueString("SaskatchewanAccount", 16, printQueue, globals);
            EncodeValueString("ManitobaAccount", 16, printQueue, globals);
            EncodeValueString("ERTN", 28, printQueue, globals);
            EncodeValueString("QuebecNEQ", 11, printQueue, globals);               
        }
        private static void EncodeInfoT3(List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            EncodeValueString("YearEnd", 11, printQueue, globals);
            EncodeValueString("FederalAccount", 12, printQueue, globals);
            EncodeValueString("QuebecAccount", 19, printQueue, globals);
        }
        private static void EncodeInfoT5013(List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            EncodeValueString("YearEnd", 11, printQueue, globals);
            EncodeValueString("FederalAccount", 16, printQueue, globals);
            EncodeValueString("QuebecAccount", 19, printQueue, globals);
            EncodeValueString("QuebecNEQ", 11, printQueue, globals);
        }
        /// <summary>
        /// Takes the first global with the key, then pads with '\0' or truncates to strLen
        /// characters. For example, "ABCDEF" at width 4 becomes "ABCD", and "AB" becomes "AB\0\0".
        /// Since code page 1252 is single-byte, exactly strLen bytes are written. A missing key
        /// writes strLen zero bytes, and a non-string Value throws on the cast.
        /// </summary>
        private static void EncodeValueString(String key, int strLen, List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            object objValue = globals.FirstOrDefault(q => q.Key == key)?.Value;
            string value = objValue != null ? (String)objValue : new string('\0', strLen);
            if (value.Length < strLen)
            {
                value += new string('\0', strLen - value.Length);
            }
            else
            {
                if (value.Length > strLen) value = value.Substring(0, strLen);
            }

            Byte[] stringBytes = LegacyEncoding.GetBytes(value);
            printQueue.AddRange(stringBytes);
        }
        /// <summary>
        /// A missing key writes 0. Otherwise the converted value must unbox as Int32 and is written
        /// as 4 bytes.
        /// </summary>
        private static void EncodeValueInt(String key, List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            object objValue = globals.FirstOrDefault(q => q.Key == key)?.Value;
            Int32 value = objValue != null ? (Int32)Conversion.ConvertTo(ValType.Integer, objValue) : 0;
            Byte[] intbytes = BitConverter.GetBytes(value);
            printQueue.AddRange(intbytes);
        }
        private static void EncodeValueUInt(String key, List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            object objValue = globals.FirstOrDefault(q => q.Key == key)?.Value;
            UInt32 value = objValue != null ? (UInt32)Conversion.ConvertTo(ValType.UnsignedInteger, objValue) : 0;
            Byte[] uintbytes = BitConverter.GetBytes(value);
            printQueue.AddRange(uintbytes);
        }
        /// <summary>
        /// A missing key writes 0. Otherwise the converted value is unboxed as Int16 and written as
        /// 2 bytes.
        /// </summary>
        private static void EncodeValueShort(String key, List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            object objValue = globals.FirstOrDefault(q => q.Key == key)?.Value;
            Int16 value = objValue != null ? (Int16)Conversion.ConvertTo(ValType.Short, objValue) : (Int16)0;
            Byte[] shortbytes = BitConverter.GetBytes(value);
            printQueue.AddRange(shortbytes);
        }
        private static void EncodeValueUShort(String key, List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            object objValue = globals.FirstOrDefault(q => q.Key == key)?.Value;
            UInt16 value = objValue != null ? (UInt16)Conversion.ConvertTo(ValType.UnsignedShort, objValue) : (UInt16)0;
            Byte[] ushortbytes = BitConverter.GetBytes(value);
            printQueue.AddRange(ushortbytes);
        }
        /// <summary>
        /// A missing key writes a zero byte. Otherwise the converted value must unbox as Byte.
        /// </summary>
        private static void EncodeValueByte(String key, List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            object objValue = globals.FirstOrDefault(q => q.Key == key)?.Value;
            Byte value = objValue != null ? (Byte)Conversion.ConvertTo(ValType.Byte, objValue) : (Byte)0;
            printQueue.Add(value);
        }
        /// <summary>
        /// The signed value is reinterpreted as its raw byte, so -56 is written as 200, undoing the
        /// reader's cast.
        /// </summary>
        private static void EncodeValueSByte(String key, List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            object objValue = globals.FirstOrDefault(q => q.Key == key)?.Value;
            SByte value = objValue != null ? (SByte)Conversion.ConvertTo(ValType.SignedByte, objValue) : (SByte)0;
            printQueue.Add((byte)value);
        }
        /// <summary>
        /// A missing date is written as the current time. The seconds since 1970-01-01 are cast to
        /// int, which drops any fraction, so 1.9 seconds past midnight is written as 1.
        /// </summary>
        private static void EncodeValueDate(String key, List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            object objValue = globals.FirstOrDefault(q => q.Key == key)?.Value;
            DateTime value = objValue != null ? (DateTime)objValue : DateTime.Now;
            byte[] dateBytes = BitConverter.GetBytes((int)(value - new DateTime(1970, 1, 1)).TotalSeconds);
            printQueue.AddRange(dateBytes);
        }
        /// <summary>
        /// A missing key writes 'E'. Otherwise the stored byte is turned back into the enum, and
        /// only FR writes 'F'.
        /// </summary>
        private static void EncodeValueLanguage(String key, List<Byte> printQueue, IEnumerable<IGlobalValue> globals)
        {
            object objValue = globals.FirstOrDefault(q => q.Key == key)?.Value;
            LanguageEnum enumValue = objValue != null ? (LanguageEnum)Conversion.ConvertTo(ValType.Byte, objValue) : LanguageEnum.EN;
            Byte value = enumValue == LanguageEnum.FR ? Convert.ToByte('F') : Convert.ToByte('E');
            printQueue.Add(value);
        }
    }
}
