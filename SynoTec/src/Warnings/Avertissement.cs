/*
 * Shows the program's modal message boxes in English or French. Each method reads only
 * f1.pref.program_langue: exactly "E" picks English, and any other value picks French. Warnings,
 * errors, notices and yes/no questions are grouped into four classes. Apart from the two Questions
 * methods, which return the button the user pressed, nothing is returned and no state is kept
 * between calls. Every call blocks until the user closes the box.
 */
using System.Windows.Forms;
using SynoTec.Forms;
using System.Collections.Generic;
using SynoTec.Kw;

namespace SynoTec.Warnings
{
    /// <summary>
    /// Warning dialogs: every method here shows only an OK button with MessageBoxIcon.Warning and
    /// returns nothing, so callers cannot tell how the box was dismissed.
    /// </summary>
    public class Avertissement
    {
        public static void Alreadyrunning(MainForm f1)
        {
            string title;
            string message;

            // The == test is ordinal and case-sensitive, so "e", "EN" or a null program_langue all
            // fall to the French branch. The same rule holds in every method below.
            if (f1.pref.program_langue == "E")
            {
                title = "DT Forms - Export";
                message = "The program is already running.\n\n";
            }

            else
            {
                title = "DT Formulaires - Export";
                message = "Le programme est déjà ouvert.\n\n";
            }


            // No owner window is passed, so the box is not tied to f1 even though f1 supplies the
            // language.
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The caller's error text is added word for word at the end, after the list of required
        /// fields. The English and French lead-ins differ: English states what must be entered,
        /// French says one field is invalid.
        /// </summary>
        public static void Missing_DataInfo(MainForm f1, string error)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Connection to DT Max";
                message = "To be able to login to the DT Max database you must enter :\n\n";
                message += "Tax module\n";
                message += "Tax year\n";
                message += "Language\n";
                message += "User\n";
                message += "Password\n";
                message += "SDK Password\n";
                message += "Browse DT Max database directory\n\n";
                message += "Error message is : " + error;
            }

