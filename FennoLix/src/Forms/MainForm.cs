using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FennoLix.Clients;
using FennoLix.Contexts;
using FennoLix.DB;
using FennoLix.Gestion;
using FennoLix.Languages;
using FennoLix.Properties;
using FennoLix.Tableaux.T1;
using FennoLix.Tableaux.T2;
using FennoLix.Tableaux.T3;
using FennoLix.Tableaux.T4;
using FennoLix.Utiles;
using FennoLix.Warnings;
using FennoLix.Xls;
using Microsoft.Win32;

namespace FennoLix.Forms
{
    /// <summary>
    /// Everything start here !
    /// </summary>
    public partial class MainForm : Form
    {
        #region Variable definition

        /// <summary>
        /// Client information.
        /// </summary>
        public Client client;

        /// <summary>
        /// Which toolkit open.
        /// </summary>
        public Contexte contexte;

        /// <summary>
        /// Triger event
        /// </summary>
        public Evenements evenements;

        /// <summary>
        /// Export files.
        /// </summary>
        public Export export;

        /// <summary>
        /// Excel integration.
        /// </summary>
        public Feuille feuille;

        /// <summary>
        /// Import files.
        /// </summary>
        public Fimport fimport;

        /// <summary>
        /// Connection window.
        /// </summary>
        public Fopen fopen;

        /// <summary>
        /// Search client window.
        /// </summary>
        public FSearch fsearch;

        /// <summary>
        /// Import information.
        /// </summary>
        public Import import;

        /// <summary>
        /// Language.
        /// </summary>
        public Language language;

        /// <summary>
        /// Log in information.
        /// </summary>
        public Prefs pref;

        /// <summary>
        /// API request.
        /// </summary>
        public Requete requete;

        /// <summary>
        /// Table 1.
        /// </summary>
        public S01 s01;

        /// <summary>
        /// Table 2 list.
        /// </summary>
        public List<S02> table_2;

        /// <summary>
        /// Table 3.
        /// </summary>
        public S03 s03;

        /// <summary>
        /// Table 4.
        /// </summary>
        public S04 s04;

        /// <summary>
        /// The main call of every table.
        /// </summary>
        public Main_Function fct;

        /// <summary>
        /// Order used before re-ordering the table.
        /// </summary>
        public int old_table2_number;

        /// <summary>
        /// Index of the sheet.
        /// </summary>
        public int sheetindex = -1;

        /// <summary>
        /// Start time of the work timer.
        /// </summary>
        private DateTime time_1;

        /// <summary>
        /// Current time of the work timer.
        /// </summary>
        private DateTime time_2;

        /// <summary>
        /// Is the split cache.
        /// </summary>
        private bool isSplitCache;

        /// <summary>
        /// Filename.
        /// </summary>
        public string filename = String.Empty;

        /// <summary>
        /// Taxyear.
        /// </summary>
        public string taxyear = String.Empty;

        /// <summary>
        /// FAMILLE or INDIVIDU
        /// </summary>
        public string module = String.Empty;

        /// <summary>
        /// The status of a client
        /// </summary>
        public string type = String.Empty;

        /// <summary>
        /// The account password
        /// </summary>
        public string passwrd = String.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Everything start here !
        /// </summary>
        /// <param name="langue">Set the language: F = French, other option = English.</param>
        public MainForm(string langue)
        {
            /// Set the language and preferences
            Preferences(langue);

            /// Obligatory before any call !
            InitializeComponent();

            /// Classe global initialization
            client = new Client();
            // Contexte, Evenements and the table objects receive this form and read its controls,
            // so they are built after InitializeComponent.
            contexte = new Contexte(3);
            evenements = new Evenements(this);
            export = new Export();
            feuille = new Feuille(this);
            fsearch = new FSearch(this);
            fopen = new Fopen(this);
            import = new Import();
            language = new Language();
            requete = new Requete(this);
            s01 = new S01(this);
            s03 = new S03(this);
            s04 = new S04(this);
            fct = new Main_Function(this);
            /// Tableaux 2
            table_2 = new List<S02>();

            // Needs pref from Preferences and the controls from InitializeComponent.
            Open_Configuration();
            Preferences_Form_Open();
            Find_Excel();
            fct.Language();

            // Built after the language is applied.
            fimport = new Fimport(this);

            /// Finally stop the timer
            timer.Stop();

            // The designer enables the timer, so it is stopped above before the client time is
            // shown.
            fct.Client_Timer();
        }

