/*
 * Wires the main window's menu items, toolbar buttons and closing event to handlers that create,
 * open, save and export a client file, build Excel workbooks and switch between the four table
 * views. New, Open, Report, Quit and Export first call Reset. When Main_Function reports unsaved
 * changes, they ask the user and clear canContinue on Cancel or on a failed save, and the action
 * runs only while canContinue stays true. Saving goes through Save, which falls back to SaveAs,
 * and both end with Main_Function.Table_Saved to clear the change markers. Form_Closing reuses
 * Menu_Quit and reads canContinue afterwards to decide whether the window may close.
 */
using FennoLix.Clients;
using FennoLix.Forms;
using FennoLix.Tableaux.T2;
using FennoLix.Utiles;
using FennoLix.Warnings;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FennoLix.Gestion
{
    public class Evenements
    {
        /// <summary>
        /// The main window; every handler reads and changes its controls, client, preferences and
        /// table objects through this reference.
        /// </summary>
        readonly MainForm f;
        /// <summary>
        /// Outcome of the current prompt-and-save step, shared between a handler and Form_Closing.
        /// Reset sets it to true at the start of an action, and it goes false on Cancel, on a
        /// failed save or on a failed export check.
        /// </summary>
        bool canContinue;

        /// <summary>
        /// Subscribes every handler at construction, so the form's controls must already exist;
        /// each further instance would add another subscription and make handlers run more than
        /// once.
        /// </summary>
        public Evenements(MainForm form1)
        {
            f = form1;

            f.menu_New.Click += Menu_New;
            f.butn_New.Click += Menu_New;
            // btnClose shares the New handler, so closing the client view goes through the same
            // unsaved-changes prompt and then clears everything.
            f.btnClose.Click += Menu_New;
            f.menu_Open.Click += Menu_Open;
            f.butn_Open.Click += Menu_Open;
            f.menu_Save.Click += Menu_Save;
            f.butn_Save.Click += Menu_Save;
            f.menu_SaveAs.Click += Menu_Save_As;
            f.butn_SaveAs.Click += Menu_Save_As;
            f.mLanguage.Click += Menu_Language;
            f.menu_Report.Click += Menu_Report;

            //Menu Files (excel)
            f.menu_Excel_Import.Click += Excel_Import_Click;
            // All five pattern items share one handler, which picks the tables to build from the
            // sender's AccessibleName.
            f.menu_Excel_Patern_T01.Click += Excel_Pattern_Click;
            f.menu_Excel_Patern_T02.Click += Excel_Pattern_Click;
            f.menu_Excel_Patern_T03.Click += Excel_Pattern_Click;
            f.menu_Excel_Patern_T04.Click += Excel_Pattern_Click;
            f.menu_Excel_Patern_All.Click += Excel_Pattern_Click;
            // Same scheme for the items that save filled tables.
            f.menu_Excel_Save_T01.Click += Excel_Save_Click;
            f.menu_Excel_Save_T02.Click += Excel_Save_Click;
            f.menu_Excel_Save_T03.Click += Excel_Save_Click;
            f.menu_Excel_Save_T04.Click += Excel_Save_Click;
            f.menu_Excel_Save_All.Click += Excel_Save_Click;

            f.menu_Quit.Click += Menu_Quit;
            // Closing the window by any means runs the same path as the Quit menu.
            f.FormClosing += Form_Closing;

            //Buttons for Sheets
            f.butn_Export_Data.Click += Menu_Export;
            f.menu_Export_Data.Click += Menu_Export; 
            f.menu_T01.Click += Menu_T01_Click;
            f.butn_T01.Click += Menu_T01_Click;
            f.menu_T02.Click += Menu_T02_Click;
            f.butn_T02.Click += Menu_T02_Click;
            // The T2 item, the add item and the combo all reach Menu_T02_Click, which tells them
            // apart by AccessibleName.
            f.menu_T02_Add.Click += Menu_T02_Click;
            f.butn_T02_Add.Click += Menu_T02_Click;
            f.comb_T02.SelectedIndexChanged += Menu_T02_Click;
            f.menu_T03.Click += Menu_T03_Click;
            f.butn_T03.Click += Menu_T03_Click;
            f.menu_T04.Click += Menu_T04_Click;
            f.butn_T04.Click += Menu_T04_Click;

            //Menu Options
            f.menu_shortcut.Click += Menu_Shortcuts;
            f.menu_Find_Client.Click += Menu_Search;
            f.butn_Find_Client.Click += Menu_Search;
            f.menu_fopen.Click += Menu_Connexion;
            f.butn_fopen1.Click += Menu_Connexion;
            f.butn_fopen2.Click += Menu_Connexion;
            // menu_Report already raises Menu_Report; this second subscription runs after it on
            // the same click.
            f.menu_Report.Click += Menu_Carryforward;
            f.mPrint.Click += Menu_Print;
        }

        private void Reset()
        {
            canContinue = true;
        }

        /// <summary>
        /// Writes to the client's existing file when one exists at fullpath; a missing file or a
        /// failed write falls back to SaveAs, which may choose a path itself. Returns false when
        /// nothing ends up saved, and callers store that in canContinue.
        /// </summary>
        private bool Save()
        {
            bool AllsOK = true;

            if (System.IO.File.Exists(f.client.fullpath))
            {
                f.client.Set_DataSet(f);
                if (!(Sauver.Client_Save(f.client)))
                {
                    AllsOK = SaveAs();
                }
            }
            else
            {
                AllsOK = SaveAs();
            }
            
            if (AllsOK) { f.fct.Table_Saved(); }

            return AllsOK;
        }

        /// <summary>
        /// Refuses to save a project that has neither a client id nor unsaved changes, showing I03
        /// and returning false. Otherwise it builds a default file name when the client has no path
        /// yet.
        /// </summary>
        private bool SaveAs()
        {
            bool AllsOK = true;

            if (!(f.fct.infochange) && f.client.id == string.Empty)
            {
                Informations.I03_Save_Empty_Project(f.pref.program_langue);
                AllsOK = false;
            }
            if (AllsOK)
            {
                if (f.client.fullpath == string.Empty)
                {
                    if (f.client.id == string.Empty)
                    {
                        // With no client id the name depends only on language and tax year, e.g.
                        // English and 2019 give New_Client_2019.dttk.
                        f.client.fullpath = (f.pref.program_langue == "E" ? "New_Client_" : "Nouveau_Client_") + f.pref.taxyear + ".dttk";
                    }
                    else
                    {
                        // Spaces are removed from both names: id A12, first "A B", last "C D" and
                        // year 2019 give A12_AB_CD_2019.dttk.
                        f.client.fullpath = f.client.id + "_" + f.client.first.Replace(" ", "") + "_" + f.client.last.Replace(" ", "") + "_" + f.pref.taxyear + ".dttk";
                    }
                }
                f.client.Set_DataSet(f);
                // Client_Save_As receives the suggested path on the client; its result decides
                // whether Table_Saved runs.
                AllsOK = (Sauver.Client_Save_As(f.client));
            }

            if (AllsOK) { f.fct.Table_Saved(); }

            return AllsOK;
        }

        /// <summary>
        /// No keeps going and discards the changes, Yes goes on only if Save succeeds, and Cancel
        /// stops. Any other dialog result leaves canContinue true. Open, Report, Quit and Export
        /// handle the answer the same way. Reset_All then replaces the client with a new one.
        /// </summary>
        private void Menu_New(object sender, EventArgs e)
        {
            Reset();
            if (f.fct.infochange)
            {
                DialogResult dlgr = Dialogues.Q02_SaveBeforeCreateNewClient(f.pref.program_langue);
                if (dlgr == DialogResult.No) { }
                else if (dlgr == DialogResult.Yes) { canContinue = Save(); }
                else if (dlgr == DialogResult.Cancel) { canContinue = false; }
            }
            if (canContinue)
            {
                f.fct.Reset_All();
            }
        }

        private void Menu_Open(object sender, EventArgs e)
        {
            Reset();
            if (f.fct.infochange)
            {
                DialogResult dlgr = Dialogues.Q06_OpenProject(f.pref.program_langue);
                if (dlgr == DialogResult.No) { }
                else if (dlgr == DialogResult.Yes) { canContinue = Save(); }
                else if (dlgr == DialogResult.Cancel) { canContinue = false; }
            }
            if (canContinue)
            {
                Client opened = Ouvrir.Open_Client(f.pref);
                // A null result keeps the current client and tables untouched.
                if (opened != null)
                {
                    f.client = opened;
                    // true loads the file as a saved client, including its S01 and S03 tables.
                    f.fct.Client_Open_File(true);
                }
            }
        }

        /// <summary>
        /// Loads a report as the base for a new client file. Clearing filename, fullpath and date
        /// detaches the client from the report file. Save then finds no file and goes to SaveAs
        /// with a default name, and Buttons_Saves treats it as never saved. The timer fields show
        /// 00 because a default DateTime has zero hour, minute and second.
        /// </summary>
        private void Menu_Report(object sender, EventArgs e)
        {
            Reset();
            if (f.fct.infochange)
            {
                DialogResult dlgr = Dialogues.Q06_OpenProject(f.pref.program_langue);
                if (dlgr == DialogResult.No) { }
                else if (dlgr == DialogResult.Yes) { canContinue = Save(); }
                else if (dlgr == DialogResult.Cancel) { canContinue = false; }
            }
            if (canContinue)
            {
                Client opened = Ouvrir.Open_Report(f.pref);
                if (opened != null)
                {
                    opened.filename = string.Empty;
                    opened.fullpath = string.Empty;
                    opened.date = new DateTime();
                    f.client = opened;
                    // false makes Table_Populate skip S01 and S03 and read S02 and S04 as report
                    // data.
                    f.fct.Client_Open_File(false);
                }
            }

        }

        /// <summary>
        /// Save and Save As ask nothing; they only reset canContinue before writing.
        /// </summary>
        private void Menu_Save(object sender, EventArgs e)
        {
            Reset();
            Save();
        }

        private void Menu_Save_As(object sender, EventArgs e)
        {
            Reset();
            SaveAs();
        }

        /// <summary>
        /// When allowed to go on, it saves the preferences, closes the request object and ends the
        /// process with exit code 0. No code after Environment.Exit runs.
        /// </summary>
        public void Menu_Quit(object sender, EventArgs e)
        {
            Reset();
            if (f.fct.infochange)
            {
                DialogResult dlgr = Dialogues.Q03_SaveBeforeQuit(f.pref.program_langue);
                if (dlgr == DialogResult.No) { }
                else if (dlgr == DialogResult.Yes) { canContinue = Save(); }
                else if (dlgr == DialogResult.Cancel) { canContinue = false; }
            }

            if (canContinue)
            {
                // Must come before Preference_Save so the written file holds the values now on the
                // connection form.
                f.pref.Saving_Preferences(f.fopen);
                f.requete.Close();
                Sauver.Preference_Save(f.pref);
                Environment.Exit(0);
            }
        }

        private void Menu_Export(object sender, EventArgs e)
        {
            Reset();
            if (f.fct.infochange)
            {
                DialogResult dlgr = Dialogues.Q09_Save(f.pref.program_langue);
                if (dlgr == DialogResult.No) { }
                else if (dlgr == DialogResult.Yes) { canContinue = Save(); }
                else if (dlgr == DialogResult.Cancel) { canContinue = false; }
            }
            if (canContinue)
            {
                List<FennoLix.Clients.Famille> fam = Getting.Get_Family_Members(f);
                // A null list skips the membership check, so export may go ahead.
                if (fam != null)
                {
                    // The client must appear in the family list with both the same id and the same
                    // sin; a match on only one of them still blocks the export.
                    if (fam.FindIndex(x => x.id == f.client.id && x.sin == f.client.sin) == -1) //if not exist in database
                    {
                        Avertissement.W20_Database_Not_Associate_For_This_Client(f.pref.program_langue);
                        canContinue = false;
                    }
                }
            }
            // This check runs whatever the earlier steps decided. When table 4 has data that has
            // not been calculated, it warns, blocks the export and brings table 4 to the front.
            if (f.s04.fct.Data_Not_Empty() && !f.s04.calc.isCalc)
            {
                Avertissement.W23_NeedCalcOnMedical(f.pref.program_langue);
                canContinue = false;
                f.fct.Table_Show(4);
            }

            if (canContinue)
            {
                // A new import form is created on every export that passes the checks and kept in
                // f.fimport.
                f.fimport = new Fimport(f)
                {
                    Visible = true
                };
            }
        }

        /// <summary>
        /// When Menu_Quit goes ahead it ends the process with Environment.Exit, so e.Cancel is
        /// reached only after a Cancel or a failed save, and keeps the window open. A thrown
        /// exception lets the window close.
        /// </summary>
        private void Form_Closing(object sender, FormClosingEventArgs e)
        {
            try
            {
                Menu_Quit(sender, e);                     
                if (!canContinue)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception)
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Toggles the interface language: F becomes E and any other value becomes F, then Language
        /// reapplies the texts.
        /// </summary>
        private void Menu_Language(object sender, EventArgs e)
        {
            if (f.pref.program_langue == "F") { f.pref.program_langue = "E"; }
            else { f.pref.program_langue = "F"; }

            f.fct.Language();
        }

        private void Excel_Import_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty path from Open_Excel means nothing to import. Any exception from
                // opening or importing shows W18 and closes the Excel application.
                string pathfile = Ouvrir.Open_Excel();

                if (pathfile != string.Empty)
                {
                    f.feuille.Import_Data(pathfile);
                }
            }
            catch (Exception ex)
            {
                Avertissement.W18_ExcelErrors(f.pref.program_langue, ex);
                f.feuille.Close_Application();
            }
        }

        /// <summary>
        /// Builds empty templates, with true as the second argument. It creates one sheet for a
        /// single table and four for All.
        /// </summary>
        private void Excel_Pattern_Click(object sender, EventArgs e)
        {
            ToolStripItem sent = (ToolStripItem) sender;

            int nb = sent.AccessibleName == "All" ? 4 : 1 ;

            try
            {
                f.feuille.Open_Application(f.pref.isBorder);
                f.feuille.Create_Worksheets(nb);

                // sidx is pre-incremented at each Create call, so sheets get consecutive indexes
                // from 0; for All, T4 gets 0, T3 1, T2 2 and T1 3.
                int sidx = -1;
                switch (sent.AccessibleName)
                {
                    case "T1":
                        f.feuille.Create_T1(++sidx, true );
                        break;
                    case "T2":
                        // -1 is passed in place of a table_2 index for the template.
                        f.feuille.Create_T2(++sidx, true, -1);
                        break;
                    case "T3":
                        f.feuille.Create_T3(++sidx, true);
                        break;
                    case "T4":
                        f.feuille.Create_T4(++sidx, true);
                        break;
                    case "All":
                        f.feuille.Create_T4(++sidx, true);
                        f.feuille.Create_T3(++sidx, true);
                        f.feuille.Create_T2(++sidx, true, -1);
                        f.feuille.Create_T1(++sidx, true);
                        break;
                }
                f.feuille.Preferences();
            }
            catch (Exception ex)
            {
                Avertissement.W18_ExcelErrors(f.pref.program_langue, ex);
                f.feuille.Close_Application();
            }
        }

        /// <summary>
        /// Exports the filled tables, with false as the second argument. The sheet count matches
        /// the calls below: one for T1, T3 or T4, one per T2 sheet, and the T2 sheets plus three
        /// for All.
        /// </summary>
        private void Excel_Save_Click(object sender, EventArgs e)
        {
            ToolStripItem sent = (ToolStripItem)sender;
            int nb=1;
            switch (sent.AccessibleName)
            {
                case "T2":
                    nb = f.table_2.Count;
                    break;
                case "All": 
                    // With two T2 sheets, All creates five worksheets: T4 at 0, T3 at 1,
                    // table_2[1] at 2, table_2[0] at 3 and T1 at 4.
                    nb = f.table_2.Count + 3;
                    break;
                default:
                    break;
            }              

            try 
	        {
                int sidx = -1;

                f.feuille.Open_Application(f.pref.isBorder);
                f.feuille.Create_Worksheets(nb);
                int idx; int idx1;
                switch (sent.AccessibleName)
                {
                    case "T1":
                        f.feuille.Create_T1(++sidx, false);
                        break;
                    case "T2":
                        // T2 sheets are written from the last to the first; with no T2 sheet nb is
                        // 0 and no Create_T2 call is made.
                        for (idx = f.table_2.Count - 1; idx >= 0; idx--)
                        {
                            f.feuille.Create_T2(++sidx, false, idx);
                        }
                        break;
                    case "T3":
                        f.feuille.Create_T3(++sidx, false);
                        break;
                    case "T4":
                        f.feuille.Create_T4(++sidx, false);
                        break;
                    case "All":
                        f.feuille.Create_T4(++sidx, false);
                        f.feuille.Create_T3(++sidx, false);
                        for (idx1 = f.table_2.Count - 1; idx1 >= 0; idx1--)
                        {
                            f.feuille.Create_T2(++sidx, false, idx1);
                        }
                        f.feuille.Create_T1(++sidx, false);
                        break;
                }
                f.feuille.Preferences();    
        	}
	        catch (Exception ex)
	        {
                Avertissement.W18_ExcelErrors(f.pref.program_langue, ex);
                f.feuille.Close_Application();
	        }
        }

        private void Menu_Carryforward(object sender, EventArgs e)
        {
        }

        private void Menu_Print(object sender, EventArgs e)
        {
        }

        private void Menu_T01_Click(object sender, EventArgs e) { f.fct.Table_Show(1); }
        private void Menu_T02_Click(object sender, EventArgs e)
        {
            // The sender is cast to ToolStripItem and routed by its AccessibleName; an unknown
            // name does nothing.
            var src = ((ToolStripItem)sender).AccessibleName;

            switch (src)
            {
                case "T2" :
                    // With no T2 sheet yet, the T2 command adds one instead of showing an empty
                    // view.
                    if (f.table_2.Count > 0) { f.fct.Table_Show(2); }
                    else                     { f.Sheet_2_Addition(); }
                    break;
                case "T2_Add" :
                    f.Sheet_2_Addition();
                    break;
                case "Combo_T2" :
                    // The combo's index becomes the current T2 sheet before Table_Show displays
                    // it.
                    f.sheetindex = f.comb_T02.SelectedIndex;
                    f.fct.Table_Show(2);
                    break;
                default :
                    break;
            }
        }
        private void Menu_T03_Click(object sender, EventArgs e) { f.fct.Table_Show(3); }
        private void Menu_T04_Click(object sender, EventArgs e) { f.fct.Table_Show(4); }

        private void Menu_Shortcuts(object sender, EventArgs e)
        {
            // Flips whether shortcut keys are displayed in the menus and stores the choice in the
            // preferences.
            f.pref.shortcuts = !f.pref.shortcuts;
            f.fct.ShowShortcut(f.pref.shortcuts);
        }

        private void Menu_Search(object sender, EventArgs e)
        {
            // A closed search form is disposed, so it is rebuilt before being shown, and the
            // connection form refreshes its connection colour at that moment.
            if (f.fsearch.IsDisposed)
            {
                f.fsearch = new FSearch(f);
                f.fopen.Color_Connexion();
            }
            f.fsearch.Visible = true;
        }

        private void Menu_Connexion(object sender, EventArgs e)
        {
            // The connection form is kept between uses and only made visible again.
            f.fopen.Visible = true;
        }

    }
}
