/*
 * Shows bilingual warning boxes: each public static method picks French text when langue is
 * exactly "F" and English otherwise, builds a caption and a message, then opens a modal MessageBox
 * with an OK button and the exclamation icon. The methods share no state and can be called in any
 * order. Nothing is returned, so the caller cannot learn how the box was closed. Parameters other
 * than langue are only inserted into the text and never checked, so the caller decides when a
 * warning applies. Each call blocks until the user presses OK.
 */
using System.Windows.Forms;

namespace FennoLix.Warnings
{
    /// <summary>
    /// Holds the numbered warnings W01 to W23. Every method follows the same three steps (pick the
    /// language, build the text, show the box), so a new warning can be added by copying that
    /// shape.
    /// </summary>
    public static class Avertissement
    {
        #region Warnings

        /// <summary>
        /// Lists each connection field the user must fill, then appends errormessage after a label
        /// so the underlying failure text reaches the user. A null errormessage is concatenated as
        /// nothing, which leaves the label with no text after it.
        /// </summary>
        public static void W01_MissingInfoToConnectToSDK(string langue, string errormessage)
        {
            string capation;
            string message;

            // The comparison is ordinal and case-sensitive, so "f", "FR", an empty string or null
            // all fall through to the English text.
            if (langue == "F")
            {
                capation = "Se connecter à DT Max";
                message = "Entrée invalide ou manquante pour l'un ou plusieurs de ces champs :\n\n";
                message += "Module\n";
                message += "Année d'imposition\n";
                message += "Langue\n";
                message += "Utilisateur\n";
                message += "Mot de passe\n";
                message += "Mot de passe SDK\n";
                message += "Le lien vers le répertoire de la base de donnée.\n\n";
                message = message + "Le message d'erreur est : " + errormessage;
            }
            else
            {
                capation = "Connect to DT Max";
                message = "Invalid or missing data for one or more of the following fields:\n\n";
                message += "Tax module\n";
                message += "Tax year\n";
                message += "Language\n";
                message += "User\n";
                message += "Password\n";
                message += "SDK Password\n";
                message += "Browse DT Max database directory\n\n";
                // The error text goes last, after the blank line that ends the field list. For
                // example, errormessage "timeout" ends the box with "...directory", a blank line,
                // then "Error message is : timeout".
                message = message + "Error message is : " + errormessage;
            }

            // OK with the exclamation icon is the pairing used by every warning in this class.
            // Erreurs uses the hand icon and Informations the asterisk.
            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            // MessageBox.Show blocks until the user dismisses the box. Its DialogResult is
            // discarded because only OK is offered.
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Reports a client id that was not found. The id goes into the text through string.Format,
        /// where a null id prints as empty; for example, id "A123" gives "Cannot find client
        /// A123.".
        /// </summary>
        public static void W02_CannotFoundId(string langue, string id)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Recherche";
                message = string.Format("Incapable de trouver le client {0}.", id);
            }
            else
            {
                capation = "Search";
                message = string.Format("Cannot find client {0}.", id);
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Same shape as W02, but for a SIN value, which is shown exactly as passed with no masking
        /// or reformatting.
        /// </summary>
        public static void W03_CannotFoundSin(string langue, string sin)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Recherche";
                message = string.Format("Incapable de trouver le NAS {0}.", sin);
            }
            else
            {
                capation = "Search";
                message = string.Format("Cannot find SIN {0}.", sin);
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Reports a name that was not found. The name is inserted with nothing around it, so the
        /// sentence only reads well if the caller passes a readable name.
        /// </summary>
        public static void W04_CannotFoundLast(string langue, string name)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Recherche";
                message = string.Format("Incapable de trouver {0}.", name);
            }
            else
            {
                capation = "Search";
                message = string.Format("Cannot find {0}.", name);
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Takes only the language. The text is fixed and states that a DT Max database connection
        /// is required before a client list can be generated.
        /// </summary>
        public static void W05_CannotGenerateClientList(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Générer liste des clients";
                message = "Une connexion à une base de données de DT Max est requise.\n";
            }
            else
            {
                capation = "Generate client list";
                message = "A connection to a DT Max database is required.\n";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Fixed two-paragraph text for an empty client list in the ID / Name search. The message
        /// itself gives a missing database connection as the reason.
        /// </summary>
        public static void W06_ClientListIsEmpty(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Rechercher - ID / Nom";
                message = "La liste est vide.\n\n";
                message += "Une connexion à une base de données de DT Max est requise afin de générer la liste des clients.\n";
            }
            else
            {
                capation = "Search - ID /Name";
                message = "The list is empty.\n\n";
                message += "A connection to a DT Max database is required to generate the client list.\n";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Fixed text stating that the project must be tied to a client in the current DT Max
        /// database before data can be exported.
        /// </summary>
        public static void W07_ClientIdNeededToExportDatas(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Exporter les données";
                message = "Le projet doit être associé à l'un des clients dans cette base de donnée de DT Max.";
            }
            else
            {
                capation = "Export data";
                message = "The project must be associated with one of the client in this DT Max database.";
            }
            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Fixed text asking the user to connect through the DT Max SDK before exporting; the
        /// caption names the SDK as closed.
        /// </summary>
        public static void W08_DTMaxNotConnected(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "SDK fermé";
                message = "Vous devez vous connecter au SDK de DT Max avant de pouvoir exporter les données.";
            }
            else
            {
                capation = "SDK closed";
                message = "You must connect to DT Max via SDK to export data.";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// One method covers two cases for a new ACB table name: a null or empty name gives a
        /// prompt to enter one, and any other value is reported as already taken. No duplicate
        /// check happens here, so a non-empty name is always worded as a clash.
        /// </summary>
        public static void W09_ACBNameExistorEmpty(string langue, string name)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Ajouter un tableau 2 - PBR";
                // Whitespace-only names are not empty to IsNullOrEmpty, so a name of two spaces is
                // reported as an existing table named '  '.
                if (string.IsNullOrEmpty(name))
                {
                    message = "Veuillez entrer un nom.\n\n";
                }
                else
                {
                    message = string.Format("Un tableau avec le nom '{0}' existe déjà.\n\n", name);
                    message += "Veuillez entrer un autre nom.";
                }
            }
            else
            {
                capation = "Add a new ACB table";
                if (string.IsNullOrEmpty(name))
                {
                    message = "Please enter a name.\n\n";
                }
                else
                {
                    message = string.Format("A table with the name '{0}' already exist.\n\n", name);
                    message += "Please enter a new name.";
                }
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Fixed text saying the 'Total' row cannot be deleted. No row is inspected here; only the
        /// language is read.
        /// </summary>
        public static void W10_CannotRemoveTotal(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Supprimer des rangées";
                message = "La rangée 'Total' ne peut être supprimée.";
            }
            else
            {
                capation = "Delete rows";
                message = "The 'Total' row cannot be deleted.";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Lists three possible causes of an empty database result as indented lines. Nothing is
        /// tested here, so the user has to tell which cause applies.
        /// </summary>
        public static void W11_DatabaseEmpty(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Ouvrir une base de données";
                message = "Causes possibles : \n";
                message += "  - il n'y a aucun client.\n";
                message += "  - La base de données est vide ou\n";
                message += "  - Aucun client avec des données dans l'année sélectionnée.";
            }
            else
            {
                capation = "Open Database";
                message = "Possible causes : \n";
                message += "  - there is no client.\n";
                message += "\u00A0 - The database is empty or\n";
                message += "  - No clients with data in the current tax year.";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Puts id in quotes on the first line and info on the next, then adds a period. For
        /// example, id "C7" with info "Office" gives "Client 'C7' does not exist in this
        /// database:", a line break, then "Office.".
        /// </summary>
        public static void W12_ClientNotExist(string langue, string info, string id)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Exporter vers la base de données";
                message = string.Format("Le client '{0}' n'existe pas dans cette base de données :\n", id);
                message = message + info + ".";
            }
            else
            {
                capation = "Export to Database";
                message = string.Format("Client '{0}' does not exist in this database:\n", id);
                message = message + info + ".";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Fixed text saying the file has nothing to export; it takes no file information.
        /// </summary>
        public static void W13_ExportNoDataToTransmit(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Exporter vers la base de données";
                message = "Ce fichier est vide.";
            }
            else
            {
                capation = "Export to Database";
                message = "This file is empty.";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// info is shown in parentheses as the data's tax year. The expected year is not passed in,
        /// so it does not appear in the message.
        /// </summary>
        public static void W14_BadTaxYear(string langue, string info)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Export - Mauvaise année d'imposition";
                message = string.Format("L'année d'imposition des données ({0}) ne correspond pas à l'année attendue.", info);
            }
            else
            {
                capation = "Export - Wrong Tax year";
                message = string.Format("The tax year of the data ({0}) does not match the expected tax year.", info);
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Fixed text saying the program is already running. It receives no process information,
        /// only the language.
        /// </summary>
        public static void W15_ProgramAlreadyRunning(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "DT outils";
                message = "Le programme est déjà ouvert.\n\n";
            }
            else
            {
                capation = "DT Tool Kit";
                message = "The program is already running.\n\n";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Both dates are strings shown exactly as given, the current date first and then the
        /// earlier bound, so their format comes from the caller. No dates are compared here.
        /// </summary>
        public static void W16_CurrentDateCannotBeBeforePreviousDate(string langue, string curdate, string predate)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Date";
                message = string.Format("La date {0} ne peut être avant le {1}.", curdate, predate);
            }
            else
            {
                capation = "Date";
                message = string.Format("The date {0} cannot be before than {1}.", curdate, predate);
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Mirror of W16 for an upper bound: curdate is reported as later than nextdate, and both
        /// are printed as passed.
        /// </summary>
        public static void W17_CurrentDateCannotAfterNextDate(string langue, string curdate, string nextdate)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Date";
                message = string.Format("La date {0} ne peut être après le {1}.", curdate, nextdate);
            }
            else
            {
                capation = "Date";
                message = string.Format("The date {0} cannot be later than {1}.", curdate, nextdate);
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// e must not be null, because e.Message is read in both branches. Only the message is
        /// shown, not the exception type or stack trace.
        /// </summary>
        public static void W18_ExcelErrors(string langue, System.Exception e)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Feuille Excel";
                message = "Un problème a été décelé.\n\n";
                message += e.Message;
            }
            else
            {
                capation = "Excel worksheet";
                message = "A problem have been found.\n\n";
                message += e.Message;
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Fixed text asking the user to connect to the DT Max database linked to this client,
        /// pointing at the 'Logged out' label or the connect button.
        /// </summary>
        public static void W19_Database_Not_Connected_For_This_Client(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Connexion à DT Max";
                message = "DT Développeur se doit d'être connecté à la base de données de DT Max associée à ce client.\n\n";
                message += "Cliquez sur 'Déconnecté' ou le bouton 'Connexion à DT Max'.";
            }
            else
            {
                capation = "Connect to DT Max";
                message = "DT Toolkit need to be connected to DT Max data base associated to this client.\n\n";
                message += "Click on 'Logged out' or button 'Connect to DT Max'.";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Nearly the same body as W19, but with a 'Client unavailable' caption and pointing at the
        /// 'Connected' label instead.
        /// </summary>
        public static void W20_Database_Not_Associate_For_This_Client(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Client introuvable";
                message = "DT Développeur se doit d'être connecté à la base de données de DT Max associée à ce client.\n\n";
                message += "Cliquez sur 'Connecté' ou le bouton 'Connexion à DT Max'.";
            }
            else
            {
                capation = "Client unavailable";
                message = "DT Toolkit must be connected to the DT Max database associated to this client.\n\n";
                message += "Click on 'Connected' or button 'Connect to DT Max'.";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Fixed text telling the user to refresh the file through 'Get family members' in the
        /// Medical table. message starts as null, but both branches overwrite it before Show.
        /// </summary>
        public static void W21_ClientNeedUpdate(string langue)
        {
            string capation;
            string message = null;

            if (langue == "F")
            {
                capation = "Client - Mise à jour requise";

                message = "Ce dossier a besoin d'être mis à jour.\n\n";
                message += "Pour ce faire connectez-vous à la base de données de ce client et appuyer sur le bouton 'Obtenir membres de famille' à l'intérieur du tableau 'Médical'.\n\n";
            }
            else
            {
                capation = "Client - Need update";
                message = "This file need an update.\n\n";
                message += "To do so, connect to the database and Click the button 'Get family members' inside table 'Medical'.\n\n";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// taxyear is shown in parentheses as the current year. The selected date is not passed in,
        /// so the box cannot name it.
        /// </summary>
        public static void W22_DateNotInsideTaxyear(string langue, string taxyear)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Sélection de date";
                message = string.Format("La date sélectionnée n'est pas dans l'année en cours ({0}).\n\n", taxyear);
            }
            else
            {
                capation = "Date selection";
                message = string.Format("The date selected is not in the current fiscal year ({0}).\n\n", taxyear);
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Fixed text asking the user to refresh the medical summary with one of the two
        /// recalculation buttons before continuing.
        /// </summary>
        public static void W23_NeedCalcOnMedical(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Sommaire du tableau médical";
                message = "Le sommaire doit être mis-à-jour avant de poursuivre.\n\n";
                message += "Mettez-le à jour en cliquant sur 'Obtenir la meilleure date' ou 'Recalculer avec la date sélectionnée.";
            }
            else
            {
                capation = "Medical table summary";
                message = "The summary must be updated before continuing.\n\n";
                message += "Update it by clicking on 'Get the best date' or 'Recalculate with selected date'.";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Exclamation;
            MessageBox.Show(message, capation, btn, icon);
        }

        #endregion

    }
}
