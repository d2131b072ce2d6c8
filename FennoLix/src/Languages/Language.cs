using System.Linq;
using System.Windows.Forms;
using FennoLix.Forms;
using FennoLix.Tableaux.T2;

namespace FennoLix.Languages
{
    /// <summary>
    /// Chooses between the two wording classes using pref.program_langue. "F" selects French and
    /// any other value selects English.
    /// </summary>
    public class Language
    {
        public English english;
        public French french;

        #region calls
        /// <summary>
        /// Fills both phrase sets at once, so the Get_ methods return text even before any menu
        /// pass.
        /// </summary>
        public Language()
        {
            english = new English();
            french = new French();
            english.Eng();
            french.Fra();
        }

        private void Reset(MainForm f)
        {
            english.shortcuts = f.pref.shortcuts;
            french.shortcuts = f.pref.shortcuts;
        }

        /// <summary>
        /// Relabels every open view. The import form may not exist, so it is null-checked first.
        /// </summary>
        public void Set_All(MainForm f)
        {
            Set_Menu(f);
            Set_Title(f);
            f.s01.Language();
            foreach (S02 ucS02 in f.table_2) ucS02.Language();
            f.s03.Language();
            f.s04.Language();
            if (f.fimport != null) f.fimport.Language();
            // Relation and status are read from the current client, so a language switch updates
            // them at once.
            f.txtClientRelation.Text = Get_Relation(f);
            f.txtClientStatus.Text = Get_Status(f);
        }

        /// <summary>
        /// Rebuilds the title from scratch, keeping the name of the open file and the unsaved "*"
        /// marker.
        /// </summary>
        public void Set_Title(MainForm f)
        {
            // Read before the title is overwritten, because the marker would otherwise be lost.
            bool hasStar = f.Text.Contains("*");
            // Title
            if (f.pref.program_langue == "F") f.Text = "DT Développeur" + " - Version " + Application.ProductVersion;
            else f.Text = "DT Toolkit" + " - Version " + Application.ProductVersion;
            // Name file present
            string fileName = f.client.fullpath.Split('\\').Last();
            if (fileName != string.Empty)
                f.Text += " - " + fileName;
            // Name file present and modified
            if (hasStar)
                f.Text += " *";
        } // End Set_Title

        /// <summary>
        /// Syncs the shortcut flag first, then runs only the selected language's pass.
        /// </summary>
        public void Set_Menu(MainForm f)
        {
            Reset(f);
            if (f.pref.program_langue == "F") french.Set_Menu(f);
            else english.Set_Menu(f);
        }

        /// <summary>
        /// Returns the opening line in the program's language.
        /// </summary>
        public string Get_Ouverture(MainForm f)
        {
            if (f.pref.program_langue == "F") return french.ouverture;
            else return english.ouverture;
        }

        /// <summary>
        /// Returns the Buy line in the program's language.
        /// </summary>
        public string Get_Achat(MainForm f)
        {
            if (f.pref.program_langue == "F") return french.achat;
            else return english.achat;
        }

        /// <summary>
        /// Returns the Balance text in the program's language.
        /// </summary>
        public string Get_Balance(MainForm f)
        {
            if (f.pref.program_langue == "F") return french.balance;
            else return english.balance;
        }

        /// <summary>
        /// Returns the closing line in the program's language.
        /// </summary>
        public string Get_Fermeture(MainForm f)
        {
            if (f.pref.program_langue == "F") return french.fermeture;
            else return english.fermeture;
        }

        /// <summary>
        /// Returns the Reverse split text in the program's language.
        /// </summary>
        public string Get_Reverse(MainForm f)
        {
            if (f.pref.program_langue == "F") return french.reverse;
            else return english.reverse;
        }

        /// <summary>
        /// Returns the  Split text in the program's language.
        /// </summary>
        public string Get_Split(MainForm f)
        {
            if (f.pref.program_langue == "F") return french.split;
            else return english.split;
        }

        /// <summary>
        /// Returns the Total text in the program's language.
        /// </summary>
        public string Get_Total(MainForm f)
        {
            if (f.pref.program_langue == "F") return french.total;
            else return english.total;
        }

        /// <summary>
        /// Returns the Sale line in the program's language.
        /// </summary>
        public string Get_Vente(MainForm f)
        {
            if (f.pref.program_langue == "F") return french.vente;
            else return english.vente;
        }

        public string Get_Relation(MainForm f)
        {
            if (f.pref.program_langue == "F") return french.Get_Relation(f);
            else return english.Get_Relation(f);
        }

        public string Get_Status(MainForm f)
        {
            if (f.pref.program_langue == "F") return french.Get_Status(f);
            else return english.Get_Status(f);
        }
        #endregion
    }
}
