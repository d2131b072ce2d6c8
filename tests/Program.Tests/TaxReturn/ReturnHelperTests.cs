/*
 * Tests ReturnHelper.BuildTaxReturn, which turns an XML form-information string and a list of
 * markup strings into an xTaxReturn. Forms come out in document order, their attributes mapped
 * onto enums, their field entries made into fields, and table entries grouped by table number and
 * instance. A shared DataRequest supplies the applicant and plan ids. The second test covers empty
 * input and forms the build refuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable.Result;
using MelvaBex.CATax.TaxReturn.Helper;
using Xunit;

namespace Program.Tests.TaxReturn
{
    /// <summary>
    /// 013: the renderer's form information read into a tax return (ReturnHelper.BuildTaxReturn).
    /// </summary>
    public class ReturnHelperTests
    {
        /// <summary>
        /// ApplicantID 2 is expected back on the built return, so this value is what the first
        /// assertion checks.
        /// </summary>
        static readonly DataRequest Request = new DataRequest(Guid.Empty, Guid.NewGuid(), TaxTypeEnum.T1, 2024) { ApplicantID = 2, PlanID = 1 };

        /// <summary>
        /// The assertions fix how attributes are read. pn gives Page, pi gives Instance, o=L gives
        /// Landscape, and tp, te and tv give the print, e-file and page jurisdictions. On each X
        /// entry, t, b, l and r give the position, and tn, ti and ln give the table, its instance
        /// and the line.
        /// </summary>
        const string FormInfo = @"<R>
  <F pid=""T1A"" pn=""1"" pi=""2"" o=""L"" tp=""F"" te=""Q"" tv=""A"" ft=""Jacket"">
    <N>T1 General</N>
    <PD><D>FederalCRA</D><D>ClientCopy</D></PD>
    <FS>
      <X fn=""10"" ft=""234"" t=""100"" b=""130"" l=""5"" r=""55""><L>help/10</L><D>12.50</D></X>
      <X fn=""11"" ft=""152"" tn=""7"" ti=""1"" ln=""1""><D>X</D></X>
      <X fn=""12"" ft=""229"" tn=""7"" ti=""1"" ln=""2""><D>2024-04-30</D></X>
      <X fn=""11"" tn=""7"" ti=""2"" ln=""1""></X>
    </FS>
  </F>
  <F pid=""TP1"" ft=""Letter""><N>Letter</N></F>
</R>";

        [Fact]
        public void FormInformationBecomesTheFormsFieldsAndTablesOfTheReturn()
        {
            // Only one markup string is passed for two forms. The first form takes it, and the
            // letter is left with null markup.
            var taxReturn = (xTaxReturn)ReturnHelper.BuildTaxReturn(Request, FormInfo, new List<string> { "<svg>1</svg>" });

            Assert.Equal(2, taxReturn.ApplicantID);
            Assert.Equal(new[] { "T1A", "TP1" }, taxReturn.TaxForms.Select(f => f.ID));

            var form = taxReturn.TaxForms[0];
            Assert.Equal("T1 General", form.Name);
            Assert.Equal((ushort)1, form.Page);
            Assert.Equal((short)2, form.Instance);
            Assert.Equal(TaxFormOrientation.Landscape, form.Orientation);
            Assert.Equal(new[] { TaxFormJurisdiction.Federal, TaxFormJurisdiction.Quebec, TaxFormJurisdiction.Alberta },
                new[] { form.PageJurPrint, form.PageJurEFile, form.PageJur });
            Assert.Equal(TaxFormType.Jacket, form.FormType);
            Assert.Equal(new List<TaxFormDestination> { TaxFormDestination.FederalCRA, TaxFormDestination.ClientCopy }, form.PrintingDestinations);
            Assert.Equal("<svg>1</svg>", form.Markup);

            // One field on its own, then table 7 twice: its instances 1 (two lines) and 2.
            Assert.Equal(3, form.Fields.Count);
            var amount = form.Fields[0];
            Assert.Equal(10, amount.ID);
            // ft 234 is expected as CentsCode. In the table below, 152 becomes TickCode and 229
            // becomes DateCode.
            Assert.Equal(FormFieldCode.CentsCode, amount.Code);
            Assert.Equal("12.50", amount.Value);
            Assert.Equal("help/10", amount.Link);
            // Height is b − t = 130 − 100 = 30, and width is r − l = 55 − 5 = 50.
            Assert.Equal(30, amount.Position.Height);
            Assert.Equal(50, amount.Position.Width);
            Assert.Null(amount.Instance);

            // The three X entries with tn=7 become two table fields, one per ti value. Instance 1
            // holds its two lines as children ordered by ln, and the ti=2 entry becomes a separate
            // table field.
            var table = form.Fields[1];
            Assert.Equal(7, table.ID);
            Assert.Equal((short)1, table.Instance);
            Assert.Equal(new List<FormFieldCode> { FormFieldCode.TickCode, FormFieldCode.DateCode }, table.Children.Select(c => c.Code).ToList());
            Assert.Equal(new short?[] { 1, 2 }, table.Children.Select(c => c.Instance));
            Assert.Equal((short)2, form.Fields[2].Instance);
            // That last X has no D element and no ft, and its value is expected as an empty string
            // rather than null.
            Assert.Equal(string.Empty, form.Fields[2].Children.Single().Value);

            // A form that leaves its attributes out keeps the defaults and gets no markup.
            var letter = taxReturn.TaxForms[1];
            Assert.Equal(TaxFormOrientation.Portrait, letter.Orientation);
            Assert.Equal(TaxFormJurisdiction.NA, letter.PageJur);
            Assert.Null(letter.Markup);
        }

        [Fact]
        public void NoFormInformationGivesNoReturnAndABadFormStopsTheBuild()
        {
            // An empty form-information string gives null rather than an exception.
            Assert.Null(ReturnHelper.BuildTaxReturn(Request, "", null));
            // A form with only pid T1, and a form with ft=Poster, are both expected to throw
            // ArgumentException and stop the whole build.
            Assert.Throws<ArgumentException>(() => ReturnHelper.BuildTaxReturn(Request, @"<R><F pid=""T1""/></R>", null));
            Assert.Throws<ArgumentException>(() => ReturnHelper.BuildTaxReturn(Request, @"<R><F pid=""T1A"" ft=""Poster""/></R>", null));
        }
    }
}
