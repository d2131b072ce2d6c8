/*
 * Applies English text to the main form. Set_Menu fills the phrase fields, then relabels the
 * menus, toolbar buttons, client panel and timer buttons, and asks the open and search forms to
 * relabel themselves. Language reads the phrase fields through its Get_* methods whenever
 * pref.program_langue is not "F", and its constructor calls Eng once so they are filled before any
 * menu is built. Get_Relation and Get_Status turn the client's numeric relation and status codes
 * into English words, which Language.Set_All writes into the client text boxes.
 */
using System.Linq;
using System.Windows.Forms;
using FennoLix.Utiles;

namespace FennoLix.Languages
{
    /// <summary>
    /// Language creates one instance in its constructor and reuses it on every switch to English,
    /// so the fields keep their values between calls.
    /// </summary>
    public class English
    {
        #region variables
        /// <summary>
        /// Copy of pref.shortcuts that Language.Reset writes before each Set_Menu call; the menu
        /// code below reads pref.shortcuts directly instead.
        /// </summary>
        internal bool shortcuts = false;
        /// <summary>
        /// The phrase fields stay empty until Eng runs; for example, Language.Get_Ouverture returns
        /// ouverture when program_langue is not "F".
        /// </summary>
        internal string ouverture = string.Empty;
        internal string achat = string.Empty;
        internal string vente = string.Empty;
        internal string fermeture = string.Empty;
        internal string total = string.Empty;
        internal string balance = string.Empty;
        internal string split = string.Empty;
        internal string reverse = string.Empty;
        internal string copy = string.Empty;
        internal string paste = string.Empty;
        internal string delete = string.Empty;
        #endregion

        #region calls
        /// <summary>
        /// Eng runs first so the phrase fields are current before any label changes, and
        /// Main_Client reads lblClient and pref.module as they stand at that moment. The
        /// Get_Relation and Get_Status text reaches the form through Language.Set_All.
        /// </summary>
        internal void Set_Menu(Forms.MainForm f)
        {
            Eng();
            Menu_1(f);
            Menu_2(f);
            f.fopen.Language();
            Main_Client(f);
            f.fsearch.Language();
            Get_Relation(f);
            Get_Status(f);
        }
        #endregion

        #region eng
        /// <summary>
        /// Assigns fixed strings, so calling it again on each switch gives the same result.
        /// </summary>
        public void Eng()
        {
            ouverture = "Opening";
            achat = "Buy";
            vente = "Sell";
            fermeture = "Closing";
            total = "Total";
            balance = "Balance";
            reverse = "Reverse split";
            split = "Stock split";
            copy = "Copy (Ctrl + C)";
            paste = "Paste (Ctrl + V)";
            delete = "Delete (Delete)";
        } // End eng