        /// <summary>
        /// Reset client's information.
        /// </summary>
        public void Reset_Client_Info()
        {
            lblClient.Text = String.Empty;
            txtClientId.Text = string.Empty;
            txtClientFirst.Text = string.Empty;
            txtClientLast.Text = string.Empty;
            txtClientSin.Text = string.Empty;
            txtClientRelation.Text = string.Empty;
            txtClientStatus.Text = string.Empty;

            // Any language other than "F" shows the English placeholder.
            if(pref.program_langue == "F")
            {
                lblClient.Text = "ID - Nom de famille, Prénom";
            }
            else
            {
                lblClient.Text = "ID - Last name, First name";
            }
            // Clearing the client also halts the work timer.
            timer.Stop();
        }

        /// <summary>
        /// Reset everything in the window.
        /// </summary>
        public void Reset()
        {
            Reset_Client_Info();
            language.Set_Title(this);

            s01.Reset_Table();
            // Sheets are removed from the panel before the list is cleared, otherwise they would
            // stay on screen with no entry in table_2.
            foreach (var item in table_2)
                Split.Panel2.Controls.Remove(item);
            s03.Reset_Table();
            s04.Reset_Table();

            table_2.Clear();
            // Resets the order counter so the next file starts from zero.
            old_table2_number = 0;
            comb_T02.Items.Clear();
            comb_T02.Text = String.Empty;
        }

