/*
 * Keeps the main window in step with the client and its four kinds of tables. It loads a client's
 * datasets into the tables, shows one table at a time, and tracks whether anything differs from
 * the last load or save. Tables_Changed recomputes infochange from each table's data_change flag
 * and from the T2 sheet count against old_table2_number. infochange drives the asterisk in the
 * titles and the state of the save and export buttons. Table_Saved and Client_Open_File both end
 * with Tables_Changed, so the markers and buttons reflect the new baseline.
 */
using FennoLix.Clients;
using FennoLix.Forms;
using FennoLix.Tableaux.T2;
using System.Windows.Forms;

namespace FennoLix.Gestion
{
    public class Main_Function
    {
        readonly MainForm f;
        /// <summary>
        /// Recomputed by Tables_Changed; the event handlers read it to decide whether to prompt for
        /// a save.
        /// </summary>
        public bool infochange;
        /// <summary>
        /// Raised while Table_Saved runs and while a client file (not a report) is loaded, then
        /// lowered before Tables_Changed recomputes the markers.
        /// </summary>
        public bool isPopulate;

        public Main_Function(MainForm form)
        {
            f = form;
        }

        public void Client_Changed()
        {
            // Rebuilding the label as "id - last, first" drops any asterisk; Title_Client adds it
            // back if changes are pending.
            f.lblClient.Text = f.client.id + " - " + f.client.last + ", " + f.client.first;
            Title_Client();
            Title_Main();
        }

        /// <summary>
        /// Clears the form, fills the client fields and the tables, then restores the sheet that
        /// was shown when the file was saved.
        /// </summary>
        public void Client_Open_File(bool isNotReport)
        {
            // Same as isPopulate = isNotReport, so report loading leaves it false.
            isPopulate = isNotReport != false;

            f.Reset();
            f.txtClientId.Text = f.client.id;
            f.txtClientFirst.Text = f.client.first;
            f.txtClientLast.Text = f.client.last;
            f.txtClientSin.Text = f.client.sin;
            Client_Timer();
            Client_Changed();
            // Relation and status texts come from the French set for F and from the English set
            // for any other language value.
            if (f.pref.program_langue == "F")
            {
                f.txtClientRelation.Text = f.language.french.Get_Relation(f);
                f.txtClientStatus.Text = f.language.french.Get_Status(f);
            }
            else
            {
                f.txtClientRelation.Text = f.language.english.Get_Relation(f);
                f.txtClientStatus.Text = f.language.english.Get_Status(f);
            }
            if (isNotReport)
            {
                Table_Populate(f.client, true);
            }
            else
            {
                Table_Populate(f.client, false);
            }
            // Resets the T2 baseline to the sheets now present, so a freshly loaded client does
            // not count as changed through the sheet count.
            f.old_table2_number = f.table_2.Count;

            // sheetindex must be set before Table_Show, which uses it to pick the T2 sheet and
            // then writes both values back to the client.
            f.sheetindex = f.client.sheetindex;
            Table_Show(f.client.sheetnumber);

            isPopulate = false;
            Tables_Changed();
        }

        /// <summary>
        /// Shows the client's time of day as two-digit hour, minute and second fields; for 7:05:00
        /// it writes 07, 05 and 00. Values from 10 up are written as they are, 1 to 9 get a leading
        /// zero, and zero gives 00. Each call enables the start button and disables the end button.
        /// </summary>
        public void Client_Timer()
        {
            if (f.client.date.Hour > 0)
            {
                if (f.client.date.Hour > 9)
                {
                    f.txtHour.Text = f.client.date.Hour.ToString();
                }
                else
                {
                    f.txtHour.Text = "0" + f.client.date.Hour;
                }
            }
            else 
            {
                f.txtHour.Text = "00";
            }
            if (f.client.date.Minute > 0)
            {
                if (f.client.date.Minute > 9)
                {
                    f.txtMin.Text = f.client.date.Minute.ToString();
                }
                else
                {
                    f.txtMin.Text = "0" + f.client.date.Minute;
                }
            }
            else
            {
                f.txtMin.Text = "00";
            }
            if (f.client.date.Second > 0)
            {
                if (f.client.date.Second > 9)
                {
                    f.txtSec.Text = f.client.date.Second.ToString();
                }
                else
                {
                    f.txtSec.Text = "0" + f.client.date.Second;
                }
            }
            else
            {
                f.txtSec.Text = "00";
            }
            f.btnStart.Enabled = true;
            f.btnEnd.Enabled = false;
        }

