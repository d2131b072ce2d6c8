/*
 * Drives SynoTec's MainForm end to end. Each test opens a Session, calls the form's methods or
 * clicks its buttons, and then checks the grid, labels, combo boxes and the recorded message
 * boxes. Export_Client only succeeds after Login, and List merges one federal and one Quebec slip
 * file for the chosen group. Exports are checked by reading the client's family file back from the
 * copied data. The shared Collection keeps these tests from running in parallel, which matters
 * because Session sets process-wide Vars and answers every modal form.
 */
namespace Program.Tests.SynoTec
{
    using global::SynoTec.Forms;
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Xunit;

    /// <summary>
    /// One test a job through SynoTec's MainForm with the DtMaxSdkLib stand-in beneath.
    /// </summary>
    [Collection("SynoTec")]
    public class SynoTecJobTests
    {
        [Fact]
        public void SecondStartWarnsThatTheProgramRuns()
        {
            // This Session stays open only to record the box that the second start raises.
            using (var s = new Session())
            {
                // A running SynoTec holds the mutex; the second start warns in its language.
                using (new System.Threading.Mutex(true, "DTMaximport", out _))
                    typeof(MainForm).Assembly.GetType("SynoTec.Forms.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "/F" } });
                // Main is reached by reflection on its non-public static method and invoked with
                // "/F" while this test holds the mutex named DTMaximport.
                Assert.Contains("Le programme est déjà ouvert", s.Shown.Last());
            }
        }

        [Fact]
        public void ExportIsRefusedBeforeLoginAndLoginOpensTheHost()
        {
            using (var s = new Session())
            {
                // -- Exporting before logging in is refused by the program
                s.Form.Export_Client();
                // Export_Client returns after its box, and no data is touched before login.
                Assert.Contains("Make sure to login to the database", s.Shown.Last());

                s.Login();
                // After login, requete is active and the button text changes to Connected.
                Assert.True(s.Form.requete.isActive);
                Assert.Equal("Connected", s.Form.btnLogin.Text);

                // -- Another product closes the session (T1 to T2)
                s.Form.cboModule.SelectedIndex = 1;
                // Changing the product combo box to index 1 deactivates requete, so a new login is
                // needed.
                Assert.False(s.Form.requete.isActive);
            }
        }

        [Fact]
        public void CataloguesOfEveryYearLoadAndAMissingOneIsReported()
        {
            using (var s = new Session())
            {
                // The repository's XML folder yields 18 catalogue groups, each with keywords, and
                // loading them raises no box.
                Assert.Equal(18, s.Form.Allslips.Count);
                Assert.All(s.Form.Allslips, g => Assert.NotEmpty(g.lkeywords));
                Assert.Empty(s.Shown);
            }
            // A catalogues folder holding only an empty 2025 subfolder must produce exactly one
            // box.
            string partial = Path.Combine(Path.GetTempPath(), "synotec-xml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(partial, "2025"));
            try
            {
                using (var s = new Session(catalogues: partial))
                    Assert.Contains("not able to find the conversion files", s.Shown.Single());
            }
            finally
            {
                // finally removes that folder even when the assertion fails.
                Directory.Delete(partial, true);
            }
        }

        [Fact]
        public void SlipFilesOfTheGroupAndYearAreTakenOthersRefused()
        {
            using (var s = new Session())
            {
                s.Form.cboTaxYear.SelectedItem = "2025";
                s.Form.cboGroupe.SelectedIndex = 1;
                // In group 1, an RL-1 offered as the federal file and an RL-3 offered as the
                // Quebec file are each refused, and the message names the slip type found.
                Assert.False(s.Form.Set_Fed_File(Session.Slip("RL1_2025.xml")));
                Assert.Contains("information from a RL-1 slip", s.Shown.Last());
                Assert.False(s.Form.Set_Que_File(Session.Slip("RL3_2025.xml"), s.Form.txtQue1Path));
                Assert.Contains("information from a RL-3 slip", s.Shown.Last());

                s.Form.cboTaxYear.SelectedItem = "2024";
                // With 2024 selected, a 2025 T4 is refused, and the message quotes the file's own
                // year.
                Assert.False(s.Form.Set_Fed_File(Session.Slip("T4_2025.xml")));
                Assert.Contains("wrong tax year (2025)", s.Shown.Last());

                s.Form.cboTaxYear.SelectedItem = "2025";
                Assert.True(s.Form.Set_Fed_File(Session.Slip("T4_2025.xml")));
                // Once accepted, the label shows the source, slip type, year, the letter O and the
                // issuer.
                Assert.Equal("Xml file (Federal) - T4 - 2025 - O - ACME Construction Inc.", s.Form.lblFedPath.Text);
            }
        }

        [Fact]
        public void AFileThatIsNoSlipIsRefusedAsNotValid()
        {
            using (var s = new Session())
            {
                s.Form.cboGroupe.SelectedIndex = 1;
                // A family file from the host data is not a slip, so it is refused as not valid.
                Assert.False(s.Form.Set_Fed_File(Path.Combine(s.Data, "T1", "2025", "family-1001.xml")));
                Assert.Contains("not valid for this program", s.Shown.Last());
            }
        }

        [Fact]
        public void ListMergesEachFederalGroupWithItsQuebecSlips()
        {
            using (var s = new Session())
            {
                s.Form.cboTaxYear.SelectedItem = "2025";
                // The groups used are 1 (T4 with RL-1), 2 (T5 with RL-3) and 3 (T3 with RL-16).
                // The displayed column differs per group, and merged entries carry keyword ids
                // with "..J1" suffixes and the amounts.
                s.List(1, Session.Slip("T4_2025.xml"), Session.Slip("RL1_2025.xml"));
                Assert.Equal(new[] { "Tremblay", "Gagnon", "Côté", "Roy" }, s.Rows(3));
                Assert.Contains(s.Form.creations.lFusionnee[0].list_info, e => e.id == "15079..J1" && e.value == "52500.00");

                s.List(2, Session.Slip("T5_2025.xml"), Session.Slip("RL3_2025.xml"));
                Assert.Equal(new[] { "Marie", "Jean" }, s.Rows(2));
                // Index 1 is the second merged entry of group 2.
                Assert.Contains(s.Form.creations.lFusionnee[1].list_info, e => e.id == "12476..J1" && e.value == "85.00");

                s.List(3, Session.Slip("T3_2025.xml"), Session.Slip("RL16_2025.xml"));
                Assert.Equal(new[] { "193456787" }, s.Rows(1));
                Assert.Contains(s.Form.creations.lFusionnee[0].list_info, e => e.id == "12477..J1" && e.value == "320.00");
            }
        }

        [Fact]
        public void SearchFindsBySinOrLastNameStart()
        {
            using (var s = new Session())
            {
                s.Form.cboTaxYear.SelectedItem = "2025";
                s.List(1, Session.Slip("T4_2025.xml"), Session.Slip("RL1_2025.xml"));
                // A SIN typed with dashes selects row 1.
                s.Form.Search("193-456-787");
                Assert.Equal(1, s.Form.data.CurrentRow.Index);
                // The lower-case prefix "ro" selects row 3, whose name starts with a capital R.
                s.Form.Search("ro");
                Assert.Equal(3, s.Form.data.CurrentRow.Index);
                s.Form.Search("Smith");
                // A name matching no row raises a box quoting the search text.
                Assert.Contains("Cannot find 'Smith'", s.Shown.Last());
            }
        }

        [Fact]
        public void SelectedClientIsMatchedInTheHost()
        {
            using (var s = new Session())
            {
                s.Login();
                s.List(1, Session.Slip("T4_2025.xml"), Session.Slip("RL1_2025.xml"));
                // After login and list, the first row is matched to host client 1001, and the
                // host's first name is shown.
                Assert.Equal("1001", s.Form.cboClientId.Text);
                Assert.Equal("Marie", s.Form.lFirstnameValue.Text);

                s.Form.Search("Côté");
                // A name shared by two host clients shows lisMoreThanOne and offers both numbers.
                Assert.True(s.Form.lisMoreThanOne.Visible);
                Assert.Equal(new object[] { "1005", "1006" }, s.Form.cboClientId.Items.Cast<object>());

                s.Form.Search("Roy");
                // No host match shows lisNewClient. Overriding with a number the host lacks makes
                // the export refuse.
                Assert.True(s.Form.lisNewClient.Visible);
                s.Form.chkOverride.Checked = true;
                s.Form.cboClientId.Text = "9999";
                s.Form.Export_Client();
                Assert.Contains("The number '9999' does not exist", s.Shown.Last());
            }
        }

        [Fact]
        public void LoginAfterGetListMatchesTheSelectedClient()
        {
            using (var s = new Session())
            {
                s.Form.cboTaxYear.SelectedItem = "2025";
                s.List(1, Session.Slip("T4_2025.xml"), Session.Slip("RL1_2025.xml"));
                // Logging in after listing still matches the selected row, so the order of the two
                // steps does not matter.
                s.Login();
                Assert.Equal("1001", s.Form.cboClientId.Text);
            }
        }

        [Fact]
        public void ExportWritesTheSlipsIntoTheClientsFamilyFile()
        {
            using (var s = new Session())
            {
                s.Login();
                s.List(1, Session.Slip("T4_2025.xml"), Session.Slip("RL1_2025.xml"));
                s.Form.Export_Client();

                Assert.Contains("exported successfully", s.Shown.Last());
                string family = s.Family("1001");
                // The 15079 line is written with insert="true" and combines the amount with the
                // issuer's name.
                Assert.Contains("<KW id=\"15079\" insert=\"true\">52000.00 ACME Construction Inc.</KW>", family);
                Assert.Contains("<KW id=\"12512..E113..J1\">550.00</KW>", family);
                // -- The T4's province, once
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(family, "<KW id=\"12469\">QC</KW>"));
            }
        }

        [Fact]
        public void AnotherClientDoesNotShowThePreviousExport()
        {
            using (var s = new Session())
            {
                s.Login();
                s.List(1, Session.Slip("T4_2025.xml"), Session.Slip("RL1_2025.xml"));
                s.Form.Export_Client();
                // The info list is filled by the export and cleared when search selects another
                // row.
                Assert.NotEmpty(s.Form.lstInfo.Items);
                s.Form.Search("Gagnon");
                Assert.Empty(s.Form.lstInfo.Items);
            }
        }

        [Fact]
        public void ResetLanguageAndQuitKeepTheConfigurationForTheNextStart()
        {
            // A separate configuration folder outlives the first Session, so the second one can
            // read the saved Config.xml.
            string config = Path.Combine(Path.GetTempPath(), "synotec-config-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var s = new Session(config: config))
                {
                    s.Login();
                    s.List(1, Session.Slip("T4_2025.xml"), Session.Slip("RL1_2025.xml"));
                    // Reset empties the grid and the federal path box.
                    s.Form.btnReset.PerformClick();
                    Assert.Equal(0, s.Form.data.Rows.Count);
                    Assert.Equal(string.Empty, s.Form.txtFed1Path.Text);

                    // A Label has no PerformClick, so its non-public OnClick is called by
                    // reflection. It switches the language to French, as the Quit button text
                    // shows.
                    Shared.Call(s.Form.lblLangue, "OnClick", EventArgs.Empty);
                    Assert.Equal("Quitter", s.Form.btnQuit.Text);
                    s.Form.btnQuit.PerformClick();
                    // Quit closes and disposes the form, which is why Session.Dispose checks
                    // IsDisposed.
                    Assert.True(s.Form.IsDisposed);
                }
                // The second start uses an empty command and the same configuration folder. It
                // must restore the language, year, user and group saved by the first start.
                using (var s = new Session(string.Empty, config))
                {
                    Assert.Equal("Quitter", s.Form.btnQuit.Text);
                    Assert.Equal("2025", s.Form.cboTaxYear.SelectedItem);
                    Assert.Equal("ADM", s.Form.txtUser.Text);
                    Assert.Equal(1, s.Form.cboGroupe.SelectedIndex);
                }
            }
            finally
            {
                // The configuration folder is deleted even if an assertion fails.
                Directory.Delete(config, true);
            }
        }
    }
}
