/*
 * Sets every visible text of the medical table screen in English or in French. The texts cover the
 * title, client label, column headers and tooltips, buttons, context menu, summary labels and
 * province list. Columns are reached by name through s.colnames, so entries 0 to 9 must exist, and
 * the context menu must have at least four items. Both methods write the same controls, and both
 * province lists have fourteen entries in the same order, so the saved selection index points to
 * the same province after a switch.
 */
using System.Windows.Forms;

using FennoLix.Forms;

namespace FennoLix.Tableaux.T4
{
 internal class S04_Langue
 {
  public void English(MainForm f, S04 s)
  {
   s.tabletitle.Text = "Table 4 - Medical Reconciliation";
   // Cuts the label at the first " et " and appends the English suffix, so "X et Conjoint(e)"
   // becomes "X and Spouse"; a name that itself contains " et " would be cut there too.
   if (s.lblClient.Text.Contains(" et "))
   {
    string client = s.lblClient.Text;
    s.lblClient.Text = client.Remove(client.IndexOf(" et ")).Trim() + " and Spouse";
   }

   // The indexes here are positions in s.colnames, not grid column indexes.
   s.data.Columns[s.colnames[0]].HeaderText = "#";
   s.data.Columns[s.colnames[0]].ToolTipText = "Transaction number";
   s.data.Columns[s.colnames[1]].HeaderText = "Family member(s)";
   s.data.Columns[s.colnames[1]].ToolTipText = "Select the family member you paid for. You can refresh the list, click on 'Get family members'.";
   s.data.Columns[s.colnames[2]].HeaderText = "Treatment date [dd-mm-yyyy]";
   s.data.Columns[s.colnames[2]].ToolTipText = "The date a service was bought";
   s.data.Columns[s.colnames[3]].HeaderText = "Do not export";
   s.data.Columns[s.colnames[3]].ToolTipText = "Amount already included inside DT Max but helps you to get best last date";
   s.data.Columns[s.colnames[4]].HeaderText = "Healthcare provider";
   s.data.Columns[s.colnames[4]].ToolTipText = "Enter the name of the service or treatment (Dentist name)";
   s.data.Columns[s.colnames[5]].HeaderText = "Description";
   s.data.Columns[s.colnames[5]].ToolTipText = "Add a brief description";
   s.data.Columns[s.colnames[6]].HeaderText = "Federal amount";
   s.data.Columns[s.colnames[6]].ToolTipText = "Enter the Federal amount";
   s.data.Columns[s.colnames[7]].HeaderText = "Provincial amount";
   s.data.Columns[s.colnames[7]].ToolTipText = "Enter amount if different than Federal";
   s.data.Columns[s.colnames[8]].HeaderText = "Total Federal";
   s.data.Columns[s.colnames[8]].ToolTipText = "Amount calculated for this date";
   s.data.Columns[s.colnames[9]].HeaderText = "Total Provincial";
   s.data.Columns[s.colnames[9]].ToolTipText = "Amount calculated for this date";

   s.btnImportFamille.Text = "Get family members";
   s.btnAddRow.Text = "Add a line";
   s.btnCalcAll.Text = "Get the best date";
   s.btnCancel.Text = "Clear the results table";
   s.btnRecalcul.Text = "Recalculate with selected date";
   // The preference only adds shortcut hints to the texts; item 2 set to "-" is drawn by WinForms
   // as a separator line.
   if (f.pref.shortcuts)
   {
    s.menu.MenuItems[0].Text = "Insert \"transaction\" (Ctrl + Shift + 1)";
    s.menu.MenuItems[1].Text = "Delete current row (Ctrl + D)";
    s.menu.MenuItems[2].Text = "-";
    s.menu.MenuItems[3].Text = "Recalculate using this row's date";
   }
   else
   {
    s.menu.MenuItems[0].Text = "Insert \"transaction\"";
    s.menu.MenuItems[1].Text = "Delete current row";
    s.menu.MenuItems[2].Text = "-";
    s.menu.MenuItems[3].Text = "Recalculate using this row's date";
   }
   s.lblLastDate.Text = "Date of last receipt";
   s.lvlProvRes.Text = "Province";
   // The index is saved because clearing the items drops the selection; restoring -1 leaves
   // nothing selected.
   int index = s.cboProvince.SelectedIndex;
   s.cboProvince.Items.Clear();
   // The empty first entry allows "no province" at index 0.
   s.cboProvince.Items.Add("");
   s.cboProvince.Items.Add("NL - Newfoundland and Labrador");
   s.cboProvince.Items.Add("PE - Prince Edward Island");
   s.cboProvince.Items.Add("NS - Nova Scotia");
   s.cboProvince.Items.Add("NB - New Brunswick");
   s.cboProvince.Items.Add("QC - Quebec");
   s.cboProvince.Items.Add("ON - Ontario");
   s.cboProvince.Items.Add("MB - Manitoba");
   s.cboProvince.Items.Add("SK - Saskatchewan");
   s.cboProvince.Items.Add("AB - Alberta");
   s.cboProvince.Items.Add("BC - British Columbia");
   s.cboProvince.Items.Add("YT - Yukon");
   s.cboProvince.Items.Add("NT - Northwest Territories");
   s.cboProvince.Items.Add("NU - Nunavut");
   s.cboProvince.SelectedIndex = index;
   s.lblSummary.Text = "Summary";
   s.lblPerdu.Text = "Expired";
   s.lblPropose.Text = "Suggested";
   s.lblReporte.Text = "Carryforward";
   s.lblFed.Text = "Federal";
   s.lblPro.Text = "Provincial";
  }
  public void French(MainForm f, S04 s)
  {
   s.tabletitle.Text = "Tableau 4 - Reconciliation des frais médicaux";
   // Reverse of the English case: the label is cut at the first " and " and the French suffix is
   // appended.
   if (s.lblClient.Text.Contains(" and "))
   {
    string client = s.lblClient.Text;
    s.lblClient.Text = client.Remove(client.IndexOf(" and ")).Trim() + " et Conjoint(e)";
   }

   s.data.Columns[s.colnames[0]].HeaderText = "#";
   s.data.Columns[s.colnames[0]].ToolTipText = "Numéro de transaction";
   s.data.Columns[s.colnames[1]].HeaderText = "Membre(s) de la famille";
   s.data.Columns[s.colnames[1]].ToolTipText = "Sélectionner le membre de la famille pour qui vous avez payé. Vous pouvez rafraichir la liste en appuyant sur 'Obtenir membres de famille'";
   s.data.Columns[s.colnames[2]].HeaderText = "Date du service [dd-mm-yyyy]";
   s.data.Columns[s.colnames[2]].ToolTipText = "Entrer la date du service jj-mm-aaaa ou jj-mm";
   s.data.Columns[s.colnames[3]].HeaderText = "Ne pas exporter";
   s.data.Columns[s.colnames[3]].ToolTipText = "Montant déjà inclus dans DT Max et utiliser pour calculer la meilleure date de fin";
   s.data.Columns[s.colnames[4]].HeaderText = "Fournisseur de service médicaux";
   s.data.Columns[s.colnames[4]].ToolTipText = "Entrer le nom du service ou traitement utilisé";
   s.data.Columns[s.colnames[5]].HeaderText = "Description";
   s.data.Columns[s.colnames[5]].ToolTipText = "Donnée une brève description du service ou traitement utilisé";
   s.data.Columns[s.colnames[6]].HeaderText = "Montant Fédéral";
   s.data.Columns[s.colnames[6]].ToolTipText = "Coût du service ou traitement. Notez que vous ou votre conjoint(e) devez absolument avoir payé pour ce service.";
   s.data.Columns[s.colnames[7]].HeaderText = "Montant Provincial";
   s.data.Columns[s.colnames[7]].ToolTipText = "Entrer un montant si différent du Fédéral";
   s.data.Columns[s.colnames[8]].HeaderText = "Total Fédéral";
   s.data.Columns[s.colnames[8]].ToolTipText = "Montant total que vous pourriez réclamer pour cette date";
   s.data.Columns[s.colnames[9]].HeaderText = "Total Provincial";
   s.data.Columns[s.colnames[9]].ToolTipText = "Montant total que vous pourriez réclamer pour cette date";
   s.btnAddRow.Text = "Ajouter une ligne";
   s.btnCalcAll.Text = "Obtenir la meilleure date";
   s.btnCancel.Text = "Vider la table des résultats";
   s.btnRecalcul.Text = "Recalculer avec la date sélectionnée";
   s.btnImportFamille.Text = "Obtenir membres de la famille";
   // Same four items and separator as the English menu, so menu handlers that go by position
   // behave the same in both languages.
   if (f.pref.shortcuts)
   {
    s.menu.MenuItems[0].Text = "Insérer \"transaction\" (Ctrl + Shift + 1)";
    s.menu.MenuItems[1].Text = "Supprimer cette ligne (Ctrl + D)";
    s.menu.MenuItems[2].Text = "-";
    s.menu.MenuItems[3].Text = "Recalculer en utilisant la date de cette ligne";
   }
   else
   {
    s.menu.MenuItems[0].Text = "Insérer \"transaction\"";
    s.menu.MenuItems[1].Text = "Supprimer cette ligne";
    s.menu.MenuItems[2].Text = "-";
    s.menu.MenuItems[3].Text = "Recalculer en utilisant la date de cette ligne";
   }
   s.lblLastDate.Text = "Date du dernier reçu";
   s.lvlProvRes.Text = "Province";
   // Same save-and-restore as the English list; the order here must match it entry for entry.
   int index = s.cboProvince.SelectedIndex;
   s.cboProvince.Items.Clear();
   s.cboProvince.Items.Add("");
   s.cboProvince.Items.Add("TNL - Terre-Neuve-et-Labrador");
   s.cboProvince.Items.Add("PE - Île-du-Prince-Édouard");
   s.cboProvince.Items.Add("NE - Nouvelle-Écosse");
   s.cboProvince.Items.Add("NB - Nouveau-Brunswick");
   s.cboProvince.Items.Add("QC - Québec");
   s.cboProvince.Items.Add("ON - Ontario");
   s.cboProvince.Items.Add("MB - Manitoba");
   s.cboProvince.Items.Add("SK - Saskatchewan");
   s.cboProvince.Items.Add("AB - Alberta");
   s.cboProvince.Items.Add("CB - Colombie-Britannique");
   s.cboProvince.Items.Add("YT - Yukon");
   s.cboProvince.Items.Add("TNO - Territoires du Nord-Ouest");
   s.cboProvince.Items.Add("NU - Nunavut");
   s.cboProvince.SelectedIndex = index;
   s.lblSummary.Text = "Sommaire";
   s.lblFed.Text = "Fédéral";
   s.lblPro.Text = "Provincial";
   s.lblPerdu.Text = "Périmé";
   s.lblPropose.Text = "Suggéré";
   s.lblReporte.Text = "Reporté";
  }
 }
}