        /// <summary>
        /// Each table title is repeated under the Excel template, Excel save and Window menus, so
        /// all three menus read alike.
        /// </summary>
        void Menu_1(Forms.MainForm f1)
        {
            f1.mFile.Text = "File";
            f1.menu_New.Text = "New";
            f1.menu_Open.Text = "Open";
            f1.menu_Save.Text = "Save";
            f1.menu_SaveAs.Text = "Save as...";
            // Uses one less than pref.taxyear, so the item always names the year before the
            // configured tax year.
            f1.menu_Report.Text = "Carryforward file from " + (f1.pref.taxyear - 1).ToString();

            f1.mExcelSaveAs.Text = "Excel - Save as...";
            // Template
            f1.mExcelPattern.Text = "Excel - Template";
            f1.menu_Excel_Patern_T01.Text = "Table 1 - Disposition of shares, mutual funds, and other shares";
            f1.menu_Excel_Patern_T02.Text = "Table 2 - Disposition of similar shares (ACB)";
            f1.menu_Excel_Patern_T03.Text = "Table 3 - Disposition of notes and treasury bills (short term)";
            f1.menu_Excel_Patern_T04.Text = "Table 4 - Medical reconciliation";
            f1.menu_Excel_Patern_All.Text = "All Tables";
            // Import
            f1.menu_Excel_Import.Text = "Excel - Import data";
            // Save
            f1.menu_Excel_Save_T01.Text = "Table 1 - Disposition of shares, mutual funds, and other shares";
            f1.menu_Excel_Save_T02.Text = "Table 2 - Disposition of similar shares (ACB)";
            f1.menu_Excel_Save_T03.Text = "Table 3 - Disposition of notes and treasury bills (short term)";
            f1.menu_Excel_Save_T04.Text = "Table 4 - Medical reconciliation";
            f1.menu_Excel_Save_All.Text = "All Tables";

            // The language item shows its prompt in the target language, so in English mode it
            // reads in French; French.Menu_1 does the reverse.
            f1.mLanguage.Text = "Changer de langue à français";
            f1.menu_T02_Add.Text = "Add Table 2 - Disposition of similar shares (ACB)";
            f1.menu_Quit.Text = "Exit";

            f1.mTools.Text = "Tools";
            f1.menu_Export_Data.Text = "Export to DT Max";

            f1.mSearch.Text = "Search";
            f1.menu_Find_Client.Text = "Search for a client";

            f1.mPreference.Text = "Preferences";
            // The text names the action rather than the state: while pref.shortcuts is true the
            // shortcuts are shown, so the item offers to hide them.
            f1.menu_shortcut.Text = f1.pref.shortcuts ? "Hide shortcuts" : "Show shortcuts";

            f1.mSDK.Text = "Database";
            f1.menu_fopen.Text = "Connect to DT Max";

            f1.mWindow.Text = "Window";
            f1.menu_T01.Text = "Table 1 - Disposition of shares, mutual funds, and other shares";
            f1.menu_T02.Text = "Table 2 - Disposition of similar shares (ACB)";
            f1.menu_T03.Text = "Table 3 - Disposition of notes and treasury bills (short term)";
            f1.menu_T04.Text = "Table 4 - Medical reconciliation";

            f1.mHelp.Text = "Help ?";
        } // End menu_1

        /// <summary>
        /// Toolbar buttons show short codes as their visible Text and carry the full table titles
        /// as tooltips.
        /// </summary>
        void Menu_2(Forms.MainForm f)
        {
            f.butn_New.ToolTipText = "New file...";
            f.butn_Open.ToolTipText = "Open...";
            f.butn_Save.ToolTipText = "Save...";
            f.butn_SaveAs.ToolTipText = "Save as...";
            f.btnClose.ToolTipText = "Close...";
            f.butn_fopen2.ToolTipText = "Connect to DT Max";
            f.butn_Export_Data.ToolTipText = "Export to DT Max";

            f.butn_T01.ToolTipText = "Table 1 - Disposition of shares, mutual funds, and other shares";
            f.butn_T02_Add.ToolTipText = "Add table 2 - Disposition of similar shares (ACB)";
            f.butn_T02.ToolTipText = "Table 2 - Disposition of similar shares (ACB)";
            f.butn_T03.ToolTipText = "Table 3 - Disposition of notes and treasury bills (short term)";
            f.butn_T04.ToolTipText = "Table 4 - Medical reconciliation";

            f.lblListeTable.Text = "Table #";
            f.butn_T01.Text = "SMF";  // Stock, Mutual fund
            f.butn_T02_Add.Text = "+ ACB";
            f.butn_T02.Text = "ACB";  // Adjusted Cost Base
            f.butn_T03.Text = "NTB";  // Notes, Treasury bill
            f.butn_T04.Text = "MEDICAL";
        } // End menu_2

