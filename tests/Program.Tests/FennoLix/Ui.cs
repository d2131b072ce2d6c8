using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FennoLix.Forms;
using Microsoft.Win32;

namespace Program.Tests.FennoLix
{
    /// <summary>
    /// Starts FennoLix's main window as Program does, over the two stand-ins (their install steps
    /// done, the SDK sample folder copied), and answers the dialogs it opens.
    /// </summary>
    internal static class Ui
    {
        internal static readonly string Root = FindRoot();
        internal static readonly List<string> Messages = new List<string>();

        private static string FindRoot()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(d, "stubs"))) { d = Path.GetDirectoryName(d.TrimEnd('/')); }
            return d;
        }

        internal static string DataFolder()
        {
            string dest = Path.Combine(Path.GetTempPath(), "fenno-data-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "stubs", "DtMaxSdkLib", "SampleData"), "*", SearchOption.AllDirectories))
            {
                string target = dest + file.Substring(Path.Combine(Root, "stubs", "DtMaxSdkLib", "SampleData").Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return dest + "/";
        }

        internal static MainForm Start(string lang = "E")
        {
            // The install steps of the README (SDK and Excel).
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\DtMaxSdk.DtMaxCom").SetValue("", "DtMaxCom Class");
            Registry.ClassesRoot.CreateSubKey("Excel.Application").SetValue("", "Microsoft Excel Application");
            var f = new MainForm(lang);
            f.Show();
            Application.DoEvents();
            return f;
        }

        internal static void Login(MainForm f, string data)
        {
            f.fopen.Show();
            f.fopen.cboTaxYear.SelectedItem = "2025";
            f.fopen.txtUser.Text = "marc";
            f.fopen.txtPwd.Text = "secret";
            f.fopen.txtSDKpwd.Text = "sdk";
            f.fopen.cboDatabase.Items.Add(data);
            f.fopen.cboDatabase.SelectedItem = data;
            f.fopen.btnLogin.PerformClick();
        }

        /// <summary>
        /// Runs the action; each dialog it opens gets the next answer: a DialogResult for a
        /// message box (its text goes to Messages), a path for a file dialog, an action for a form.
        /// </summary>
        internal static void Run(Action action, params object[] answers)
        {
            var queue = new Queue<object>(answers);
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
                if (dlg == null || queue.Count == 0) { return; }
                object answer = queue.Dequeue();
                if (answer is Action<Form> act) { act(dlg); return; }
                if (answer is string path)
                {
                    // Mono's file dialog: the file name box, then Open or Save.
                    var all = Controls(dlg).ToList();
                    all.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    all.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save").PerformClick();
                    return;
                }
                FieldInfo text = dlg.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Messages.Add(dlg.Text + ": " + text?.GetValue(dlg));
                dlg.DialogResult = (DialogResult)answer;
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            // Answers still due are for dialogs that did not come.
            if (queue.Count > 0) { throw new InvalidOperationException(queue.Count + " dialog(s) did not open"); }
        }

        internal static IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));

        internal static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Invoke(target, args);
    }
}
