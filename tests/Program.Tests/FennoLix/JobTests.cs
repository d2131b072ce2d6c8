/*
 * Runs FennoLix's jobs through the controls and fields of a MainForm: a second start, login and
 * client search, editing Tables 1 to 4, and saving and opening client files. Also covers carrying
 * ledgers into a new year, Excel save and import, export to the host, language and shortcut
 * switches, and quitting. Each test clicks menu items and buttons, types into grid cells and
 * answers dialogs, then reads the same grids, labels and fields back. The Excel tests need Excel,
 * and the file tests write into temporary folders or the Documents folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using FennoLix.Forms;
using FennoLix.Utiles;
using Excel = Microsoft.Office.Interop.Excel;
using Xunit;

namespace Program.Tests.FennoLix
{
    /// <summary>FennoLix's jobs through the main window's own objects.</summary>
    [Collection("FennoLix")]
    public class JobTests
    {
        [Fact]
        public void SecondStartWarnsInTheChosenLanguage()
        {
            // A running FennoLix holds the mutex; the second start warns in its language.
            using (new System.Threading.Mutex(true, "FennoLix", out _))
                Ui.Run(() => typeof(MainForm).Assembly.GetType("FennoLix.Forms.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "/F" } }), DialogResult.OK);
            // The French text shows that /F chose the language of the warning.
            Assert.Contains("déjà ouvert", Ui.Messages.Last());
        }

        [Fact] // With the no-match mistake and a family file with no client
        public void LogInThenSearchBySinIdAndNameAndLoad()
        {
            MainForm f = Ui.Start();
            string data = Ui.DataFolder();
            // Client 1007's family file holds only an empty FAMILY element, and it is written
            // before login.
            File.WriteAllText(data + "T1/2025/family-1007.xml", "<FAMILY>\n</FAMILY>");
            Ui.Login(f, data);
            Assert.True(f.requete.connexion_active);
            // A SIN typed with dashes still finds client 1001.
            Ui.Search(f, "046-454-286");
            Assert.Equal("1001", f.fsearch.dataClient.Rows[0].Cells[0].Value);
            Ui.Search(f, "1002");
            Assert.Equal("Jean", f.fsearch.dataClient.Rows[0].Cells[2].Value);
            // A name with no match brings up a message, answered OK, that names the search text.
            Ui.Run(() => Ui.Search(f, "Zzz"), DialogResult.OK);
            Assert.Contains("Cannot find Zzz", Ui.Messages.Last());
            Ui.Search(f, "trem");
            // A partial name matches three clients.
            Assert.Equal(3, f.fsearch.dataClient.Rows.Count);

            f.fsearch.dataClient.CurrentCell = f.fsearch.dataClient.Rows[1].Cells[0];
            // The second result row is made current first, and then Data_Click is called with the
            // grid as sender. The asserts show that client 1002 loaded with a family of three.
            Shared.Call(f.fsearch, "Data_Click", f.fsearch.dataClient, EventArgs.Empty);
            Assert.Equal("1002", f.client.id);
            Assert.Equal("Tremblay", f.txtClientLast.Text);
            Assert.Equal(3, f.client.famille.Count);
        }

        [Fact]
        public void Table1SumsItsRowsAndEditsLines()
        {
            MainForm f = Ui.Start();
            f.menu_T01.PerformClick();
            // Proceeds of 1,000 at a rate of 1.35 give 1,350 of proc_ca, and gain_us is 1,000 −
            // 800 = 200.
            Ui.Type(f.s01.data, 0, "shares", "10", "proc_us", "1000", "proc_rate", "1.35", "sell_us", "800");
            // The last row of the grid is the total row.
            DataGridViewRow total = f.s01.data.Rows[f.s01.data.Rows.Count - 1];
            Assert.Equal("1,350.00", total.Cells["proc_ca"].Value);
            Assert.Equal("550.00", total.Cells["gain_ca"].Value);
            Assert.Equal("200.00", total.Cells["gain_us"].Value);
            // Editing a cell marks the client data as changed.
            Assert.True(f.fct.infochange);

            f.s01.btnAdd.PerformClick();
            // There is one line plus the total before, so Add makes three rows.
            Assert.Equal(3, f.s01.data.Rows.Count);
            f.s01.data.CurrentCell = f.s01.data.Rows[0].Cells[1];
            f.s01.btnDelete.PerformClick();
            Assert.Equal(2, f.s01.data.Rows.Count);
            // Deleting the only filled line leaves the total empty; total still refers to the last
            // row.
            Assert.Null(total.Cells["proc_ca"].Value);
        }

        [Fact] // The last line above Total deleted
        public void Table1DeletesTheLastLineAndSumsTheRest()
        {
            MainForm f = Ui.Start();
            f.menu_T01.PerformClick();
            f.s01.btnAdd.PerformClick();
            Ui.Type(f.s01.data, 0, "proc_us", "1000", "proc_rate", "1");
            Ui.Type(f.s01.data, 1, "proc_us", "500", "proc_rate", "1");
            // Row 1 is the last line above the total. After it is deleted, the total moves to
            // index 1 and holds only the remaining 1,000.
            f.s01.data.CurrentCell = f.s01.data.Rows[1].Cells[1];
            f.s01.btnDelete.PerformClick();
            Assert.Equal(2, f.s01.data.Rows.Count);
            Assert.Equal("1,000.00", f.s01.data.Rows[1].Cells["proc_ca"].Value);
        }

        [Fact]
        public void Table2SheetsAreAddedRenamedAndDeleted()
        {
            MainForm f = Ui.Start();
            // name builds a dialog handler that types the sheet name into the Facb dialog and
            // closes it with OK.
            Action<Form> name(string n) => d => { ((Facb)d).txtName.Text = n; d.DialogResult = DialogResult.OK; };
            Ui.Run(() => f.menu_T02_Add.PerformClick(), name("XYZ"));
            Ui.Run(() => f.menu_T02_Add.PerformClick(), name("ABC"));
            // A repeated name needs a further OK for the message it brings up, and the list stays
            // at two sheets.
            Ui.Run(() => f.menu_T02_Add.PerformClick(), name("ABC"), DialogResult.OK);
            // Sheets are kept in name order, not in the order they were added.
            Assert.Equal(new[] { "ABC", "XYZ" }, f.table_2.Select(t => t.lblShare.Text));
            Ui.Run(() => f.Sheet_2_Rename(f.table_2[0]), name("BCE"));
            Assert.Equal(new[] { "BCE", "XYZ" }, f.comb_T02.Items.Cast<string>());
            Ui.Run(() => f.Sheet_2_Rename(f.table_2[1]), name("XYA")); // not the current sheet
            Assert.Equal(new[] { "BCE", "XYA" }, f.comb_T02.Items.Cast<string>());
            // Deleting asks for confirmation, answered Yes.
            Ui.Run(() => f.Sheet_2_Delete(f.table_2[1]), DialogResult.Yes);
            Assert.Equal("BCE", f.table_2.Single().lblShare.Text);
        }

        [Fact]
        public void Table3AddsBillsAndNotesAndWorksOutInterest()
        {
            MainForm f = Ui.Start();
            f.menu_T03.PerformClick();
            Ui.Click(f.s03, "btnAddBill");
            Ui.Click(f.s03, "btnAddnote");
            // A bill and a note, plus the total row.
            Assert.Equal(3, f.s03.data.Rows.Count);
            Ui.Type(f.s03.data, 0, "date", "15-06-2025", "facevalue", "1000", "acb", "1000", "proceed", "1050", "effectivedate", "5", "dayshold", "73");
            f.s03.btnRecalc.PerformClick();
            // 1000 × 5% × 73 / 365 = 10 of interest. In the total row, proceeds of 1,050 less ACB
            // of 1,000 less that 10 leave the 40 of gains.
            Assert.Equal("10.00", f.s03.data.Rows[0].Cells["interest"].Value);
            Assert.Equal("40.00", f.s03.data.Rows[2].Cells["gains"].Value);
        }

        [Fact]
        public void Table4FindsTheBestTwelveMonthsOfTheFamily()
        {
            MainForm f = Ui.WithClient(Ui.DataFolder());
            f.menu_T04.PerformClick();
            // Ctrl+D while no line is current removes nothing.
            int lines = f.s04.data.Rows.Count;
            f.s04.data.CurrentCell = null;
            // ProcessCmdKey is protected, so it is invoked by reflection with a key-down message
            // for D and Control+D as the key data.
            typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(f.s04, new object[] { Message.Create(f.s04.Handle, 0x100, (IntPtr)Keys.D, IntPtr.Zero), Keys.Control | Keys.D });
            Assert.Equal(lines, f.s04.data.Rows.Count);
            f.s04.btnImportFamille.PerformClick();
            // Importing the family fills the dependant list with its three members, in this order.
            Assert.Equal(new[] { "Marie", "Jean", "Léa" }, f.s04.dependant);
            Ui.Type(f.s04.data, 0, "date", "10-01-2024", "fed_amount", "100");
            Ui.Type(f.s04.data, 1, "date", "20-03-2025", "fed_amount", "500");
            Ui.Type(f.s04.data, 2, "date", "05-12-2025", "fed_amount", "300");
            Ui.Type(f.s04.data, 3, "date", "15-02-2026", "fed_amount", "50");
            // The window that ends on the December receipt holds 500 + 300 = 800. The 100 before
            // it is lost, and the 50 after it is carried forward.
            f.s04.btnCalcAll.PerformClick();
            // The largest window ending in 2025, the earliest of equal ones; 2026 is out of reach.
            Assert.True(f.s04.calc.isCalc);
            Assert.Equal("05/12/2025", f.s04.cboDate.SelectedItem);
            Assert.Equal("800.00", f.s04.lblAmountProposeFed.Text);
            Assert.Equal("100.00", f.s04.lblAmountPerduFed.Text);
            Assert.Equal("50.00", f.s04.lblAmountReportFed.Text);
        }

        [Fact]
        public void NewSaveAsAndOpenWithTheSavePrompts()
        {
            MainForm f = Ui.Start();
            string dir = Ui.TempFolder("files");
            f.menu_T01.PerformClick();
            Ui.Type(f.s01.data, 0, "description", "BCE", "proc_us", "500");
            // Cancel on New's save prompt keeps the typed line.
            Ui.Run(() => f.menu_New.PerformClick(), DialogResult.Cancel);
            Assert.Equal("BCE", f.s01.data.Rows[0].Cells["description"].Value);

            Ui.Run(() => f.menu_SaveAs.PerformClick(), dir + "client_2019.dttk");
            Assert.True(File.Exists(dir + "client_2019.dttk"));
            // After Save As the data counts as saved, so Save is disabled.
            Assert.False(f.menu_Save.Enabled);
            // Nothing has changed since the save, so New clears the tables with no dialog to
            // answer.
            f.menu_New.PerformClick();
            Assert.Null(f.s01.data.Rows[0].Cells["description"].Value);

            Ui.Run(() => f.menu_Open.PerformClick(), dir + "client_2019.dttk");
            Assert.Equal("BCE", f.s01.data.Rows[0].Cells["description"].Value);
            Ui.Type(f.s01.data, 0, "proc_us", "700");
            // Open now meets an unsaved edit. Yes saves it first, so the reopened total shows 700.
            Ui.Run(() => f.menu_Open.PerformClick(), DialogResult.Yes, dir + "client_2019.dttk");
            Assert.Equal("700.00", f.s01.data.Rows[1].Cells["proc_ca"].Value);
        }

        [Fact] // A file holding another type than a saved client
        public void OpenRefusesAFileOfAnotherType()
        {
            MainForm f = Ui.Start();
            string file = Ui.TempFolder("files") + "other_2019.dttk";
            // The file holds a BinaryFormatter stream of Other, not a saved client.
            using (FileStream fs = File.Create(file)) { new BinaryFormatter().Serialize(fs, new Other()); }
            Ui.Run(() => f.menu_Open.PerformClick(), file, DialogResult.OK);
            Assert.Contains("cannot open the file", Ui.Messages.Last());
            // Built is set only by Other's OnDeserialized callback, so false means no Other was
            // built from the stream.
            Assert.False(Other.Built);
        }

        /// <summary>
        /// A serializable type whose static Built flag records whether any instance has finished
        /// deserializing.
        /// </summary>
        [Serializable]
        public class Other
        {
            internal static bool Built;
            [OnDeserialized] private void Done(StreamingContext context) { Built = true; }
        }

        [Fact] // A ledger with a day past 12, an undated sale and a Closing row
        public void ASavedLedgerOpensAsItWasSaved()
        {
            MainForm f = Ui.Start();
            string dir = Ui.TempFolder("files");
            Ui.Run(() => f.menu_T02_Add.PerformClick(), (Action<Form>)(d => { ((Facb)d).txtName.Text = "ABC"; d.DialogResult = DialogResult.OK; }));
            DataGridView data = f.table_2[0].data;
            Ui.Type(data, 0, "share", "100", "cost", "10");
            foreach (string[] row in new[] { new[] { "Buy", "01-02-2025", "share", "100", "cost", "20" }, new[] { "Sell", "15-03-2025", "share", "50", "proceed", "1000" },
                new[] { "Stock split", "05-05-2025", "factor", "2" }, new[] { "Reverse split", "06-06-2025", "factor", "3" }, new[] { "Sell", "10-10-2025", "share", "10", "proceed", "300" }, new[] { "Sell", "", "share", "20", "proceed", "500" } })
            {
                f.table_2[0].btnAdd.PerformClick();
                // Each new line gets its type and date first, then the row's own column and value
                // pairs.
                Ui.Type(data, data.Rows.Count - 1, new[] { "type", row[0], "date", row[1] }.Concat(row.Skip(2)).ToArray());
            }
            f.table_2[0].btnClosing.PerformClick();
            // Rows records the formatted text of date, type, share, total and gain for each row,
            // so the comparison covers what is shown as well as the values.
            string[] Rows() => data.Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", new[] { "date", "type", "share", "total", "gain" }.Select(c => r.Cells[c].FormattedValue))).ToArray();
            string[] saved = Rows();
            Ui.Run(() => f.menu_SaveAs.PerformClick(), dir + "client_2025.dttk");
            f.menu_New.PerformClick();
            Ui.Run(() => f.menu_Open.PerformClick(), dir + "client_2025.dttk");
            // Opening rebuilds the sheets, so the grid is fetched again before the comparison.
            data = f.table_2[0].data;
            Assert.Equal(saved, Rows());
        }

        [Fact]
        public void CarryforwardTakesEachLedgerFromLastYearsFile()
        {
            MainForm f = Ui.Start();
            string dir = Ui.TempFolder("files");
            f.fopen.cboTaxYear.SelectedItem = "2018";
            foreach (var sheet in new[] { new[] { "ABC", "100", "10" }, new[] { "XYZ", "50", "8" } })
            {
                Ui.Run(() => f.menu_T02_Add.PerformClick(), (Action<Form>)(d => { ((Facb)d).txtName.Text = sheet[0]; d.DialogResult = DialogResult.OK; }));
                Ui.Type(f.table_2[f.sheetindex].data, 0, "share", sheet[1], "cost", sheet[2]);
            }
            Ui.Run(() => f.menu_SaveAs.PerformClick(), dir + "client_2018.dttk");
            f.fopen.cboTaxYear.SelectedItem = "2019";
            f.menu_New.PerformClick();
            // New in the next year starts with no Table 2 sheets.
            Assert.Empty(f.table_2);

            // Report reads last year's file and opens each of its sheets again with one row: the
            // shares held, dated the first day of the new year.
            Ui.Run(() => f.menu_Report.PerformClick(), dir + "client_2018.dttk");
            Assert.Equal(new[] { "ABC", "XYZ" }, f.table_2.Select(t => t.lblShare.Text));
            Assert.Equal("50.0000", f.table_2[1].data.Rows[0].Cells["share"].Value);
            Assert.Equal("01-01-2019", f.table_2[1].data.Rows[0].Cells["date"].Value);
            // fullpath stays empty, so the file that was read is not taken as the current client
            // file.
            Assert.Equal(string.Empty, f.client.fullpath);
        }

        [Fact]
        public void ExcelSaveAsIsReadBackByExcelImport()
        {
            MainForm f = Ui.Start();
            Assert.True(f.mExcelSaveAs.Available && f.menu_Excel_Import.Available); // Excel is installed
            f.menu_T01.PerformClick();
            Ui.Type(f.s01.data, 0, "date", "15/03", "description", "BCE", "shares", "10", "proc_us", "1000", "proc_rate", "1.35", "sell_us", "800");
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // The Book files already in Documents are noted first, so only the books these menus
            // create are picked out and deleted.
            var before = Directory.GetFiles(docs, "Book*.xlsx");
            f.menu_Excel_Save_T01.PerformClick();
            string book = Directory.GetFiles(docs, "Book*.xlsx").Except(before).Single();
            // The pattern for all tables makes a second new book.
            f.menu_Excel_Patern_All.PerformClick();
            string[] books = Directory.GetFiles(docs, "Book*.xlsx").Except(before).ToArray();
            try
            {
                Assert.Equal(2, books.Length);
                // Reset_All empties the tables, so only the import can bring the line back.
                f.fct.Reset_All();
                Ui.Run(() => f.menu_Excel_Import.PerformClick(), book);
                DataGridViewRow row = f.s01.data.Rows[0];
                Assert.Equal("BCE", row.Cells["description"].Value);
                Assert.Equal("15/03", row.Cells["date"].Value);
                // 1000 × 1.35 = 1,350 is worked out again from the imported row.
                Assert.Equal("1,350.00", row.Cells["proc_ca"].Value);
            }
            finally { foreach (string made in books) File.Delete(made); }
        }

        [Fact] // Tables 4 and 3 saved to Excel
        public void ExcelSaveAsWritesTheDatesAndMemberAsEntered()
        {
            MainForm f = Ui.WithClient(Ui.DataFolder());
            f.menu_T04.PerformClick();
            f.s04.btnImportFamille.PerformClick();
            Ui.Type(f.s04.data, 0, "client", "Jean", "date", "20-03-2025", "fed_amount", "500");
            f.menu_T03.PerformClick();
            Ui.Click(f.s03, "btnAddBill");
            Ui.Type(f.s03.data, 0, "date", "15-06-2025", "acb", "1000", "effectivedate", "10", "dayshold", "73");
            // Saved opens the workbook for the menu item in a new Excel application and takes its
            // first worksheet; Excel counts sheets from 1.
            Excel.Worksheet Saved(ToolStripItem menu) => new Excel.Application().Workbooks.Open(Ui.SavedBook(menu)).Worksheets[1];
            Excel.Worksheet t4 = Saved(f.menu_Excel_Save_T04), t3 = Saved(f.menu_Excel_Save_T03);
            // The data starts on row 3. In Table 4 the member is in column 2 and the date in
            // column 3, and the date reads back as a DateTime, not as text.
            Assert.Equal("Jean", t4.Cells[3, 2].Value);
            Assert.Equal(new DateTime(2025, 3, 20), t4.Cells[3, 3].Value);
            Assert.Equal(new DateTime(2025, 6, 15), t3.Cells[3, 2].Value);
            // Writing the book leaves the table's own type list unchanged.
            Assert.Equal("Bond", f.s03.types[0]); // the table's own types stay as they were
        }

        [Fact] // Table 3 imported from Excel
        public void ExcelImportOfTable3GivesItsDatesAndTotals()
        {
            MainForm f = Ui.Start();
            f.menu_T03.PerformClick();
            Ui.Click(f.s03, "btnAddBill");
            // The line is dated in a leap year. It is saved to Excel, then the tables are reset
            // and the book is imported.
            Ui.Type(f.s03.data, 0, "date", "15-06-2024", "acb", "1000", "effectivedate", "10", "dayshold", "73");
            string book = Ui.SavedBook(f.menu_Excel_Save_T03);
            f.fct.Reset_All();
            Ui.Run(() => f.menu_Excel_Import.PerformClick(), book);
            DataGridViewRowCollection rows = f.s03.data.Rows;
            Assert.Equal("15-06-2024", rows[0].Cells["date"].Value);
            // 1000 × 10% × 73 / 366 = 19.945, shown as 19.95, so the imported line uses the
            // leap-year length.
            Assert.Equal("19.95", rows[0].Cells["interest"].Value); // 366 days in 2024
            Assert.Equal("19.95", rows[rows.Count - 1].Cells["interest"].Value);
            // An import counts as a change to the client data.
            Assert.True(f.fct.infochange);
        }

        [Fact]
        public void ExportSendsTheTablesToTheHostWithItsReport()
        {
            string data = Ui.DataFolder();
            MainForm f = Ui.WithClient(data);
            f.menu_T01.PerformClick();
            Ui.Type(f.s01.data, 0, "description", "BCE", "shares", "10", "proc_us", "1000", "sell_us", "800");
            // The working path is the data folder, where the family and report files read below
            // are found.
            f.pref.workingpath = data;
            // The export's first prompt is answered No; then chk01 selects Table 1 in the import
            // window.
            Ui.Run(() => f.menu_Export_Data.PerformClick(), DialogResult.No);
            f.fimport.chk01.Checked = true;
            Ui.Run(() => f.fimport.btnImport.PerformClick(), DialogResult.OK);
            Assert.Contains("success", Ui.Messages.Last());

            string family = File.ReadAllText(data + "T1/2025/family-1001.xml");
            // The 1,000 of proceeds reaches client 1001's family file, and the report shows it
            // with thousands formatting.
            Assert.Contains("13789", family);
            Assert.Contains("1000", family);
            string report = File.ReadAllText(Directory.GetFiles(data, "rapports_1001_*.txt").Single());
            Assert.Contains("Proceed     : 1,000.00", report);
        }

        [Fact]
        public void LanguageShortcutsAndWorkTimer()
        {
            MainForm f = Ui.Start("E");
            // mLanguage switches English to French. The captions of the tables follow, including
            // the summary text in Table 1's total row.
            f.mLanguage.PerformClick();
            Assert.Equal("F", f.pref.program_langue);
            Assert.Equal("Recalculer", f.s01.btnRecalc.Text);
            Assert.Equal("Voir le sommaire", f.s01.data.Rows[f.s01.data.Rows.Count - 1].Cells[2].Value);
            Assert.Equal("Obtenir la meilleure date", f.s04.btnCalcAll.Text);
            bool shortcuts = f.pref.shortcuts;
            f.menu_shortcut.PerformClick();
            // The shortcut item flips the preference and whether menu items show their shortcut
            // keys.
            Assert.NotEqual(shortcuts, f.pref.shortcuts);
            Assert.Equal(f.pref.shortcuts, f.menu_New.ShowShortcutKeys);
            f.btnStart.PerformClick();
            f.txtMin.Text = "07";
            f.btnEnd.PerformClick();
            // Between Start and End the minute box is set to 07, and End stores 7 as the minute of
            // the client's date.
            Assert.Equal(7, f.client.date.Minute);
            f.btnReset.PerformClick();
            Assert.Equal("00", f.txtMin.Text);
        }

        [Fact]
        public void QuitAsksToSaveAndPreferencesComeBackAtTheNextStart()
        {
            MainForm f = Ui.Start();
            f.menu_T01.PerformClick();
            Ui.Type(f.s01.data, 0, "proc_us", "5");
            Ui.Run(() => f.menu_Quit.PerformClick(), DialogResult.Cancel);
            // Cancel on Quit and Cancel on closing the window both keep the form open, each after
            // a save prompt.
            Ui.Run(() => f.Close(), DialogResult.Cancel);
            Assert.True(f.Visible);
            Assert.Contains("save", Ui.Messages.Last());

            // Quit ends the process: a second process quits, this one starts again after it.
            string said = Ui.Second(string.Join("\n",
                "var f = new FennoLix.Forms.MainForm(\"E\"); f.Show();",
                "f.fopen.cboTaxYear.SelectedItem = \"2024\"; f.fopen.txtUser.Text = \"marc\";",
                "f.menu_T01.PerformClick(); f.s01.btnAdd.PerformClick();",
                "f.menu_Quit.PerformClick();"), DialogResult.No);
            // Answering No to the second process's save prompt lets it quit, and the text of its
            // prompt is returned.
            Assert.Contains("Quit: The current client file has been modified", said);

            MainForm next = Ui.Start(keepPrefs: true);
            // The year and user set in the second process come back at a new start, so quitting
            // kept them as preferences.
            Assert.Equal("2024", next.fopen.cboTaxYear.SelectedItem);
            Assert.Equal("marc", next.fopen.txtUser.Text);
        }
    }
}
