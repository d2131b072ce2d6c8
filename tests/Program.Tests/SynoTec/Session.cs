// Test helper: starts SynoTec's MainForm as Program does, on temporary copies of the DtMaxSdkLib
// stand-in's sample data and of the configuration, and answers the message boxes it shows.
namespace Program.Tests.SynoTec
{
    using global::SynoTec.Forms;
    using global::SynoTec.Utiles;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Each test creates one Session and disposes it. Disposing stops the box timer, closes the
    /// form if it is still open, and deletes the temporary folder with its copied data and default
    /// configuration.
    /// </summary>
    internal sealed class Session : IDisposable
    {
        public readonly MainForm Form;
        public readonly string Data;                              // -- the host's data folder
        /// <summary>
        /// Each entry is a box's title, a colon, then its private string fields joined with spaces.
        /// Tests read the last entry to check what the program reported.
        /// </summary>
        public readonly List<string> Shown = new List<string>();  // -- title and text of each box
        /// <summary>
        /// Every modal box open at a tick gets this result. It defaults to Yes, and a test may
        /// change it before the box appears.
        /// </summary>
        public DialogResult Answer = DialogResult.Yes;
        private readonly string temp;
        /// <summary>
        /// This is the Windows Forms timer, so Tick runs on the UI thread through the message loop.
        /// That lets it fire while a modal box is pumping messages.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };

        public Session(string command = "E", string config = null, string catalogues = null)
        {
            // The "N" form of a new Guid gives each session a folder of its own.
            this.temp = Path.Combine(Path.GetTempPath(), "synotec-" + Guid.NewGuid().ToString("N"));
            this.Data = Path.Combine(this.temp, "data");
            Shared.Copy(Path.Combine(Shared.Root, "stubs", "DtMaxSdkLib", "SampleData"), this.Data);
            // Vars fields are process-wide, so each Session overwrites the paths left by the
            // previous one.
            Vars.PATH = catalogues ?? Path.Combine(Shared.Root, "SynoTec", "XML");
            // Without a config folder, Config.xml lands in the temp folder and is deleted with it.
            // Passing a folder lets a later Session read what this one saved. The trailing
            // separator is needed because CONFIG is built by concatenation.
            Vars.CONFIG_PATH = (config ?? this.temp) + Path.DirectorySeparatorChar;
            Vars.CONFIG = Vars.CONFIG_PATH + "Config.xml";
            // The timer starts before MainForm is built, so boxes raised by the constructor or by
            // Show are also answered and recorded.
            this.timer.Tick += this.Answer_Boxes;
            this.timer.Start();
            this.Form = new MainForm(command);
            this.Form.Show();
        }

        /// <summary>
        /// Slip files are read from the test project's Slips folder under the repository root.
        /// </summary>
        public static string Slip(string name) => Path.Combine(Shared.Root, "tests", "Program.Tests", "SynoTec", "Slips", name);

        /// <summary>
        /// This reads client id's family file from the copied data's T1/2025 folder, which is where
        /// an export writes.
        /// </summary>
        public string Family(string id) => File.ReadAllText(Path.Combine(this.Data, "T1", "2025", "family-" + id + ".xml"));

        /// <summary>
        /// The Login button, with the SDK's COM class registered as its installer leaves it.
        /// </summary>
        public void Login()
        {
            // The key is created only when absent, and writing under LocalMachine requires the
            // process to have that access.
            if (Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\DtMaxSdk.DtMaxCom") == null)
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\DtMaxSdk.DtMaxCom").SetValue("", "DtMaxCom Class");
            this.Form.cboTaxYear.SelectedItem = "2025";
            this.Form.txtUser.Text = "ADM";
            this.Form.txtPwd.Text = "secret";
            this.Form.txtSDKpwd.Text = "sdk";
            // The database path is the copied data folder with a trailing backslash.
            this.Form.txtDatabase.Text = this.Data + "\\";
            this.Form.btnLogin.PerformClick();
        }

        /// <summary>
        /// Selects the group, loads the federal file and the Quebec file into the first Quebec path
        /// box, then builds the list. The Set_ methods' return values are ignored here.
        /// </summary>
        public void List(int groupe, string fed, string que)
        {
            this.Form.cboGroupe.SelectedIndex = groupe;
            this.Form.Set_Fed_File(fed);
            this.Form.Set_Que_File(que, this.Form.txtQue1Path);
            this.Form.Create_List();
        }

        /// <summary>
        /// Casts each row's cell in the given column to string, which assumes those cells hold
        /// strings or null.
        /// </summary>
        public List<string> Rows(int column) => this.Form.data.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[column].Value).ToList();

        public void Dispose()
        {
            this.timer.Stop();
            // The form may already be disposed, for example after the Quit button closed it.
            if (!this.Form.IsDisposed)
                this.Form.Close();
            // The recursive delete removes the copied data and any configuration written into the
            // temp folder.
            Directory.Delete(this.temp, true);
        }

        private void Answer_Boxes(object sender, EventArgs e)
        {
            // ToList takes a copy first, because setting DialogResult closes a modal form and
            // changes Application.OpenForms during the loop.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                var texts = box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box));
                this.Shown.Add(box.Text + ": " + string.Join(" ", texts));
                box.DialogResult = this.Answer;
            }
        }
    }
}
