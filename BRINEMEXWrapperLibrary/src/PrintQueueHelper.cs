/*
 * Reads a print queue into return data and serializes that data to XML. Before serializing, every
 * long-form text value is cut at its first control character in the range 0x00 to 0x08. Cleaning
 * walks the globals, then each page's fields, recursing through child fields at any depth. It
 * changes the passed object in place, so GetReturnDataXml alters the caller's xReturnData.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace BRINEMEXWrapperLibrary
{
    using System.Runtime.Serialization;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Portable;
    using BRINEMEX.Portable.Calc;

    public class PrintQueueHelper
    {
        public static xReturnData GetReturnData(byte[] printQueue, TaxTypeEnum taxType)
        {
            // The pages are read as well as the header globals.
            return PrintQueuePort.ConvertToCalcData(printQueue, taxType, hasTaxReturn: true);
        }

        public static string GetReturnDataXml(xReturnData data)
        {
            // Special fix: Discard anything after 0x0000
            CleanGlobals(data);

            // Special fix: Discard anything after 0x0000
            CleanData(data);

            var settings = new XmlWriterSettings { Encoding = Encoding.UTF8 };
            var serializer = new DataContractSerializer(typeof(xReturnData));

            var stringBuilder = new StringBuilder();
            using (var xmlWriter = XmlWriter.Create(stringBuilder, settings))
            {
                serializer.WriteObject(xmlWriter, data);
                // Flush pushes buffered output into the StringBuilder before it is read. The
                // return inside the using block still disposes the writer afterwards.
                xmlWriter.Flush();
                return stringBuilder.ToString();
            }
        }

        static readonly char[] CharactersToDiscard = new[]
            {
                (char)0x0000, (char)0x0001, (char)0x0002, (char)0x0003,
                (char)0x0004, (char)0x0005, (char)0x0006, (char)0x0007,
                        (char)0x0008,
            };

        private static void CleanGlobals(xReturnData data)
        {
            // Only the top-level globals are cleaned; no child values are visited here.
            for (var g = 0; g < data.Globals.Count; g++)
            {
                var global = data.Globals[g];
                // Only long-form values that hold a string are touched. Other types and non-string
                // values stay as they are.
                if (global.Type == ValType.LongFormType)
                {
                    var value = (global.Value as string);
                    if (value != null)
                    {
                        var index = value.IndexOfAny(CharactersToDiscard);
                        if (index >= 0)
                        {
                            global.Value = value.Substring(0, index);
                        }
                    }
                }
            }
        }
        private static void CleanData(xReturnData data)
        {
            for (var p = 0; p < data.Pages.Count; p++)
            {
                for (var f = 0; f < data.Pages[p].Fields.Count; f++)
                {
                    var field = data.Pages[p].Fields[f];
                    if (field.Type == ValType.LongFormType)
                    {
                        var value = field.Value as string;
                        if (value != null)
                        {
                            var index = value.IndexOfAny(CharactersToDiscard);
                            if (index >= 0)
                            {
                                field.Value = value.Substring(0, index);
                            }
                        }
                    }
                    // Children are cleaned whatever the parent's type, so a parent that is not
                    // long-form still has its long-form children trimmed.
                    CleanFields(field.Children);
                }
            }
        }

        /// <summary>
        /// Same trimming for the child fields of tables, at every depth.
        /// </summary>
        private static void CleanFields(System.Collections.Generic.IEnumerable<xField> fields)
        {
            // A null child list ends the recursion, and the recursion goes as deep as the field
            // tree.
            if (fields == null)
            {
                return;
            }
            foreach (var field in fields)
            {
                var value = field.Value as string;
                if (field.Type == ValType.LongFormType && value != null)
                {
                    var index = value.IndexOfAny(CharactersToDiscard);
                    if (index >= 0)
                    {
                        field.Value = value.Substring(0, index);
                    }
                }
                CleanFields(field.Children);
            }
        }
    }
}