        public void Reset_All()
        {
            // The new Client replaces the current one before the form is reset, and Tables_Changed
            // then recomputes the markers and buttons for the empty state.
            f.client = new Client();
            Client_Timer();
            f.Reset();
            Tables_Changed();
        }

        public void Tables_Changed()
        {
            infochange = false;

            // Stops at the first table that reports a change.
            if (T1_Changed() || T2_Changed() 
                || T3_Changed() || T4_Changed()
                )
            { infochange = true; }
            
            Title_Client(); Title_Main(); Buttons_Saves(); Buttons_Export();
        }

        /// <summary>
        /// Hides every table, then shows and focuses the one asked for. For 2, the sheet at
        /// sheetindex is shown only if that index lies within table_2. Otherwise, or for any number
        /// outside 1 to 4, no table stays visible. The choice is stored on the client, so it is
        /// saved and restored by Client_Open_File.
        /// </summary>
        public void Table_Show(int table_index)
        {
            f.s01.Visible = false;
            foreach (S02 T2 in f.table_2) { T2.Visible = false; }
            f.s03.Visible = false;
            f.s04.Visible = false;

            switch (table_index)
            {
                case 1 :
                    f.s01.Visible = true;
                    f.s01.Set_Focus();
                    break;
                case 2 :
                    if (f.sheetindex > -1 && f.sheetindex < f.table_2.Count)
                    {
                        f.table_2[f.sheetindex].Visible = true;
                        f.table_2[f.sheetindex].SetFocus();
                        // Keeps the combo selection matched to the sheet shown.
                        f.comb_T02.SelectedIndex = f.sheetindex;
                    }
                    break;
                case 3:
                    f.s03.Visible = true;
                    f.s03.SetFocus();
                    break;
                case 4:
                    f.s04.Visible = true;
                    f.s04.Set_Focus();
                    break;
            }
            f.client.sheetnumber = table_index;
            f.client.sheetindex = f.sheetindex;
        }

        /// <summary>
        /// Marks every table as saved and makes the current T2 sheet count the new baseline, with
        /// isPopulate raised during the calls.
        /// </summary>
        public void Table_Saved() 
        {
            isPopulate = true;
            f.s01.Table_Saved();
            foreach (S02 dt2 in f.table_2) { dt2.Table_Saved(); }
            f.old_table2_number = f.table_2.Count;
            f.s03.Table_Saved();
            f.s04.Table_Saved();
            isPopulate = false;
            Tables_Changed();
        }

        private bool T1_Changed()
        {
            if (f.s01 != null && f.s01.data_change) { return true; }
            return false;
        }
        /// <summary>
        /// Adding or removing a T2 sheet counts as a change even when no sheet has data_change set;
        /// a null list counts as changed only if the baseline was not zero.
        /// </summary>
        private bool T2_Changed()
        {
            if (f.table_2 != null)
            {
                if (f.table_2.Count != f.old_table2_number) { return true; }
                if (f.table_2.FindIndex(x => x.data_change) > -1) { return true; }
            }
            else
            {
                if (f.old_table2_number != 0) { return true; }
            }

            return false;
        }
        private bool T3_Changed()
        {
            if (f.s03 != null && f.s03.data_change) { return true; }
            return false;
        }
        private bool T4_Changed()
        {
            if (f.s04 != null && f.s04.data_change) { return true; }
            return false;
        }

        /// <summary>
        /// Appends " *" once when changes are pending; when none are, every asterisk in the label
        /// is removed and the text trimmed.
        /// </summary>
        private void Title_Client()
        {
            if (infochange)
            {
                if (!f.lblClient.Text.Contains("*"))
                {
                    f.lblClient.Text += " *";
                }
            }
            else
            {
                if (f.lblClient.Text.Contains("*"))
                {
                    f.lblClient.Text = f.lblClient.Text.Replace("*", "").Trim();
                }
            }
        }
        /// <summary>
        /// Same rule for the window caption.
        /// </summary>
        private void Title_Main()
        {
            if (infochange)
            {
                if (!f.Text.Contains("*"))
                {
                    f.Text += " *";
                }
            }
            else
            {
                if (f.Text.Contains("*"))
                {
                    f.Text = f.Text.Replace("*", "").Trim();
                }
            }
        }

