/*
 * Drives the client-letter editor form through its own event handlers and controls, reached by
 * reflection, so each test runs a job the way the matching menu or button would. The static
 * constructor runs once, before the first instance is built. The instance constructor then runs
 * before every test, because xUnit builds a new instance per test. It points Global.DTMAX_PATH at
 * the Resources folder and rewrites the saved preferences, so each test starts from tax year 2024
 * and a default folder of Temp. Every test here, and every test in BralaRiaRuleTests, sits in the
 * "BralaRia" collection. That collection is not run in parallel with other collections, because
 * all these tests change the static Global fields and the same preferences file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using BralaRia.Forms;
using BralaRia.Gestion;
using BralaRia.Utiles;
using BRINEMEX.Infrastructure.Enums;
using Program.Tests.FennoLix;
using Xunit;
using Global = BralaRia.Static.CtlVariables.Global;

namespace Program.Tests.BralaRia
{
    /// <summary>
    /// Turns off parallel runs for the collection and makes xUnit build one HomeFiles fixture,
    /// shared by every test class marked with this collection name.
    /// </summary>
    [CollectionDefinition("BralaRia", DisableParallelization = true)]
    public class BralaRiaCollection : ICollectionFixture<HomeFiles> { }

    /// <summary>
    /// The jobs of the client-letter editor, on the host stand-in's templates, variables and
    /// samples (stubs/DtMaxSdkLib/Resources), the form's handlers called as its menus call them.
    /// </summary>
    [Collection("BralaRia")]
    public class BralaRiaJobTests
    {
        /// <summary>
        /// A fixed folder under the system temp path, shared with BralaRiaRuleTests. Letters saved
        /// by different tests land on the same paths here, for example DT1LET.24E.
        /// </summary>
        internal static readonly string Temp = Path.Combine(Path.GetTempPath(), "BralaRiaTests");
        /// <summary>
        /// The folder that every test installs as Global.DTMAX_PATH, so the dt1wlet.* templates are
        /// looked up here; BralaRiaRuleTests expects dt1wlet.24e to be found in it.
        /// </summary>
        internal static readonly string Resources = Path.Combine(Shared.Root, "stubs", "DtMaxSdkLib", "Resources");

        /// <summary>
        /// The CLR runs this before any instance is built, so the config location is set before the
        /// first Utility.Save_Config call.
        /// </summary>
        static BralaRiaJobTests()
        {
            // The preferences go to a folder of the test's own (Mono's ApplicationData).
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Temp, "config"));
        }

        public BralaRiaJobTests()
        {
            Directory.CreateDirectory(Temp);
            // Reset on every test, because the rule tests and the form both read this static
            // field.
            Global.DTMAX_PATH = Resources;
            // Overwrites any language saved by an earlier test, so a form opened with
            // LanguageEnum.none starts from these values.
            Utility.Save_Config(new Config { DEFAULT_PATH = Temp, TAXYEAR = "2024" });
        }

        /// <summary>
        /// Looks only at fields of the object's runtime type. A wrong name makes GetField return
        /// null and the call throw, and a wrong T throws on the cast.
        /// </summary>
        static T Get<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        /// <summary>
        /// Passes EventArgs.Empty when no args are given, so a handler never receives null for its
        /// event arguments.
        /// </summary>
        static void Call(object o, string name, object sender = null, EventArgs e = null) =>
            Shared.Call(o, name, sender, e ?? EventArgs.Empty);

        /// <summary>
        /// The named menu item is passed as the sender, and the handler picks the template from it:
        /// in the first test, mNewF with tax year 2023 opens dt1wlet.23f. The caller must dispose
        /// the returned form.
        /// </summary>
        static DTClientLettre New_Letter(string menu)
        {
            var f = new DTClientLettre(LanguageEnum.none);
            Call(f, "Menu_New_Click", Get<ToolStripMenuItem>(f, menu));
            return f;
        }

        [Fact]
        public void New_letter_opens_the_template_of_the_year_and_language()
        {
            using (var f = new DTClientLettre(LanguageEnum.English))
            {
                // Picks the year through the year menu rather than through the config. First
                // throws if no item reads "2023".
                Call(f, "Menus_Taxyear_Click", Get<ToolStripMenuItem[]>(f, "mYears").First(y => y.Text == "2023"));
                Call(f, "Menu_New_Click", Get<ToolStripMenuItem>(f, "mNewF"));

                Assert.StartsWith("%*ANSI", f.rtb1.Text);
                // These strings come from the template text itself, so they show that the French
                // 2023 template was loaded.
                Assert.Contains("DT1LET.23F et non DT1WLET.23F", f.rtb1.Text);
                Assert.Contains("Modèle de remplacement", f.rtb1.Text);
                Assert.Equal(8, Get<TreeView>(f, "treeSection").Nodes.Count);
                // The label shows the template file name followed by " *". The save test shows
                // that the star marks unsaved changes and is dropped after a save.
                Assert.Equal("dt1wlet.23f *", Get<Label>(f, "lblFile").Text);
            }
        }

        [Fact]
        public void Sections_tick_and_untick_a_variable_is_found_and_inserted()
        {
            using (var f = New_Letter("mNewE"))
            {
                var sections = Get<TreeView>(f, "treeSection");
                // Section titles keep a leading space, as Modele.Get_Title returns them.
                var instalments = sections.Nodes.Cast<TreeNode>().Single(n => n.Text == " Instalments");
                instalments.Checked = false;
                Assert.DoesNotContain("instalments", f.rtb1.Text);
                instalments.Checked = true;
                Assert.Contains("instalments", f.rtb1.Text);
                // Node 0 is the file header. The test expects an untick on it to be undone at
                // once, so the header always stays in the letter.
                sections.Nodes[0].Checked = false;
                Assert.True(sections.Nodes[0].Checked);

                Get<TextBox>(f, "txtSearchVar").Text = "spouse";
                Call(f, "Button_Search_Var_Find_All_Click");
                // Find all fills the variable tree, and Next then selects the first hit, which is
                // expected to be variable %120.
                Call(f, "Button_Search_Var_Next_Click");
                var variables = Get<TreeView>(f, "treeVariable");
                Assert.StartsWith("%120=1", variables.SelectedNode.Text);

                // The event args carry two clicks on the selected node. The test then expects the
                // last item of the text box's context menu to be that variable's topic, holding
                // its variables as sub-items.
                Call(f, "Tree_Variable_Mouse_Click", variables, new TreeNodeMouseClickEventArgs(variables.SelectedNode, MouseButtons.Left, 2, 0, 0));
                var topic = f.rtb1.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Last();
                // Puts the caret at 0, so the clicked variable %121 is inserted ahead of the
                // "%*ANSI" header line.
                f.rtb1.Select(0, 0);
                topic.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text.StartsWith("%121")).PerformClick();
                Assert.StartsWith("%121%*ANSI", f.rtb1.Text);
            }
        }

        [Fact]
        public void Find_next_previous_all_no_match_and_replace()
        {
            using (var f = New_Letter("mNewE"))
            {
                var find = Get<ComboBox>(f.fsearch, "cboFind1");
                find.Text = "balance";
                // The search box reads a combo's text only when that handler runs, and no focus
                // change happens in a test, so it is called directly.
                Call(f.fsearch, "Combo_Lost_Focus", find);
                // Starts the search at the top of the letter.
                f.rtb1.Select(0, 0);
                Call(f.fsearch, "Button_Find_Next");
                int first = f.rtb1.SelectionStart;
                Assert.Equal("balance", f.rtb1.SelectedText);
                Call(f.fsearch, "Button_Find_Next");
                Assert.True(f.rtb1.SelectionStart > first);
                Call(f, "Menu_Search_Previous");
                // Previous from the second hit goes back to the first one.
                Assert.Equal(first, f.rtb1.SelectionStart);

                Call(f.fsearch, "Button_Find_All");
                // Hits hang two levels under the root of the result tree. This template holds
                // three "balance" hits.
                var hits = f.treeSearch.Nodes[0].Nodes[0].Nodes;
                Assert.Equal(3, hits.Count);
                f.treeSearch.SelectedNode = hits[2];
                // The handler reads the tree's selected node, so that node is set before the
                // double click is sent.
                Call(f, "TreeSearch_Node_Double_Click", null, new TreeNodeMouseClickEventArgs(hits[2], MouseButtons.Left, 2, 0, 0));
                Assert.Equal(f.rtb1.Text.LastIndexOf("balance"), f.rtb1.SelectionStart);

                find.Text = "xyzzy";
                Call(f.fsearch, "Combo_Lost_Focus", find);
                Call(f.fsearch, "Button_Find_Next");
                // A search with no match leaves the last selection where it was and shows no
                // message.
                Assert.Equal(f.rtb1.Text.LastIndexOf("balance"), f.rtb1.SelectionStart);
                Assert.Equal(string.Empty, Get<Label>(f.fsearch, "lblInfo").Text);

                var find2 = Get<ComboBox>(f.fsearch, "cboFind2");
                var replace = Get<ComboBox>(f.fsearch, "cboRepl2");
                find2.Text = "owing";
                Call(f.fsearch, "Combo_Lost_Focus", find2);
                replace.Text = "due";
                Call(f.fsearch, "Combo_Lost_Focus", replace);
                Call(f.fsearch, "Button_Replace_All");
                Assert.DoesNotContain("owing", f.rtb1.Text);
                Assert.Contains("balance due of $%301", f.rtb1.Text);
                // The message reports the count of replacements, here the same 3 places that held
                // "balance owing".
                Assert.Equal("Replace of \"owing\" by \"due\" : 3 occurrences replaced", Get<Label>(f.fsearch, "lblInfo").Text);
            }
        }

        [Fact]
        public void Preview_renders_the_letter_for_each_sample_in_pages()
        {
            using (var f = New_Letter("mNewE"))
            {
                // Tab 1 is the preview. Selecting a sample then renders the letter into page files
                // whose paths are kept in lpreviewPage.
                Get<TabControl>(f, "tabRtf").SelectedIndex = 1;
                var samples = Get<ComboBox>(f, "cBoxSample");

                samples.SelectedItem = "Single - refund";
                var pages = Get<List<string>>(f, "lpreviewPage");
                Assert.Equal(2, pages.Count);
                string page = File.ReadAllText(pages[0]);
                Assert.Contains("Marie Tremblay<br>", page);
                Assert.Contains("shows a refund of $1250.40.", page);
                Assert.Contains("<i>instalments</i>", page);
                // Every % field must be replaced by the sample's value, so no % sign may be left
                // in the page.
                Assert.DoesNotContain("%", page);
                Assert.Contains("Documents to keep", File.ReadAllText(pages[1]));

                samples.SelectedItem = "Couple - balance owing";
                page = File.ReadAllText(Get<List<string>>(f, "lpreviewPage")[0]);
                // For the balance-owing sample, the refund and instalment sections are left out,
                // as the next asserts check.
                Assert.Contains("balance owing of $730.15. Please pay it by April 30, 2025.", page);
                Assert.Contains("common-law partner, Julie.", page);
                Assert.DoesNotContain("instalments", page);
                Assert.DoesNotContain("refund", page);
            }
        }

        [Fact]
        public void Save_writes_the_user_copy_in_Latin1_with_CRLF()
        {
            string path = Path.Combine(Temp, "DT1LET.24E");
            using (var f = New_Letter("mNewE"))
            {
                // Points the document at the Temp copy, so the save never writes over the template
                // in Resources.
                f.doc.Set_Path(path);
                f.rtb1.AppendText("Merci é");
                Assert.EndsWith("*", Get<Label>(f, "lblFile").Text);
                Call(f, "Menu_Save_Click");

                // Read as ISO-8859-1, so "é" is expected as a single byte and must round-trip.
                string saved = File.ReadAllText(path, Encoding.GetEncoding("ISO-8859-1"));
                Assert.StartsWith("%*ANSI do not alter or remove this line/ne pas changer ou enlever cette ligne T1 2024\r\n", saved);
                // Once every CRLF pair is removed, any \n left over would be a bare line feed, so
                // every line must end with CRLF.
                Assert.DoesNotContain("\n", saved.Replace("\r\n", ""));
                Assert.EndsWith("Merci é", saved);
                // After the save, the label shows the upper-case file name with no change mark.
                Assert.Equal("DT1LET.24E", Get<Label>(f, "lblFile").Text);
            }
        }

        [Fact]
        public void A_saved_letter_reopens_with_its_image_line()
        {
            string path = Path.Combine(Temp, "DT1LET.24E");
            using (var f = New_Letter("mNewE"))
            {
                f.doc.Set_Path(path);
                // The image line has a backslash path and starts on a new line. Both must survive
                // the save and the reopen.
                f.rtb1.AppendText("\n{imageC:\\logo.bmp}");
                Call(f, "Menu_Save_Click");
                // Ui.Run is handed the saved path along with the open handler, and the test then
                // expects that file in the editor.
                Ui.Run(() => Call(f, "Menu_Open_Click"), path);
                Assert.Contains("\n{imageC:\\logo.bmp}", f.rtb1.Text);
            }
        }

        [Fact]
        public void Language_switch_is_kept_and_the_start_language_wins()
        {
            using (var f = new DTClientLettre(LanguageEnum.none))
            {
                Call(f, "Menu_Langue_Click");
                Assert.Equal("Fichier", Get<ToolStripMenuItem>(f, "mFile").Text);
                // Stores the French switch, so the next form that has no start language of its own
                // picks it up.
                f.Save_Config();
            }
            using (var f = new DTClientLettre(LanguageEnum.none))
            {
                Assert.Equal("Fichier", Get<ToolStripMenuItem>(f, "mFile").Text);
                // The tax year comes from the preferences written by the constructor.
                Assert.Equal("2024", Get<Label>(f, "lblTaxYear").Text);
            }
            // An explicit start language overrides the saved French. Saving here stores English,
            // and the last form still opens in French because it asks for French.
            using (var f = new DTClientLettre(LanguageEnum.English))
            {
                Assert.Equal("File", Get<ToolStripMenuItem>(f, "mFile").Text);
                f.Save_Config();
            }
            using (var f = new DTClientLettre(LanguageEnum.Français))
                Assert.Equal("Fichier", Get<ToolStripMenuItem>(f, "mFile").Text);
        }
    }
}
