using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FennoLix.Forms;
using FennoLix.Utiles;
using Microsoft.Win32;
using Xunit;

namespace Program.Tests.FennoLix
{
    /// <summary>The FennoLix tests run one after another and share <see cref="HomeFiles"/>.</summary>
    [CollectionDefinition("FennoLix")]
    public class FennoLixCollection : ICollectionFixture<HomeFiles> { }

    /// <summary>
    /// Mono's file dialogs write into $HOME (~/.recently-used, ~/.mono/mwf_config), and Mono reads
    /// $HOME once at start: those files are put back as they were at the end. Preferences and data
    /// go to temporary folders; the Excel test deletes the books it makes.
    /// </summary>
    public sealed class HomeFiles : IDisposable
    {
        private static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private static readonly Type Config = typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig");
        private readonly Dictionary<string, byte[]> kept = new Dictionary<string, byte[]>();

        public HomeFiles()
        {
            foreach (string file in new[] { Path.Combine(Home, ".recently-used"), Path.Combine(Home, ".mono", "mwf_config") })
                kept[file] = File.Exists(file) ? File.ReadAllBytes(file) : null;
            // File dialogs open where the last one was left (Mono's mwf_config): in a folder of ours.
            Config?.GetMethod("SetValue", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)
                .Invoke(null, new object[] { "FileDialog", "LastFolder", Ui.TempFolder("dialogs").TrimEnd('/') });
        }

        public void Dispose()
        {
            foreach (var file in kept)
            {
                if (file.Value != null) File.WriteAllBytes(file.Key, file.Value);
                else if (File.Exists(file.Key)) File.Delete(file.Key);
            }
            foreach (string dir in Ui.Temporary.Where(Directory.Exists)) Directory.Delete(dir, true);
            // Mono writes the dialogs' settings back when the process ends: into a folder now gone.
            Config?.GetNestedType("MWFConfigInstance", BindingFlags.NonPublic)?.GetField("full_file_name", BindingFlags.NonPublic | BindingFlags.Static)
                ?.SetValue(null, Path.Combine(Ui.Temporary[0], "mwf_config"));
        }
    }

    /// <summary>
    /// Starts FennoLix's main window as Program does, over the two stand-ins (their install steps
    /// done, the SDK sample folder copied), and answers the dialogs it opens.
    /// </summary>
    internal static class Ui
    {
        internal static readonly List<string> Messages = new List<string>();
        internal static readonly List<string> Temporary = new List<string>();

        internal static string TempFolder(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "fenno-" + name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Temporary.Add(dir);
            return dir + "/";
        }

        /// <summary>A copy of the SDK stand-in's sample data folder.</summary>
        internal static string DataFolder()
        {
            string dest = TempFolder("data");
            Shared.Copy(Path.Combine(Shared.Root, "stubs", "DtMaxSdkLib", "SampleData"), dest);
            return dest;
        }