            else
            {
                title = "Connexion à DT Max";
                message = "L'un des champs n'est pas valide :\n\n";
                message += "Module\n";
                message += "Année d'imposition\n";
                message += "Langue\n";
                message += "Utilisateur\n";
                message += "Mot de passe\n";
                message += "Mot de passe SDK\n";
                message += "Le lien vers le répertoire de la base de données.\n\n";
                message += "Le message d'erreur est : " + error;
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Shown when a selection is not one of the listed clients; both languages ask for a choice
        /// from the list.
        /// </summary>
        public static void Must_Inside_list(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Client selection";
                message = "The selection is not inside the parameter. Please select one of these clients.\n";
            }

            else
            {
                title = "Sélection d'un client";
                message = "Vous devez sélectionner l'un des clients dans la liste.\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// id and taxyear are put into the text as given, for example id "1234" and taxyear "2020"
        /// give the title "No File in 2020". A null argument is concatenated as empty text. The
        /// French body also repeats the client number on its own line, which the English body does
        /// not.
        /// </summary>
        public static void NoFileForThisClient(MainForm f1, string id, string taxyear)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "No File in " + taxyear;
                message = "Cannot export data. The client '" + id + "' does not have any data in '" + taxyear + "'.\n\n";
                message += "\n";
            }

            else
            {
                title = "Fichier inexistant en " + taxyear;
                message = "Il est impossible d'exporter les données. Le client '" + id + "' n'a pas encore de données en '" + taxyear + "'.\n\n";
                message += "Numéro client : " + id + "\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Used when an export is asked for with no client row selected; the text gives the reason
        /// only and offers no other action.
        /// </summary>
        public static void MustSelectElementInDataGrid(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Export to DT Max";
                message = "Cannot export because no items in the client list have been selected.\n\n";
            }

            else
            {
                title = "Exporter vers DT Max";
                message = "Impossible d'exporter car aucun élément de la liste des clients n'a été selectionné.\n\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Takes no year argument, so the text cannot say which year was expected;
        /// MustBeInTheSameTaxYear below shows the year found.
        /// </summary>
        public static void NotSameTaxYear(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Wrong year";
                message = "The files opened not corresponding to the taxyear.\n\n";
            }

            else
            {
                title = "Mauvaise année";
                message = "Les fichiers ouverts ne correspondent pas à l'année d'imposition.\n\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// States the rule that each client needs a SIN, a first name and a last name; the caller
        /// decides which records break it.
        /// </summary>
        public static void MissingData(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Missing data - Client's list";
                message = "Each client should have a sin, first and last name.\n\n";
            }

            else
            {
                title = "Données manquantes - Liste des clients";
                message = "Chaque client devrait avoir un nas, prénom et nom de famille.\n\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// groupe is put into the text as given, for example "T4" gives "Please select a federal T4
        /// Xml file above."
        /// </summary>
        public static void CannotProceedWithNoFedSlip(MainForm f1, string groupe)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Get list of clients";
                message = "A valid federal Xml file is required in order to get the list.\n\n";
                message += "Please select a federal " + groupe + " Xml file above.\n";
            }

            else
            {
                title = "Obtenir la liste des clients";
                message = "Un fichier XML fédéral valide est requis pour obtenir la liste.\n\n";
                message += "Veuillez sélectionner un fichier fédéral " + groupe + " XML ci-dessus.\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// Error dialogs: all use MessageBoxIcon.Error with an OK button except NotSameEmployerName,
    /// which uses MessageBoxIcon.Information.
    /// </summary>
    public static class Erreur
    {
        /// <summary>
        /// Gives no file name, so the user is told only that one of the opened files is not valid.
        /// </summary>
        public static void BadXmlFile(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Get list of clients";
                message = "One of files opened above is not valid for this program.\n\n";
                message += "Enter a valid xml file.\n";
            }

            else
            {
                title = "Obtenir liste des clients";
                message = "L'un des fichiers ouverts ci-dessus n'est pas valide pour ce programme.\n\n";
                message += "Entrez un fichier xml valide.\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Points the user to the 'get list' step; the French text names the button 'Obtenir la
        /// liste'.
        /// </summary>
        public static void List_is_Empty(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Get list of clients";
                message = "Cannot get the list of clients when no xml file is selected.\n\n";
                message += "Select the xml file(s) and click 'get list'.\n";
            }

            else
            {
                title = "Obtenir la liste des clients";
                message = "Impossible d'obtenir la liste car aucun fichier xml n'a été sélectionné.\n\n";
                message += "Sélectionnez le ou les fichiers xml et cliquez 'Obtenir la liste'.\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The English and French texts differ slightly: English says to click 'Get list', French
        /// says to generate the client list again.
        /// </summary>
        public static void NeedFormMaxXmlFile(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Get list of clients";
                message = "No xml file selected.\n\n";
                message += "Select a valid xml file and click 'Get list'.\n";
            }

            else
            {
                title = "Obtenir la liste des clients";
                message = "Il n'y a aucun fichier sélectionné.\n\n";
                message += "Sélectionnez le(s) fichier(s) xml valide(s) et regénérez la liste de clients.\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        
        /// <summary>
        /// id is echoed as given inside quotes, so an empty id shows as ''.
        /// </summary>
        public static void BadClientId(MainForm f1, string id)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "DT Max - Client number";
                message = "Cannot proceed. The number '" + id + "' does not exist.\n\n";
                message += "Make sure you enter a valid client number.\n";
            }

            else
            {
                title = "DT Max - Numéro de client";
                message = "Impossible de procéder. Le numéro '" + id + "' n'existe pas.\n\n";
                message += "Assurez-vous d'avoir un numéro de client valide.\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Tells the user to log in to the DT Max database before data can be read from it.
        /// </summary>
        public static void Must_Login(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "DT Max - Login";
                message = "Cannot get information from DT Max.\n\n";
                message += "Make sure to login to the database.\n";
            }

            else
            {
                title = "DT Max - Connexion";
                message = "Impossible d'obtenir les informations de DT Max.\n\n";
                message += "Assurez-vous d'être connecté à la base de données.\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shown when no slip group is chosen; both texts ask for the group that matches the XML
        /// files to be opened.
        /// </summary>
        public static void GroupSlip_Missing(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Group slips";
                message = "Group of slips is empty.\n\n";
                message += "Please select the group associated to the xml files you wish to open.\n\n";
            }

            else
            {
                title = "Groupe de feuillet";
                message = "Le groupe de feuillets est vide.\n\n";
                message += "Sélectionnez le groupe de feuillets associé au fichier xml que vous désirez ouvrir.\n\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Error for an export with no client number; the text only asks for a number.
        /// </summary>
        public static void Must_Enter_ID(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Export - DT Max";
                message = "Cannot export, no client number selected.\n\n";
                message += "Enter a client number.\n";
            }

            else
            {
                title = "Exporter - DT Max";
                message = "Impossible d'exporter, aucun numéro de client sélectionné.\n\n";
                message += "Entrez un numéro de client.\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Both languages explain how to fill the list: choose the XML files, then click the
        /// get-list button.
        /// </summary>
        public static void ImportWhenListIsNull(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Export to DT Max";
                message = "Cannot export, the clients list is empty.\n\n";
                message += "To view the list of customers, select the applicable XML file (s) and click 'Get List'.\n";
            }

            else
            {
                title = "Exporter vers DT Max";
                message = "Impossible d'exporter car la liste des clients est vide.\n\n";
                message += "Pour afficher la liste des clients, sélectionnez le ou les fichiers XML applicables et cliquez 'Obtenir la liste'.\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Maps a federal group to the Quebec slip named in the text: "T4" gives "RL-1", "T5" gives
        /// "RL-3" and "T3" gives "RL-16". The match is exact and case-sensitive; any other value
        /// leaves produit empty, so the text then names no Quebec slip.
        /// </summary>
        public static void NotSameEmployerName(MainForm f1, string groupe)
        {
            string title;
            string message;
            string produit = string.Empty;

            if (groupe == "T4")
            {
                produit = "RL-1";
            }

            else if (groupe == "T5")
            {
                produit = "RL-3";
            }

            else if (groupe == "T3")
            {
                produit = "RL-16";
            }

            if (f1.pref.program_langue == "E")
            {
                title = "XML Files - Different Employer";
                message = "The " + produit + " Xml file and the "+groupe +" file do not have the same employer name.\n\n";
                message += "The program will ignore the " + produit + " xml file to generate the client's list.";
            }

            else
            {
                title = "Fichiers XML - Employeur différent";
                message = "Le fichier xml '" + produit + "' ne contient pas le même nom d'employeur que celui du "+groupe+".\n\n";
                message += "Le programme va ignorer le fichier xml '" + produit + "' afin de générer la liste des clients.";
            }

            // Information icon rather than Error: the text says the program goes on and ignores
            // the Quebec file when it builds the client list.
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// produit is the slip type found in the chosen file and groupe the one required. For
        /// example produit "RL-1" and groupe "T4" give a text naming both, with "T4" in the title.
        /// </summary>
        public static void MustBeFederalSlip(MainForm f1, string produit, string groupe)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "XML Files - Federal " + groupe + " Slip";
                message = "You selected a xml file that contain information from a " + produit + " slip.\n\n";
                message += "You must choose a xml file that contain information from a " + groupe + " slip.\n\n";             
            }

            else
            {
                title = "Fichiers XML - Fédéral - Feuillet " + groupe;
                message = "Vous avez sélectionné un fichier xml contenant les informations du feuillet " + produit + ".\n\n";
                message += "Vous devez choisir un fichier qui contient les informations provenant du " + groupe + ".\n\n"; 
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Same layout as MustBeFederalSlip; only the titles differ, naming Quebec instead of
        /// federal.
        /// </summary>
        public static void MustBeQuebecSlip(MainForm f1, string produit, string groupe)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "XML Files - Quebec - " + groupe + " Slip";
                message = "You selected a xml file that contain information from a " + produit + " slip.\n\n";
                message += "You must choose a xml file that contain information from a " + groupe + " slip.\n\n";
            }

            else
            {
                title = "Fichiers XML - Québec - Feuillet " + groupe;
                message = "Vous avez sélectionné un fichier xml contenant les informations du feuillet " + produit + ".\n\n";
                message += "Vous devez choisir un fichier qui contient les informations provenant du " + groupe + ".\n\n";  
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// year is the year found in the document and is shown in parentheses. The text also allows
        /// for causes other than the year, so callers may use it for any failure to open the file.
        /// </summary>
        public static void MustBeInTheSameTaxYear(MainForm f1, string year)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Wrong tax year";
                message = "The document has the wrong tax year (" + year + ") or other issue preventing us from opening it.\n\n";
                message += "Please make sure you have the right file - it must match the tax year selected for DT Max.\n\n";
            }

            else
            {
                title = "Mauvaise année d'imposition";
                message = "Le document a la mauvaise année d'imposition (" + year + ") ou un autre problème nous empêchant de l'ouvrir.\n\n";
                message += "Assurez-vous d'avoir le bon fichier - il doit correspondre à l'année d'imposition sélectionnée pour DT Max.\n\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Checks the loaded slip groups and shows at most one error box. It stays silent only when
        /// the list is non-null, non-empty and every group has at least one keyword.
        /// </summary>
        public static void CheckSlipsInformation(MainForm f1, List<Group> list)
        {
            string title;
            string info;
            bool issue = false;

            if (f1.pref.program_langue == "E")
                title = "Error - Conversion files for slips";
            else
                title = "Erreur - Fichiers de conversion pour les feuillets";

            // A null list and an empty list are both treated as an issue, so the user is told the
            // conversion files are missing even when no group was loaded.
            if (list == null || list.Count == 0)
                issue = true;

            else
            {


                // The loop does not stop at the first bad group; every group is examined, and
                // issue stays true once any group has no keywords.
                foreach (Group obj in list)
                {
                    // A group counts as missing when lkeywords is null or has no entries.
                    if (obj.lkeywords == null || obj.lkeywords.Count == 0)
                    {
                        // A group is named by rlname when it has one, otherwise by groupe. Only
                        // an exact string.Empty counts as having no rlname; null does not.
                        if (obj.rlname == string.Empty)
                            info = f1.pref.program_langue == "E" ? obj.groupe + " - " + obj.year.ToString()+" - not found.\n" : obj.groupe + " - " + obj.year.ToString() + " - introuvable.\n";
                        else
                            info = f1.pref.program_langue == "E" ? obj.rlname + " - " + obj.year.ToString() + " - not found.\n" : obj.rlname + " - " + obj.year.ToString() + " - introuvable.\n";

                        issue = true;
                    }
                }
            }

            // However many groups failed, one dialog is shown with the same general text about the
            // conversion files.
            if (issue)
            {
                if (f1.pref.program_langue == "E")
                {
                    info = "The program was not able to find the conversion files.";
                    info += "\nYou may need to reinstall the Xml directory (conversion files). It may be corrupted or not found.";
                }

                else
                {
                    info = "Le programme n'a pas été en mesure de trouver les fichiers de conversion.";
                    info += "\nIl est possible que vous devrez réinstaller le répertoire XML (fichiers de conversion). Ce dernier est peut-être corrompu ou introuvable.";
                }

                MessageBox.Show(info, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Error for a file whose slips cannot be used for a T1 transfer; the text says it may hold
        /// beneficiary types other than individuals.
        /// </summary>
        public static void SlipNotMaidForIndividual(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Open Xml file - Slip";
                message = "This file cannot be used to transfer data to T1.\n\nIt may contain type of beneficiaries other than 'Individual'.";
            }

            else
            {
                title = "Ouverture de fichier XML - Feuillet";
                message = "Ce fichier n'est pas conforme pour un transfert de données vers la T1.\n\nIl se peut qu'il soit utilisé pour un type de bénéficiaires autre que 'Particulier'.";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Notices for the user: the methods here use MessageBoxIcon.Information, except Bad_Search,
    /// which shows no icon.
    /// </summary>
    public static class Informations
    {
        /// <summary>
        /// The title is empty in both languages. When sin is true the text only says the number is
        /// invalid and does not show info. When sin is false it shows info in quotes, for example
        /// "Cannot find 'Smi'".
        /// </summary>
        public static void Bad_Search(MainForm f1, string info, bool sin)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "";                
                message = sin ? "Invalid social insurance number" : "Cannot find '" + info + "'";
                message += "\n\n";            
            }

            else
            {
                title = "";
                message = sin ? "Numéro d'assurance non valide" : "Impossible de trouver '" + info + "'";
                message += "\n\n";    
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Confirms a successful database connection; it reports only success, with no details.
        /// </summary>
        public static void Connexion_Reussie(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "DT Max - Database";
                message = "Connection - Successful!";
            }

            else
            {
                title = "DT Max - Base de données";
                message = "Connexion - Réussie!";                
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Shown after an export that succeeded, with no per-client details.
        /// </summary>
        public static void Export_Done(MainForm f1)
        {
            string title;
            string message;

            if (f1.pref.program_langue == "E")
            {
                title = "Export to DT Max";
                message = "The data has been exported successfully.\n\n";
            }

            else
            {
                title = "Export vers DT Max";
                message = "Les données ont été exportées avec succès.\n\n";
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// The parameter holds the caller's detail text; a fixed lead-in in the chosen language is
        /// put in front of it. Reassigning the parameter does not change the caller's variable
        /// because strings are passed by value.
        /// </summary>
        public static void Export_With_Errors(MainForm f1, string message)
        {
            string title;

            if (f1.pref.program_langue == "E")
            {
                title = "Export to DT Max";
                message = "Some data have not been imported correctly. Make sure that you manually add the missing information to your file.\n\n" + message;
            }

            else
            {
                title = "Export vers DT Max";
                message = "Certaines données n'ont pas été importées correctement. Assurez-vous d'ajouter manuellement les informations manquantes dans votre dossier.\n\n" + message;
            }

            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>
    /// Confirmation prompts: each shows Yes and No buttons with the question icon and returns the
    /// DialogResult, so the caller must check for DialogResult.Yes before going on.
    /// </summary>
    public static class Questions
    {
        /// <summary>
        /// Used when more than one client number is available; the chosen id is shown so the user
        /// can confirm it before the export.
        /// </summary>
        public static DialogResult VerifyIfGoodClientId(MainForm f1, string id)
        {
            string title;
            string message;
           

            if (f1.pref.program_langue == "E")
            {
                title = "Export - client numbers";
               
                message = "Multiple client numbers are available.\n\n";
                message = message + "You have selected client number: " + id + ".\n\n";
                message += "Do you want to continue?\n";
             

            }

            else
            {
                title = "Exporter - Numéros de client";
                  
                message = "Plusieurs numéros de client sont disponibles.\n\n";
                message = message + "Vous avez sélectionné le numéro de client : " + id + "\n\n";
                message += "Désirez-vous poursuivre?\n\n";
             
            }

            return MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Same prompt as VerifyIfGoodClientId without the line about several numbers; the title
        /// speaks of overriding the client number.
        /// </summary>
        public static DialogResult ClientIdOverride(MainForm f1, string id)
        {
            string title;
            string message;


            if (f1.pref.program_langue == "E")
            {
                title = "Override - client number";
                message = "You have selected client number: " + id + ".\n\n";
                message += "Do you want to continue?\n";


            }

            else
            {
                title = "Substitution - Numéro de client";
                message = "Vous avez sélectionné le numéro de client : " + id + "\n\n";
                message += "Désirez-vous poursuivre?\n\n";

            }

            return MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