        /// <summary>
        /// With a file name, Save As stays available and Save only with pending changes; without
        /// one, Save is off and Save As follows the pending-changes flag.
        /// </summary>
        private void Buttons_Saves()
        {
            if (f.client.filename != string.Empty)
            {
                f.menu_SaveAs.Enabled = true;
                f.butn_SaveAs.Enabled = true;
                
                if (infochange) { f.menu_Save.Enabled = true; f.butn_Save.Enabled = true; }
                else { f.menu_Save.Enabled = false; f.butn_Save.Enabled = false; }
            }
            else
            {
                f.menu_Save.Enabled = false; f.butn_Save.Enabled = false;
                
                if (infochange) { f.menu_SaveAs.Enabled = true; f.butn_SaveAs.Enabled = true; }
                else { f.menu_SaveAs.Enabled = false; f.butn_SaveAs.Enabled = false; }
            }
        }

        public void Buttons_Export()
        {
            //Initialize
            f.menu_Export_Data.Enabled = false;
            f.butn_Export_Data.Enabled = false;

            // Export is possible only with an active connection, a client id and data in at least
            // one table; the T2 loop stops at the first sheet with data.
            if (f.requete.connexion_active && f.client.id != string.Empty)
            {
                bool b01 = f.s01.fct.Data_Not_Empty();
                bool b02 = false;
                bool b03 = f.s03.fct.Data_Not_Empty();
                bool b04 = f.s04.fct.Data_Not_Empty();

                foreach (S02 t2 in f.table_2)
                {
                    if (t2.fct.Data_Not_Empty()) { b02 = true; break; }
                }
                if (b01 || b02 || b03 || b04)
                {
                    f.menu_Export_Data.Enabled = true;
                    f.butn_Export_Data.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Matches each dataset by its name. S01 and S03 are loaded only from client files and only
        /// when they hold exactly one table. S04 needs exactly one table and is read as file or
        /// report data. Each table of S02 becomes a new sheet named after the table, appended to
        /// table_2 with its label added to the combo.
        /// </summary>
        private void Table_Populate(Client client, bool isNotReport)
        {
            for (int idataset = 0; idataset < client.dataset.Count; idataset++)
            {
                System.Data.DataSet ds = client.dataset[idataset];
                if (ds.DataSetName == "S01")
                {
                    if (isNotReport && ds.Tables.Count == 1) { f.s01.Populate_From_File(ds.Tables[0]); }
                }
                if (ds.DataSetName == "S02")
                {
                    foreach (System.Data.DataTable dt in ds.Tables)
                    {
                        S02 tmp = new S02(f, dt.TableName);
                        if (isNotReport) { tmp.Populate_From_File(dt); }
                        else { tmp.Populate_From_Report(dt); }
                        f.table_2.Add(tmp);
                        f.comb_T02.Items.Add(tmp.lblShare.Text);
                    }
                }
                if (ds.DataSetName == "S03")
                {
                    if (isNotReport && ds.Tables.Count == 1) { f.s03.Populate_From_File(ds.Tables[0]); }
                }
                if (ds.DataSetName == "S04")
                {
                    if (ds.Tables.Count == 1)
                    {
                        if (isNotReport) { f.s04.Populate_From_File(ds.Tables[0]); }
                        else { f.s04.Populate_From_Report(ds.Tables[0]); }
                    }
                }
            }
            // Baseline taken from the combo's item count; Client_Open_File then sets it again from
            // table_2.Count.
            f.old_table2_number = f.comb_T02.Items.Count;
        }

        public void Language()
        {
            f.language.Set_All(f);
        }

        /// <summary>
        /// ShowShortcutKeys only controls whether the key text is displayed next to each menu item.
        /// </summary>
        public void ShowShortcut(bool show)
        {
            f.menu_New.ShowShortcutKeys = show;
            f.menu_Open.ShowShortcutKeys = show;
            f.menu_Save.ShowShortcutKeys = show;
            f.menu_SaveAs.ShowShortcutKeys = show;
            f.mLanguage.ShowShortcutKeys = show;
            f.menu_Quit.ShowShortcutKeys = show;
            f.menu_T02_Add.ShowShortcutKeys = show;
            f.menu_Export_Data.ShowShortcutKeys = show;

            f.menu_T01.ShowShortcutKeys = show;
            f.menu_T02.ShowShortcutKeys = show;
            f.menu_T03.ShowShortcutKeys = show;
            f.mPreference.ShowShortcutKeys = show;
        }


    }
}