        /// <summary>The main window as Program.Main builds it; saved preferences are dropped unless kept.</summary>
        internal static MainForm Start(string lang = "E", bool keepPrefs = false)
        {
            // The install steps of the README (SDK and Excel), where not done yet.
            if (Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\DtMaxSdk.DtMaxCom") == null)
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\DtMaxSdk.DtMaxCom").SetValue("", "DtMaxCom Class");
            if (Registry.ClassesRoot.OpenSubKey("Excel.Application") == null)
                Registry.ClassesRoot.CreateSubKey("Excel.Application").SetValue("", "Microsoft Excel Application");
            if (!Const.CONFIG_PATH.Contains("fenno-config"))
            {
                Const.CONFIG_PATH = TempFolder("config");
                Const.CONFIG = Const.CONFIG_PATH + "Config.xml";
            }
            if (!keepPrefs) File.Delete(Const.CONFIG);
            var f = new MainForm(lang);
            f.Show();
            // The window enlarged as a user does, so the tables show their rows.
            f.Size = new System.Drawing.Size(1280, 800);
            Application.DoEvents();
            return f;
        }

        /// <summary>Database > Connexion, the fields filled in, Login.</summary>
        internal static void Login(MainForm f, string data)
        {
            f.menu_fopen.PerformClick();
            f.fopen.cboTaxYear.SelectedItem = "2025";
            f.fopen.txtUser.Text = "marc";
            f.fopen.txtPwd.Text = "secret";
            f.fopen.txtSDKpwd.Text = "sdk";
            f.fopen.cboDatabase.Items.Add(data);
            f.fopen.cboDatabase.SelectedItem = data;
            f.fopen.btnLogin.PerformClick();
        }

        /// <summary>Search > Search client, the text, Find.</summary>
        internal static void Search(MainForm f, string text)
        {
            f.menu_Find_Client.PerformClick();
            f.fsearch.txtResearch.Text = text;
            f.fsearch.btnFind.PerformClick();
        }

        /// <summary>Logged in on a copy of the sample data, client 1001 found and double-clicked.</summary>
        internal static MainForm WithClient(string data)
        {
            MainForm f = Start();
            Login(f, data);
            Search(f, "1001");
            f.fsearch.dataClient.CurrentCell = f.fsearch.dataClient.Rows[0].Cells[0];
            Shared.Call(f.fsearch, "Data_Click", f.fsearch.dataClient, EventArgs.Empty);
            return f;
        }

        /// <summary>Types into cells as a user does: edit, value, end of edit (name, text, ...).</summary>
        internal static void Type(DataGridView grid, int row, params string[] pairs)
        {
            Run(() =>
            {
                for (int i = 0; i < pairs.Length; i += 2)
                {
                    grid.CurrentCell = grid.Rows[row].Cells[pairs[i]];
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = pairs[i + 1];
                    grid.EndEdit();
                }
            });
        }

        /// <summary>
        /// Runs the action; each dialog it opens gets the next answer: a DialogResult for a
        /// message box (its text goes to Messages), a path for a file dialog, an action for a form.
        /// </summary>
        internal static void Run(Action action, params object[] answers)
        {
            var queue = new Queue<object>(answers);
            string unexpected = null;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
                if (dlg == null) { return; }
                string said = dlg.Text + ": " + dlg.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dlg);
                object answer = queue.Count > 0 ? queue.Dequeue() : null;
                if (answer is Action<Form> act) { act(dlg); return; }
                var all = Controls(dlg).ToList();
                if (answer is string path && all.OfType<ComboBox>().Any(c => c.DropDownStyle == ComboBoxStyle.DropDown))
                {
                    // Mono's file dialog: the file name box, then Open or Save.
                    all.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    Button ok = all.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save");
                    // Clicked after this tick: a message box it raises gets the next ticks.
                    dlg.BeginInvoke(new Action(ok.PerformClick));
                    return;
                }
                if (answer is DialogResult result)
                {
                    Messages.Add(said);
                    dlg.DialogResult = result;
                    return;
                }
                // A dialog no fitting answer was given for: closed, and the test fails.
                unexpected = said;
                dlg.DialogResult = DialogResult.Cancel;
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            // Answers still due are for dialogs that did not come.
            if (queue.Count > 0) { throw new InvalidOperationException(queue.Count + " dialog(s) did not open"); }
            if (unexpected != null) { throw new InvalidOperationException("Unexpected dialog: " + unexpected); }
        }

        /// <summary>
        /// Runs C# statements in a second process (Mono's csharp, FennoLix loaded, the same
        /// preferences file) where every dialog gets the answer; returns what the dialogs said.
        /// </summary>
        internal static string Second(string statements, DialogResult answer)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string script = TempFolder("second") + "second.cs";
            File.WriteAllText(script, string.Join("\n",
                "using System.Reflection; using System.Windows.Forms;",
                "FennoLix.Utiles.Const.CONFIG_PATH = \"" + Const.CONFIG_PATH + "\"; FennoLix.Utiles.Const.CONFIG = \"" + Const.CONFIG + "\";",
                "var t = new Timer { Interval = 200 }; t.Tick += (s, e) => { foreach (Form d in new System.Collections.ArrayList(Application.OpenForms)) if (d.Modal) {",
                "  System.Console.WriteLine(d.Text + \": \" + d.GetType().GetField(\"msgbox_text\", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(d));",
                "  d.DialogResult = DialogResult." + answer + "; } }; t.Start();",
                statements));
            var start = new ProcessStartInfo("csharp", "-r:" + Path.Combine(bin, "FennoLix.exe") + " -r:System.Windows.Forms " + script)
            { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = System.Text.Encoding.UTF8 };
            start.EnvironmentVariables["MONO_PATH"] = bin;
            using (Process second = Process.Start(start))
            {
                bool ended = second.WaitForExit(60000);
                if (!ended) { second.Kill(); }
                string said = second.StandardOutput.ReadToEnd();
                Assert.True(ended, "the second process did not end: " + said);
                return said;
            }
        }

        /// <summary>The book a save-as menu has Excel save in Documents, moved to a temporary folder.</summary>
        internal static string SavedBook(ToolStripItem menu)
        {
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var before = Directory.GetFiles(docs, "Book*.xlsx");
            menu.PerformClick();
            string book = Directory.GetFiles(docs, "Book*.xlsx").Except(before).Single();
            string kept = TempFolder("books") + Path.GetFileName(book);
            File.Move(book, kept);
            return kept;
        }

        internal static IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));

        /// <summary>Clicks a button the control keeps private.</summary>
        internal static void Click(Control owner, string button) =>
            ((Button)owner.GetType().GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner)).PerformClick();
    }
}