        void Main_Client(Forms.MainForm f1)
        {
            // Informations client
            if (f1.lblClient.Text.StartsWith("ID") || f1.lblClient.Text == string.Empty)
            {
                // This branch is reached only while lblClient is empty or holds the placeholder,
                // which starts with "ID" in both languages, so a loaded client name is left alone.
                // A trailing "*" is kept so the unsaved marker survives the switch; empty text has
                // no "*" and gets the plain placeholder.
                if (f1.lblClient.Text.Contains("*"))
                    f1.lblClient.Text = "ID - Last name, First name *";
                else f1.lblClient.Text = "ID - Last name, First name";
            }
            // 1 is an individual, 2 a corporation and 3 a trust; corporations and trusts blank the
            // last name, SIN, relation and status labels. Any other module value leaves all five
            // labels as they were.
            switch (f1.pref.module)
            {
                case 1:
                    f1.lblFirst.Text = "First name";
                    f1.lblLast.Text = "Last name";
                    f1.lblSin.Text = "SIN";
                    f1.lblRelation.Text = "Relation";
                    f1.lblStatus.Text = "Status";
                    break;  // Personal Individual
                case 2:
                    f1.lblFirst.Text = "Corporation name";
                    f1.lblLast.Text = "";
                    f1.lblSin.Text = "";
                    f1.lblRelation.Text = "";
                    f1.lblStatus.Text = "";
                    break;  // Corporation
                case 3:
                    f1.lblFirst.Text = "Trust name";
                    f1.lblLast.Text = "";
                    f1.lblSin.Text = "";
                    f1.lblRelation.Text = "";
                    f1.lblStatus.Text = "";
                    break;  // Trust
            }
            // Indexes the first three context menu items directly, so the menu must already hold
            // at least three items, or the indexer throws.
            f1.contexte.MenuItems[0].Text = "Add an ACB";
            f1.contexte.MenuItems[1].Text = "Rename this ACB";
            f1.contexte.MenuItems[2].Text = "Delete this ACB";

            f1.butn_Find_Client.Text = "Search";
            f1.lblWorkTime.Text = "Billable time";

            f1.btnStart.Text = "Start";
            f1.btnEnd.Text = "End";
            f1.btnReset.Text = "Reset";
        } // End main_client

        /// <summary>
        /// c:correlationType
        /// 0 = pas de relation
        /// 1 = chef de famille
        /// 2 = conjoint
        /// 3 = fils
        /// 4 = fille
        /// 5 = mère
        /// 6 = père
        /// 7 = frère d’un chef de famille
        /// 8 = sœur d’un chef de famille
        /// 9 = oncle d’un chef de famille
        /// 10 = tante d’un chef de famille
        /// 11 = neveu d’un chef de famille
        /// 12 = nièce d’un chef de famille
        /// 13 = frère d’un conjoint
        /// 14 = sœur d’un conjoint
        /// 15 = conjoint de fait du chef de famille
        /// 16 = petit-fils d’un chef de famille
        /// 17 = petite-fille d’un chef de famille
        /// 18 = cousin d’un chef de famille
        /// 19 = cousine d’un chef de famille
        /// 20 = beau-frère d’un chef de famille
        /// 21 = belle-sœur d’un chef de famille
        /// 22 = beau-frère d’un conjoint
        /// 23 = belle-sœur d’un conjoint
        /// 24 = inconnu
        /// 25 = dépendant sans lien
        /// </summary>
        public string Get_Relation(Forms.MainForm f)
        {
            // relation is text, turned into a number by IntFromString before matching. Codes 0, 1,
            // 2 and 15 get their own result, and every other value, including 24 (unknown) and
            // codes outside the list, falls to "Dependant"; for example, "3" (son) gives
            // "Dependant".
            string clientRelation;
            switch (f.client.relation.IntFromString())
            {
                case 0: clientRelation = string.Empty; break;
                case 1: clientRelation = "Family head"; break;
                case 2: clientRelation = "Spouse"; break;
                case 15: clientRelation = "Common-law spouse"; break;
                default: clientRelation = "Dependant"; break;
            }
            return clientRelation;
        }

        /// <summary>
        /// status" : correlationstat, il y a :
        ///"0" = Inconnu
        ///1 = Célibataire
        ///2 = Marié
        ///3 = Séparé
        ///4 = Divorcé
        ///5 = Veuf
        ///6 = Conjoint invalide
        /// </summary>
        public string Get_Status(Forms.MainForm f)
        {
            // Starts empty so that codes without a case, such as 0 and 6, return an empty string,
            // while code 7 has a case even though the list above stops at 6. For example, status
            // "2" gives "Married" and "6" gives "".
            string clientStatus = string.Empty;
            switch (f.client.status.IntFromString())
            {
                case 1: clientStatus = "Single"; break;
                case 2: clientStatus = "Married"; break;
                case 3: clientStatus = "Separated"; break;
                case 4: clientStatus = "Divorced"; break;
                case 5: clientStatus = "Widowed"; break;
                case 7: clientStatus = "Common law spouse"; break;
            }
            return clientStatus;
        }
        #endregion
    }
}