        /// <summary>
        /// Hide menu strip if Excel is not found, show it when it is.
        /// </summary>
        private void Find_Excel()
        {
            // Excel's ProgID is looked up in HKEY_CLASSES_ROOT; when absent, all Excel menu
            // entries are hidden.
            if (Registry.ClassesRoot.OpenSubKey(@"Excel.Application") == null)
            {
                this.menu_Excel_Import.Visible = false;
                this.mExcelPattern.Visible = false;
                this.mExcelSaveAs.Visible = false;
                this.mSepExcel.Visible = false;
            }
            else
            {
                // The designer hides them: with Excel installed they are offered.
                this.menu_Excel_Import.Visible = true;
                this.mExcelPattern.Visible = true;
                this.mExcelSaveAs.Visible = true;
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Set configurations.
        /// </summary>
        private void Open_Configuration()
        {
            Color color =  Color.WhiteSmoke;
            menu1.BackColor = color;
            menu2.BackColor = color;
            this.Split.BackColor = color;
            this.Split.Panel1.BackColor = color;
            this.Split.Panel2.BackColor = color;
            this.btnUpDown.BackgroundImage = Resources.a_up;
            // Starts collapsed at 30 while isSplitCache is still false, so the first click on the
            // button opens the panel to 120.
            this.Split.SplitterDistance = 30;
            // Mono lays out no hidden control, so a table not shown would keep its size when the
            // panel changes: each follows the panel here, as its anchors make it do on .NET.
            this.Split.Panel2.Resize += (s, e) => { foreach (UserControl table in Split.Panel2.Controls.OfType<UserControl>()) { table.Size = Split.Panel2.Size - new Size(10, 10); } };
            // Cell comments in Excel output are off at every start, whatever the saved preferences
            // hold.
            this.pref.excel_show_comment = false;
        }

        /// <summary>
        /// Open preferences.
        /// </summary>
        /// <param name="langue"></param>
        private void Preferences(string langue)
        {
            // Runs before InitializeComponent and before the other objects are built, because
            // Open_Configuration and Preferences_Form_Open read pref.
            pref = Ouvrir.Open_Preferences();

            if (pref == null)
            {
                // No saved preferences gives default ones.
                pref = new Prefs();
            }

            // An empty argument keeps the saved language.
            if (langue != string.Empty)
            {
                pref.program_langue = langue;
            }

            // Any value other than "E" or "F" falls back to French.
            if (pref.program_langue != "E" && pref.program_langue != "F")
            {
                pref.program_langue = "F";
            }

            // Saved back so a corrected or overridden language persists.
            Sauver.Preference_Save(pref);
        }

        /// <summary>
        /// Open preferences.
        /// </summary>
        private void Preferences_Form_Open()
        {
            pref.Open_Preferences(fopen);
            pref.Select_FirstEmptyFieldForSDKConnexion(fopen);

        }

        #endregion

        #region Validation

        /// <summary>
        /// In the dateTimePicker1 the value for the DateTimePicker control has been changed, either by the user or programmatically.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            MessageBox.Show(@"You are in the DateTimePicker.ValueChanged event.");
        }

        /// <summary>
        /// Validate due date.
        /// </summary>
        /// <returns></returns>
        public bool Validation_Request()
        {
            try
            {
                /// Full file name (Database name)
                filename = export.GetFamilyFile(requete.dtmax, client.id);

                /// Tax year (The year of the Ind or the Fam)
                taxyear = fopen.cboTaxYear.SelectedItem.ToString();

                /// Module
                module = fopen.cboModule.SelectedItem.ToString();

                // The relation is read between the RELATION tags of the family data of this file.
                type = export.GetRelation(Getting.StringBetweenTags(export.GetFamilyInfo(requete.dtmax, filename), "<RELATION>", "</RELATION>"));

                // An empty file name or relation counts as a failed validation.
                if (filename == string.Empty || type == string.Empty)
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
            }
            // Any exception, such as no tax year or module selected, also gives false.
            return false;
        }

        #endregion

        #region Resize and Split

        /// <summary>
        /// Resizing the window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Resising(object sender, EventArgs e)
        {
            // Under Mono the designer's auto-scaling resizes the form inside InitializeComponent,
            // before the tables exist.
            if (s04 == null) { return; }
            s01.fct.Resizing();
            foreach (var item in table_2)
                item.fct.Resizing();
            s03.fct.Resizing();
            s04.fct.Resizing();
            // Passing nulls reapplies the fixed splitter height after a resize changes the panel
            // sizes.
            Split_Moved(null, null);
            // Runs after the splitter height is fixed so the global layout of table 4 uses the
            // final panel size.
            s04.fct.Resizing_Global();
        }

        /// <summary>
        /// Split Open/Close process.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Split_Open_Close(object sender, EventArgs e)
        {
            // isSplitCache true means the top panel is collapsed; the button image shows the
            // direction it will move next.
            if (isSplitCache == true)
            {
                isSplitCache = false;
                btnUpDown.BackgroundImage = Resources.a_up;
                Split.SplitterDistance = 120;
            }
            else
            {
                isSplitCache = true;
                btnUpDown.BackgroundImage = Resources.a_down;
                Split.SplitterDistance = 30;
            }
        }

        /// <summary>
        /// Default event for the Split.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Split_Moved(object sender, SplitterEventArgs e)
        {
            // Any drag of the splitter snaps back to one of the two fixed heights, 30 when
            // collapsed and 120 when open.
            if (isSplitCache)
            {
                Split.SplitterDistance = 30;
            }
            else
            {
                Split.SplitterDistance = 120;
            }
        }

        #endregion

        #region Table 2 (ABC) follow the same rule as excel

        /// <summary>
        /// Add a new sheet to table 2.
        /// </summary>
        public void Sheet_2_Addition()
        {
            // An empty name opens the dialog for a new sheet; a name opens it for a rename.
            Facb facb = new Facb(this, String.Empty);

            //
            // Show testDialog as a modal dialog and determine if DialogResult = OK.
            //
            if (facb.ShowDialog() == DialogResult.OK)
            {
                string nom = facb.txtName.Text.Trim();
                // Names are compared trimmed; an empty or duplicate name leaves the list
                // unchanged.
                if (nom == String.Empty || table_2.Exists(x => x.lblShare.Text.Trim() == nom))
                {
                    Avertissement.W09_ACBNameExistorEmpty(pref.program_langue, nom);
                    return;
                }

                S02 sheet = new S02(this, nom);

                table_2.Add(sheet);
                // Sheets are kept sorted by name, so the index must be looked up again after
                // sorting.
                table_2 = table_2.OrderBy(x => x.lblShare.Text).ToList();
                // Names are unique, so this finds the new sheet.
                sheetindex = table_2.FindIndex(x => x.lblShare.Text == nom);
                Sheet_2_Combo_Updated(sheetindex);
            }
        }

        /// <summary>
        /// Delete a sheet of table 2.
        /// </summary>
        public void Sheet_2_Delete(S02 sheet)
        {
            if (table_2.Count > 0)
            {
                // Sheets are matched by label text, which the add and rename checks keep unique.
                sheetindex = table_2.FindIndex(x => x.lblShare.Text == sheet.lblShare.Text.ToString());

                if (sheetindex > -1 && Dialogues.Q05_WSheet_Deleted(pref.program_langue) == DialogResult.Yes)
                {
                    table_2[sheetindex].Visible = false;
                    table_2.RemoveAt(sheetindex);
                    // Selects the sheet before the deleted one; deleting the first sheet gives -1,
                    // which leaves the combo with no selection.
                    sheetindex--;
                    Sheet_2_Combo_Updated(sheetindex);
                }
            }
        }
        /// <summary>
        /// Rename a sheet of table 2.
        /// </summary>
        public void Sheet_2_Rename(S02 sheet)
        {
            if (table_2.Count > 0)
            {
                Facb facb = new Facb(this, sheet.lblShare.Text.Trim());

                //
                // Show testDialog as a modal dialog and determine if DialogResult = OK.
                //
                if (facb.ShowDialog() == DialogResult.OK)
                {
                    string nom = facb.txtName.Text.Trim();
                    if (nom == String.Empty || table_2.Exists(x => x.lblShare.Text.Trim() == nom))
                    {
                        Avertissement.W09_ACBNameExistorEmpty(pref.program_langue, nom);
                        return;

                    }

                    // Names longer than 70 characters are cut to 70.
                    if (nom.Length > 70)
                        nom = nom.Substring(0, 70);

                    sheet.lblShare.Text = nom;
                    table_2 = table_2.OrderBy(x => x.lblShare.Text).ToList();
                    // The sheet object carries the new label, so its index after sorting is found
                    // by that label.
                    sheetindex = table_2.FindIndex(x => x.lblShare.Text == sheet.lblShare.Text);
                    Sheet_2_Combo_Updated(sheetindex);
                }
            }
        }

        /// <summary>
        /// Refresh the combo of table 2 sheets.
        /// </summary>
        /// <param name="index"></param>
        private void Sheet_2_Combo_Updated(int index)
        {
            // Clear the combo and add again the tables.
            comb_T02.Items.Clear();
            comb_T02.Text = String.Empty;
            foreach (var item in table_2)
            {
                comb_T02.Items.Add(item.lblShare.Text);
            }

            if (table_2.Count > 0)
            {
                // Only set when sheets exist, since the combo has no items to select otherwise.
                comb_T02.SelectedIndex = index;
                fct.Table_Show(2);
            }
            // Runs even when the list is empty so the table display follows a deletion of the last
            // sheet.
            fct.Tables_Changed();
        }

        #endregion

        #region Timer (Event)

        /// <summary>
        /// Event thrown when the Interval passed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            time_2 = DateTime.Now;

            // Force maximum accuracy up to second
            time_2 = time_2.AddMilliseconds(client.date.Millisecond);
            // The stored work time of this client is added as a time of day, so the display shows
            // earlier sessions plus the current one. Example: 00:10:00 saved and 5 minutes running
            // gives 00:15:00.
            time_2 = time_2.AddSeconds(client.date.Second);
            time_2 = time_2.AddMinutes(client.date.Minute);
            time_2 = time_2.AddHours(client.date.Hour);


            // time_1 is set at Start, so the difference is the running session plus the saved
            // offset; only its Hours, Minutes and Seconds parts are shown, so whole days are
            // dropped.
            TimeSpan diffTime = time_2 - time_1;
            int heures = diffTime.Hours;
            int minutes = diffTime.Minutes;
            int secondes = diffTime.Seconds;

            // Pads each part to two digits, e.g. 7 becomes "07".
            txtHour.Text = heures < 10 ? "0" + heures : heures.ToString();
            txtMin.Text = minutes < 10 ? "0" + minutes : minutes.ToString();
            txtSec.Text = secondes < 10 ? "0" + secondes : secondes.ToString();
        }

