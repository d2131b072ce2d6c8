/*
 * Relabels the main form in French or English according to pref.program_langue, and shows the
 * chosen slip file names beside the three path labels. Switch picks one of the two label sets,
 * then refreshes the file-name labels in the same language. It runs again after a login or a
 * reset, so the login button text follows requete.isActive. Each label set also rebuilds the DT
 * Max language combo box and renames the client grid's column headers.
 */
namespace SynoTec.Gestion
{
    using SynoTec.Forms;
    using System.Windows.Forms;

    public class Language
    {
        private readonly MainForm f1;
        public Language(MainForm form1)
        {
            this.f1 = form1;
        }
        /// <summary>
        /// switch language for the form
        /// </summary>
        public void Switch()
        {
            // -- Adjust the DT Max version regarding the prog language
            if (this.f1.pref.program_langue == "F")
            {
                // Only "F" gives French; any other value gives English.
                this.French();
            }
            else
            {
                this.English();
            }

            // The file-name labels are refreshed on every call, after the form labels and in the
            // language just chosen.
            this.SetFederalFileName();
            this.SetQuebec1FileName();
            this.SetQuebec2FileName();
        }
        /// <summary>
        /// french language for form
        /// </summary>
        private void French()
        {
            this.f1.Text = "DT Importation - Version " + Application.ProductVersion;
            this.f1.lblLangue.Text = "English";
            this.f1.lTaxyear.Text = "Année";
            this.f1.lTaxmodule.Text = "Produits";
            this.f1.llanguage.Text = "Langue";
            this.f1.luser.Text = "Nom d'usager";
            this.f1.lpassword.Text = "Mot de passe";
            this.f1.lsdkpswd.Text = "Mot de passe (SDK)";
            this.f1.ldatabase.Text = "Emplacement de la base de données";
            this.f1.bBrowseDatabase.Text = "Parcourir";
            // The text reflects the connection state at the moment of the call, so Switch must run
            // after requete.Open for the button to read Connecté.
            this.f1.btnLogin.Text = this.f1.requete.isActive ? "Connecté" : "Connexion";
            
            this.f1.btnBrowseFed.Text = "Parcourir";
            this.f1.btnBrowseQue1.Text = "Parcourir";
            this.f1.btnBrowseQue2.Text = "Parcourir";
            this.f1.btnReset.Text = "Réinitialiser";
            this.f1.btnCreateList.Text = "Obtenir la liste";
            this.f1.lclientlist.Text = "Liste des clients";

            this.f1.lSelection.Text = "Client sélectionné";
            this.f1.lName.Text = "Nom";
            this.f1.lnas.Text = "NAS";
            this.f1.lIncome.Text = "Revenu";
            this.f1.lEmployer.Text = "Employeur";

            this.f1.lSelection.Text = "Client sélectionné";
            this.f1.lisNewClient.Text = "CE CLIENT N'EXISTE PAS";
            this.f1.lisMoreThanOne.Text = "PLUSIEURS CLIENTS AVEC CE NAS";
            this.f1.lName.Text = "Nom";
            this.f1.lnas.Text = "NAS";
            this.f1.lIncome.Text = "Revenu";
            this.f1.lEmployer.Text = "Employeur";

            this.f1.lInfoFound.Text = "Information du client dans DT Max";
            this.f1.lClientid.Text = "Numéro client";
            this.f1.lfirstname.Text = "Prénom";
            this.f1.llastname.Text = "Nom";

            this.f1.lTitreTransfer.Text = "Exporter vers DT Max";
            this.f1.lidclient.Text = "Numéro client";
            this.f1.btnInject.Text = "Exporter";
            this.f1.btnQuit.Text = "Quitter";

            // -- Save the language index
            int index = this.f1.cboLangue.SelectedIndex;

            // -- Update the combo box items
            this.f1.cboLangue.Items.Clear();
            // Position 0 stays the English entry and position 1 the French one in both label sets.
            // This matches the handlers that map index 1 to 'F', so the saved index can be
            // restored unchanged.
            this.f1.cboLangue.Items.Add("Anglais");
            this.f1.cboLangue.Items.Add("Français");

            // -- Select what was selected before the items update
            this.f1.cboLangue.SelectedIndex = index;

            // -- Datagridview rows for client's list
            this.f1.data.Columns[1].HeaderText = "NAS";
            // The grid must have at least four columns; column 0 is left untouched by both label
            // sets.
            this.f1.data.Columns[2].HeaderText = "Prénom";
            this.f1.data.Columns[3].HeaderText = "Nom";

            // -- Search for client on right side
            this.f1.lblResearch.Text = "Recherche - NAS / Nom";

            // -- Group of slips
            this.f1.lOverride.Text = "Substitution";
            this.f1.lblGroupe.Text = "Groupe de feuillets";
        }
        /// <summary>
        /// english language for form
        /// </summary>
        private void English()
        {
            this.f1.Text = "DT Import - Version " + Application.ProductVersion;
            this.f1.lblLangue.Text = "Français";
            this.f1.luser.Text = "Username";
            this.f1.lpassword.Text = "Password";
            this.f1.lsdkpswd.Text = "SDK password";
            this.f1.ldatabase.Text = "Database location";
            this.f1.lTaxmodule.Text = "Products";
            this.f1.lTaxyear.Text = "Tax year";
            this.f1.llanguage.Text = "Language";
            this.f1.btnLogin.Text = "Login";
            this.f1.bBrowseDatabase.Text = "Browse";
            // This assignment is the one that stays: Connected after a successful login, Login
            // otherwise.
            this.f1.btnLogin.Text = this.f1.requete.isActive ? "Connected" : "Login";
            
            this.f1.btnBrowseFed.Text = "Browse";
            this.f1.btnBrowseQue1.Text = "Browse";
            this.f1.btnBrowseQue2.Text = "Browse";
            this.f1.btnCreateList.Text = "Get list";
            this.f1.btnReset.Text = "Reset";
            this.f1.lclientlist.Text = "Client's list";

            this.f1.lSelection.Text = "Selected client";
            this.f1.lisNewClient.Text = "THIS CLIENT DOES NOT EXIST";
            this.f1.lisMoreThanOne.Text = "MORE THAN ONE CLIENT WITH THIS SIN";
            this.f1.lName.Text = "Name";
            this.f1.lnas.Text = "SIN";
            this.f1.lIncome.Text = "Income";
            this.f1.lEmployer.Text = "Employer";

            this.f1.lInfoFound.Text = "Client information in DT Max";
            this.f1.lClientid.Text = "Client number";

            this.f1.lTitreTransfer.Text = "Export in DT Max";
            this.f1.lidclient.Text = "Client number";
            this.f1.btnInject.Text = "Export";
            this.f1.btnQuit.Text = "Quit";


            this.f1.lblResearch.Text = "Search - SIN / Last name";
            this.f1.llastname.Text = "Last Name";
            this.f1.lfirstname.Text = "First Name";

            // -- Group of slips
            this.f1.lblGroupe.Text = "Group of slips";

            // -- Save the langage index
            int index = this.f1.cboLangue.SelectedIndex;

            // -- Update the combo box items
            this.f1.cboLangue.Items.Clear();
            // The order is the same as in the French list, so the restored SelectedIndex keeps its
            // meaning.
            this.f1.cboLangue.Items.Add("English");
            this.f1.cboLangue.Items.Add("French");

            // -- Select what was selected before the items update
            this.f1.cboLangue.SelectedIndex = index;

            // -- Datagridview rows for client's list
            this.f1.data.Columns[1].HeaderText = "SIN";
            this.f1.data.Columns[2].HeaderText = "First name";
            this.f1.data.Columns[3].HeaderText = "Last name";

            this.f1.lOverride.Text = "Override";
        }
        /// <summary>
        /// set file's name for federal
        /// </summary>
        public void SetFederalFileName()
        {
            if (this.f1.pref.program_langue == "F")
            {
                // Example: federaName "t4.xml" gives "Fichier xml (Fédéral) - t4.xml"; an empty
                // name shows the caption alone.
                this.f1.lblFedPath.Text = (this.f1.federaName != string.Empty) ? ("Fichier xml (Fédéral) - " + this.f1.federaName) : "Fichier xml (Fédéral)";
            }
            else
            {
                this.f1.lblFedPath.Text = (this.f1.federaName != string.Empty) ? ("Xml file (Federal) - " + this.f1.federaName) : "Xml file (Federal)";
            }
        }
        /// <summary>
        /// set file's name for quebec slips
        /// </summary>
        public void SetQuebec1FileName()
        {
            if (this.f1.pref.program_langue == "F")
            {
                // Both Quebec labels read quebecName, so whenever it is set they show the same
                // file name.
                this.f1.lblQue1Path.Text = (this.f1.quebecName != string.Empty) ? ("Fichier Xml (Québec) - " + this.f1.quebecName) : "Fichier Xml (Québec)";
            }
            else
            {
                this.f1.lblQue1Path.Text = (this.f1.quebecName != string.Empty) ? ("Xml file (Quebec) - " + this.f1.quebecName) : "Xml file (Quebec)";
            }
        }
        /// <summary>
        /// set file's name for quebec sheet
        /// </summary>
        public void SetQuebec2FileName()
        {
            if (this.f1.pref.program_langue == "F")
            {
                // Gives the same text as lblQue1Path, since it is built from the same quebecName
                // field.
                this.f1.lblQue2Path.Text = (this.f1.quebecName != string.Empty) ? ("Fichier Xml (Québec) - " + this.f1.quebecName) : "Fichier Xml (Québec)";
            }
            else
            {
                this.f1.lblQue2Path.Text = (this.f1.quebecName != string.Empty) ? ("Xml file (Quebec) - " + this.f1.quebecName) : "Xml file (Quebec)";
            }
        }

    }
}
