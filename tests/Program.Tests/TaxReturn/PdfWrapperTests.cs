using System;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.Portable.Calc;
using BRINEMEX.Portable.Result;
using MelvaBex.CATax.TaxReturn;
using Xunit;

namespace Program.Tests.TaxReturn
{
    /// <summary>
    /// A return rendered as screen pages, as a PDF, a blank form and an e-file buffer, through
    /// 013's PdfWrapper with the NextGenPDF stand-in beneath.
    /// </summary>
    public class PdfWrapperTests
    {
        [Fact]
        public void AReturnIsRenderedAsPagesPdfBlankFormAndBuffer()
        {
            var request = new DataRequest(Guid.Empty, Guid.NewGuid(), TaxTypeEnum.T1, 2024);
            var data = new xReturnData { HasTaxReturn = true };
            data.Pages.Add(new xPage { ID = "T1A", Instance = 1, Fields = { new xField { ID = 10, Value = "Jane", Type = ValType.String } } });
            data.Pages.Add(new xPage { ID = "S1X", Instance = 2 });
            data.Buffers[BufferType.EFileCRA.ToString()] = "EFILE RECORDS";

            var pages = (xTaxReturn)PdfWrapper.GetTaxReturn(request, data, new[] { ReturnOptions.ShowColors });
            Assert.Equal(new[] { "T1A", "S1X" }, pages.TaxForms.Select(f => f.ID));
            Assert.Equal((ushort)2, pages.TaxForms[1].Page);
            // The markup is split into one page per form, in order.
            Assert.All(pages.TaxForms, f => Assert.NotEmpty(f.Markup));
            Assert.NotEqual(pages.TaxForms[0].Markup, pages.TaxForms[1].Markup);

            // The PDF comes back as bytes; the filter is handed on: the filtered PDF is shorter.
            var pdf = PdfWrapper.GetPDF(request, data, null, null);
            Assert.InRange(PdfWrapper.GetPDF(request, data, null, new[] { 2 }).Length, 1, pdf.Length - 1);

            Assert.Equal("T4A", ((xTaxReturn)PdfWrapper.GetBlankForm(request, "T4A", null)).TaxForms.Single().ID);
            Assert.Null(PdfWrapper.GetBlankForm(request, "T4", null));
            Assert.Equal("EFILE RECORDS", PdfWrapper.ExpandBuffer(request, data, BufferType.EFileCRA, null));
            Assert.Null(PdfWrapper.ExpandBuffer(request, data, BufferType.EFileMRQ, null));

            // A return without pages is not rendered.
            Assert.Null(PdfWrapper.GetTaxReturn(request, new xReturnData { HasTaxReturn = true }, null));
        }
    }
}