        /// <summary>
        /// Start the work timer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Start_Click(object sender, EventArgs e)
        {
            // Ticks four times a second so the seconds display never lags by more than a quarter
            // second.
            timer.Interval = 250;

            // Taken before Start so the first tick measures from this click.
            time_1 = DateTime.Now;
            timer.Start();
            btnStart.Enabled = false;
            btnEnd.Enabled = true;
        }
        /// <summary>
        /// Stop the work timer and keep the worked time.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_End_Click(object sender, EventArgs e)
        {
            timer.Stop();

            // Result
            client.date = new DateTime(client.date.Year, client.date.Month, client.date.Day, Getting.IntFromString(txtHour.Text), Getting.IntFromString(txtMin.Text), Getting.IntFromString(txtSec.Text));
            btnStart.Enabled = true;
            btnEnd.Enabled = false;
        }

        /// <summary>
        /// Reset the work timer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Reset_Click(object sender, EventArgs e)
        {
            timer.Stop();
            // Zero ticks gives midnight, so Timer_Tick adds nothing from earlier sessions after a
            // reset.
            client.date = new DateTime(0);
            fct.Client_Timer();
            btnStart.Enabled = true;
            btnEnd.Enabled = false;
		}

		#endregion

		/// <summary>
		/// Overrides the base Dispose without calling it.
		/// </summary>
		protected override void Dispose(bool disposing)
        {
        }
    }
}
