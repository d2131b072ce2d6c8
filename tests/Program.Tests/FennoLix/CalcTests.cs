/*
 * Drives FennoLix's Tables 2, 3 and 4 through the main window and checks the text each calculation
 * writes into grid cells and labels. The Collection attribute groups these tests with the other
 * FennoLix tests, so xUnit runs them one at a time.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using FennoLix.Forms;
using FennoLix.Tableaux.T2;
using Xunit;

namespace Program.Tests.FennoLix
{
    /// <summary>The calculations of Tables 2, 3 and 4 with their branches.</summary>
    [Collection("FennoLix")]
    public class CalcTests
    {
        [Fact]
        public void AcbLedgerRowsCarryTheAverageCostThroughBuySellSplitAndReverse()
        {
            MainForm f = Ui.Start();
            f.pref.taxyear = 2025;
            var s = new S02(f, "ABC");
            // 100 shares at 10 give an ACB of 1,000. The buy of 100 at 20 raises the total to
            // 3,000, which is 15 a share over 200 shares.
            s.Populate_From_Excel(new List<string[]>
            {
                new[] { "", "10/01/2024", "Opening", "100", "10" },
                new[] { "", "01/02/2025", "Buy", "100", "20" },
                new[] { "", "03/15/2025", "Sell", "50", "", "", "", "", "1000", "", "25", "" },
                new[] { "", "04/01/2025", "Sell", "500", "", "", "", "", "10", "", "", "" },
                new[] { "", "05/01/2025", "Stock split", "", "", "", "", "2", "", "", "", "" },
                new[] { "", "06/01/2025", "Reverse split", "", "", "", "", "3", "", "", "", "" },
            });
            DataGridViewRowCollection rows = s.data.Rows;
            Assert.Equal("3,000.00", rows[1].Cells["total"].Value);
            // Selling 50 takes 50 × 15 = 750 of ACB. The gain 1,000 − 750 − 25 = 225 shows that
            // the 25 on that line is deducted.
            Assert.Equal("750.00", rows[2].Cells["acb"].Value);
            Assert.Equal("225.00", rows[2].Cells["gain"].Value);
            Assert.NotEqual(string.Empty, rows[3].Cells["share"].ErrorText); // more than held
            // After the refused sale 150 shares remain. The split by 2 makes 300, and the reverse
            // split by 3 makes 100. The 2,250 of ACB left (3,000 − 750) averages 22.50 over 100
            // shares.
            Assert.Equal("300.0000", rows[4].Cells["share"].Value);
            Assert.Equal("100.0000", rows[5].Cells["share"].Value);
            Assert.Equal("22.50", rows[5].Cells["average"].Value);
            Ventes v = s.Get_Vente();
            Assert.Equal(225, v.gain, 2); // the refused sale counts no proceeds
            Assert.Equal(1000, v.proceed, 2);
        }

        [Fact]
        public void BondInterestFollowsTheYearLengthAndCapsTheDaysHeld()
        {
            MainForm f = Ui.Start();
            f.menu_T03.PerformClick();
            for (int i = 0; i < 3; i++) { Ui.Click(f.s03, "btnAddBill"); }
            DataGridViewRowCollection rows = f.s03.data.Rows;
            void Set(int r, string date, string days) { rows[r].Cells["date"].Value = date; rows[r].Cells["acb"].Value = "1000"; rows[r].Cells["effectivedate"].Value = "10"; rows[r].Cells["dayshold"].Value = days; }
            Set(0, "01-01-2025", "73");   // 365-day year: 1000 * 10% * 73 / 365
            Set(1, "01-01-2024", "400");  // leap year: days capped at 366
            Set(2, "", "73");             // no year: 365 days
            f.s03.btnRecalc.PerformClick();
            Assert.Equal("20.00", rows[0].Cells["interest"].Value);
            // 400 days are cut to the 366 of a leap year, so 1000 × 10% × 366 / 366 = 100.
            Assert.Equal(366, rows[1].Cells["dayshold"].Value);
            Assert.Equal("100.00", rows[1].Cells["interest"].Value);
            Assert.Equal("20.00", rows[2].Cells["interest"].Value);
            Assert.Equal(f.s03.response[0], rows[2].Cells["leap"].Value);
            // The fourth row is the total after three bills: 20 + 100 + 20 = 140.
            Assert.Equal("140.00", rows[3].Cells["interest"].Value);
        }

        [Fact]
        public void AChosenPeriodEndSplitsTheRestIntoExpiredAndCarriedForward()
        {
            MainForm f = Ui.Start();
            f.fopen.cboTaxYear.SelectedItem = "2025";
            f.menu_T04.PerformClick();
            string[][] receipts = { new[] { "10-01-2024", "100" }, new[] { "20-03-2025", "500" }, new[] { "05-12-2025", "300" }, new[] { "15-02-2026", "50" } };
            for (int r = 0; r < receipts.Length; r++) { Ui.Type(f.s04.data, r, "date", receipts[r][0], "fed_amount", receipts[r][1]); }

            f.s04.btnCalcAll.PerformClick(); // the best end first (Table 4's job test), then another
            // With this end only the 500 lies in the window, and 300 + 50 = 350 falls after it.
            f.s04.cboDate.SelectedItem = "20/03/2025";
            Assert.Equal("500.00", f.s04.lblAmountProposeFed.Text);  // 21/03/2024 .. 20/03/2025
            Assert.Equal("100.00", f.s04.lblAmountPerduFed.Text);    // before the window
            Assert.Equal("350.00", f.s04.lblAmountReportFed.Text);   // after it
        }
    }
}
