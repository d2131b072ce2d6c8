/*
 * Round-trips return data through the print-queue byte form. ConvertToPrintQueue writes a sample
 * page with globals and typed fields as bytes, and ConvertToCalcData reads those bytes back.
 * Re-encoding the result must give the same bytes for each tax type. A second test inserts junk
 * before the page and expects the reader to step over it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Calc;
using BRINEMEX.Portable.Common;
using Xunit;

namespace Program.Tests.Portable
{
    public class PrintQueuePortTests
    {
        /// <summary>
        /// The sample covers globals of four value types and one page with five fields. Its fields
        /// include accented text, a tick with no value, a paragraph whose children hold a byte and
        /// two ushorts, and a table field with one cents child.
        /// </summary>
        private static xReturnData Sample()
        {
            var data = new xReturnData();
            data.Globals.Add(xGlobalValue.Create("ClientNumber", 42, ValType.Integer));
            data.Globals.Add(xGlobalValue.Create("Name", "Côté", ValType.String));
            data.Globals.Add(xGlobalValue.Create("Language", (byte)LanguageEnum.fr, ValType.Byte));
            data.Globals.Add(xGlobalValue.Create("Date", new DateTime(2024, 1, 1), ValType.Date));
            var page = new xPage { ID = "T1A", Instance = 1, PrintReason = 2 };
            page.Fields.Add(new xField { ID = 101, Code = CalcValueCode.Dollars, Value = 1234 });
            page.Fields.Add(new xField { ID = 102, Code = CalcValueCode.Numeric, Value = "l’impôt" });
            page.Fields.Add(new xField { ID = 103, Code = CalcValueCode.Tick });
            page.Fields.Add(new xField { ID = 104, Code = CalcValueCode.Paragraph, Children = new List<xField> {
                new xField { Value = (byte)3 }, new xField { Value = (ushort)7 }, new xField { Value = (ushort)9 } } });
            page.Fields.Add(new xField { ID = 105, Code = CalcValueCode.TableField, Children = new List<xField> {
                new xField { ID = 1, Code = CalcValueCode.Cents, Value = 99 } } });
            data.Pages.Add(page);
            return data;
        }

        [Theory]
        [InlineData(TaxTypeEnum.T1)]
        [InlineData(TaxTypeEnum.T2)]
        [InlineData(TaxTypeEnum.T3)]
        [InlineData(TaxTypeEnum.T5013)]
        public void QueueReadsBackToTheSameReturnData(TaxTypeEnum taxType)
        {
            // The same taxType is used for writing and reading, so each InlineData case checks one
            // format in both directions.
            var queue = PrintQueuePort.ConvertToPrintQueue(Sample(), taxType);

            var data = PrintQueuePort.ConvertToCalcData(queue, taxType);

            // Byte-for-byte equality of the second encoding shows that nothing written is lost or
            // changed by reading.
            Assert.Equal(queue, PrintQueuePort.ConvertToPrintQueue(data, taxType));
            var fields = data.Pages.Single().Fields;
            Assert.Equal(1234, fields[0].Value);
            Assert.Equal("l’impôt", fields[1].Value);
            // fields[4] is the table field, so its only child must keep the cents value 99.
            Assert.Equal(99, fields[4].Children.Single().Value);
            Assert.Equal((byte)LanguageEnum.fr, data.Globals.Single(g => g.Key == "Language").Value);
        }

        [Fact]
        public void BytesBeforeTheFirstPageAreSkipped()
        {
            var queue = PrintQueuePort.ConvertToPrintQueue(Sample(), TaxTypeEnum.T1).ToList();
            // The insertion point is the first byte equal to 228, which the test calls header.
            int header = queue.IndexOf(228);
            // These five bytes sit before that point. The asserts below expect one page with its
            // ID and all five fields, so the reader must skip them.
            queue.InsertRange(header, new byte[] { 1, 7, 0, 0, 99 });

            var data = PrintQueuePort.ConvertToCalcData(queue.ToArray(), TaxTypeEnum.T1);

            Assert.Equal("T1A", data.Pages.Single().ID);
            Assert.Equal(5, data.Pages.Single().Fields.Count);
        }
    }
}
