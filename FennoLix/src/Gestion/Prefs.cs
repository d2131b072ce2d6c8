/*
 * Holds the user's saved settings and moves them to and from the connection form. Open_Preferences
 * fills the form's fields from the stored values, and Saving_Preferences reads them back.
 * Select_FirstEmptyFieldForSDKConnexion puts focus on the first field still empty.
 */
using FennoLix.Forms;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FennoLix.Gestion
{
    public class Prefs
    {
        public bool isBorder;
        public bool excel_show_comment;
        public bool shortcuts = true;
        /// <summary>
        /// Language chosen on the connection form, stored as 'F' or 'E'; it is separate from
        /// program_langue, the interface language that Evenements toggles.
        /// </summary>
        public char language = 'F';
        public int taxyear = 2019;
        public int module = 1;
        public int emptylines = 20;
        public string user = string.Empty;
        public string passwrd = string.Empty;
        public string datapath = string.Empty;
        public string sdkpswd = string.Empty;
        public string workingpath = string.Empty;
        public string program_langue = "F";
        public List<string> listpath = new List<string>();

        public Prefs()
        {

        }

        public void Open_Preferences(Fopen open)
        {
            open.txtUser.Text = user;
            // Set here before the list items are added, then again after they are, when the path
            // can match an entry.
            open.cboDatabase.SelectedItem = datapath;
            open.txtSDKpwd.Text = sdkpswd;
            open.cboTaxYear.SelectedItem = taxyear.ToString();

            if (open.cboTaxYear.SelectedItem == null)
            {
                // A saved year that the list does not offer gives the first year in the list.
                open.cboTaxYear.SelectedIndex = 0;
            }

            try
            {
                // module 1 to N maps to index 0 to N-1; a value with no matching index makes the
                // setter throw, and the first module is selected instead.
                open.cboModule.SelectedIndex = module - 1;
            }
            catch (Exception)
            {
                open.cboModule.SelectedIndex = 0;
            }

            // 'F' selects index 1 and anything else index 0; Saving_Preferences maps back the same
            // way.
            open.cboLangue.SelectedIndex = language == 'F'? 1 : 0 ;

            if (listpath.Count > 0)
            {
                foreach (string item in listpath)
                {
                    open.cboDatabase.Items.Add(item);
                }
                open.cboDatabase.SelectedItem = datapath;
            }
            else 
            {
                if (datapath != string.Empty)
                {
                    open.cboDatabase.Items.Add(datapath);
                    open.cboDatabase.SelectedItem = datapath;
                } 
            }

        }

        /// <summary>
        /// Focus goes to the first empty field in the order tax year, module, language, user,
        /// password. A missing SDK password focuses the database browse button, and a full form
        /// focuses Login.
        /// </summary>
        public void Select_FirstEmptyFieldForSDKConnexion(Fopen f1)
        {
            if (f1.cboTaxYear.SelectedItem.ToString() == string.Empty) { f1.cboTaxYear.Select(); return; }
            if (f1.cboModule.SelectedItem.ToString() == string.Empty) { f1.cboModule.Select(); return; }
            if (f1.cboLangue.SelectedItem.ToString() == string.Empty) { f1.cboLangue.Select(); return; }
            if (f1.txtUser.Text == string.Empty) { f1.txtUser.Select(); return; }
            if (f1.txtPwd.Text == string.Empty) { f1.txtPwd.Select(); return; }
            if (f1.txtSDKpwd.Text == string.Empty) { f1.bBrowseDatabase.Select(); return; }

            f1.btnLogin.Select();
        }

        public void Saving_Preferences(Fopen f1)
        {
            user = f1.txtUser.Text;
            if (f1.cboDatabase.SelectedItem != null) { datapath = f1.cboDatabase.SelectedItem.ToString(); }
            else { datapath = string.Empty; }
            sdkpswd = f1.txtSDKpwd.Text;
            if (f1.cboTaxYear.SelectedItem != null)
            {
                int ts;
                // A year that does not parse leaves ts at 0, and 0 is stored.
                int.TryParse(f1.cboTaxYear.SelectedItem.ToString(), out ts);
                taxyear = ts;
            }
            // Indexes 1 to 3 give modules 2 to 4; any other index, including -1 for no selection,
            // gives module 1.
            switch (f1.cboModule.SelectedIndex)
            {
                case 1: module = 2; break;
                case 2: module = 3; break;
                case 3: module = 4; break;
                default: module = 1; break;
            }
            if (f1.cboLangue.SelectedIndex == 1) { language = 'F'; }
            else { language = 'E'; }
        }
    }
}
