/*
 * Lets the user pick which of the current client's tables to send to DT Max: table 1, each table 2
 * share, table 3 and table 4. It then builds one request per table or share and hands it to the
 * main form's importer. Everything is read from the MainForm passed to the constructor: its
 * client, its S01/S03/S04 sections, its table_2 list and its language preference. The constructor
 * must create the checkboxes before wiring, placing and labelling them, because each later step
 * reads the chk fields. Each table checkbox is enabled only when its section reports data, and
 * Export is enabled only while a table box is checked. A report and success message follow only
 * when at least one request was sent.
 */
using FennoLix.Clients;
using FennoLix.Gestion;
using FennoLix.Utiles;
using FennoLix.Tableaux;
using FennoLix.Tableaux.T2;
using FennoLix.Tableaux.T4;
using FennoLix.Warnings;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FennoLix.Forms
{
    public class Fimport : Form
    {
        /// <summary>
        /// Main window that owns the client, the table sections, the preferences and the DT Max
        /// connection; every read and every import in this form goes through it.
        /// </summary>
        private readonly MainForm f;
        public CheckBox chk00;
        public CheckBox chk01;
        /// <summary>
        /// One box per S02 in f.table_2, at the same index; each box's Text is the share label, and
        /// that text is later used to find its S02 again.
        /// </summary>
        public CheckBox[] chk02;
        public CheckBox chk03;
        public CheckBox chk04;
        /// <summary>
        /// Group box for table 2: checking it checks every enabled share box in chk02, and
        /// unchecking it clears them all.
        /// </summary>
        public CheckBox chk2;
        /// <summary>
        /// Picks the wording of lblDispo in both languages; whether lblDispo is shown at all is
        /// decided separately by IsAnyCheckboxEnabled.
        /// </summary>
        public bool hasTable;
        /// <summary>
        /// Readonly, so every f.import.Imports call from this form receives this same string.
        /// </summary>
        private readonly string rapport = string.Empty;
        private System.ComponentModel.IContainer components;
        private Panel pFoot;
        public Button btnClose;
        public Button btnImport;
        public Label lblDispo;
        private Panel pT2;
        public Label lblTable2;
        public Label lblTitle;
        public Label lbltaxyear;
        public Label lblInfo;
        /// <summary>
        /// Initialisation du formulaire d'importation
        /// </summary>
        public Fimport(MainForm form1)
        {
            f = form1;
            // Must run first: Checkbox_Create reads lblDispo, and the later steps add to pT2 and
            // set labels created here.
            InitializeComponent();
            lbltaxyear.Text = f.lblTaxYear.Text;
            // Sized to the number of shares, possibly zero; Checkbox_Create fills it, and the
            // handlers and layout loop over it.
            chk02 = new CheckBox[f.table_2.Count];
            Checkbox_Create();
            Checkbox_Events();
            Checkbox_Add_To_Control();
            // No box is checked yet, so this leaves Export disabled.
            CanWeImport();
            // Sets the texts before the layout runs, because lblInfo auto-sizes and Rezising
            // centres it by its width.
            Language();
        }
        /// <summary>
        /// Changement des inscriptions
        /// </summary>
        public void Language()
        {
            // Any value other than "F" falls back to English.
            if (f.pref.program_langue == "F")
            {
                French();
            }
            else
            {
                English();
            }
            Rezising();
        }

        #region Settings

        /// <summary>
        /// Inscriptions anglaises
        /// </summary>
        private void English()
        {
            Text = "DT Max - Export";
            lblTitle.Text = "Select the table(s) to export.";
            lblTable2.Text = "";
            chk00.Text = "All available tables";
            chk01.Text = "Table 1 - Disposition of share, mutual funds, and other shares";
            chk03.Text = "Table 3 - Disposition of bonds, notes and treasury bills (short term)";
            chk04.Text = "Table 4 - Medical reconciliation";
            chk2.Text = "Table 2 - Disposition of similar shares (ACB)";
            btnClose.Text = "Close";
            btnImport.Text = "Export";
            // With a client id the header shows id - last, first from the main form's text boxes;
            // otherwise it asks for the id, which Export also requires.
            if (f.client.id != string.Empty)
                lblInfo.Text = f.txtClientId.Text + " - " + f.txtClientLast.Text + ", " + f.txtClientFirst.Text;
            else
                lblInfo.Text = "Client identification number is required.";
            lblDispo.Text = !hasTable ? "No data availabe for import" : string.Empty;
        }
        /// <summary>
        /// Inscriptions françaises
        /// </summary>
        private void French()
        {
            Text = "DT Max - Exporter";
            lblTitle.Text = "Sélectionner le ou les tableaux que vous désirez exporter.";
            lblTable2.Text = "";
            chk00.Text = "Tous les tableaux disponibles";
            chk01.Text = "Tableau 1 - Vente d'action, de fonds mutuel et autres actions";
            chk2.Text = "Tableau 2 - Vente d'action identiques (PBR)";
            chk03.Text = "Tableau 3 - Disposition d'obligations, de billets et de bons du trésor (à court terme)";
            chk04.Text = "Tableau 4 - Reconciliation des frais médicaux";
            btnClose.Text = "Fermer";
            btnImport.Text = "Exporter";
            // Same header rule as in English: id - last, first when a client id exists, else a
            // request for the id.
            if (f.client.id != string.Empty)
                lblInfo.Text = f.txtClientId.Text + " - " + f.txtClientLast.Text + ", " + f.txtClientFirst.Text;
            else
                lblInfo.Text = "Numéro de client est requis.";
            lblDispo.Text = hasTable ? string.Empty : "Aucune donnée disponible à importer";
        }
        /// <summary>
        /// Création des "CheckBoxes"
        /// </summary>
        private void Checkbox_Create()
        {
            // IsAnyCheckboxEnabled also shows or hides lblDispo, so the no-data message appears
            // only when no section has data.
            chk00 = new CheckBox() { Font = new Font("Segoe UI", 8), Width = 300, Enabled = IsAnyCheckboxEnabled() };
            chk01 = new CheckBox() { Font = new Font("Segoe UI", 8), Width = 500, Enabled = f.s01.fct.Data_Not_Empty() };
            bool chk2_enabled = false;
            // Share boxes are enabled one by one from their own section, and the group box chk2 is
            // enabled as soon as any of them is.
            for (int c = 0; c < f.table_2.Count; c++)
            {
                chk02[c] = new CheckBox()
                {
                    Text = f.table_2[c].lblShare.Text,
                    Font = new Font("Segoe UI", 8),
                    Width = 150,
                    Enabled = f.table_2[c].fct.Data_Not_Empty()
                };
                if (chk02[c].Enabled) chk2_enabled = true;
            }
            chk2 = new CheckBox() { Font = new Font("Segoe UI", 8), Width = 500, Enabled = chk2_enabled };
            chk03 = new CheckBox() { Font = new Font("Segoe UI", 8), Width = 500, Enabled = f.s03.fct.Data_Not_Empty() };
            chk04 = new CheckBox() { Font = new Font("Segoe UI", 8), Width = 500, Enabled = f.s04.fct.Data_Not_Empty() };
        }
        /// <summary>
        /// Ajout d'évenements aux "CheckBoxes"
        /// </summary>
        private void Checkbox_Events()
        {
            chk00.CheckedChanged += new EventHandler(Checkbox_All_CheckedChanged);
            chk01.CheckedChanged += new EventHandler(Checkbox_T01_CheckedChanged);
            chk2.CheckedChanged += new EventHandler(Checkbox_T02_Changed);
            chk03.CheckedChanged += new EventHandler(Checkbox_T03_CheckedChanged);
            chk04.CheckedChanged += new EventHandler(Checkbox_T04_CheckedChanged);
            for (int i = 0; i < f.table_2.Count; i++)
                chk02[i].CheckedChanged += new EventHandler(Checkbox_T02_CheckedChanged);
        }
        /// <summary>
        /// Vérifie si on peut importer les données
        /// </summary>
        private void CanWeImport()
        {
            // Export stays enabled if any table box, share box or the table 2 group box is
            // checked; for example, a single checked share box keeps it on.
            btnImport.Enabled = true;
            if (!chk01.Checked && !chk2.Checked && !IsAnyCheckboxT2Checked() && !chk03.Checked && !chk04.Checked)
                btnImport.Enabled = false;
        }
        /// <summary>
        /// Ajout des "CheckBoxes" au controle
        /// </summary>
        private void Checkbox_Add_To_Control()
        {
            // All boxes go into pT2 without a position; Rezising places them.
            pT2.Controls.Add(chk00);
            pT2.Controls.Add(chk01);
            pT2.Controls.Add(chk2);
            for (int i = 0; i < f.table_2.Count; i++)
                pT2.Controls.Add(chk02[i]);
            pT2.Controls.Add(chk03);
            pT2.Controls.Add(chk04);

        }
        /// <summary>
        /// Validation d'une "CheckBox" est activée
        /// </summary>
        private bool IsAnyCheckboxEnabled()
        {
            // Returns at the first section with data, leaving lblDispo hidden; it becomes visible
            // only after table 1, every share, table 3 and table 4 all report no data.
            lblDispo.Visible = false;
            if (f.s01.fct.Data_Not_Empty()) return true;
            foreach (S02 s in f.table_2)
                if (s.fct.Data_Not_Empty()) return true;
            if (f.s03.fct.Data_Not_Empty()) return true;
            if (f.s04.fct.Data_Not_Empty()) return true;
            lblDispo.Visible = true;
            return false;
        }
        /// <summary>
        /// Vérifie si une "CheckBox" du tableau 2 est cochée
        /// </summary>
        private bool IsAnyCheckboxT2Checked()
        {
            foreach (CheckBox c in chk02)
                if (c.Checked) return true;
            return false;
        }
        #endregion

        #region Place

        /// <summary>
        /// Auto-repositionnement des composants
        /// </summary>
        private void Rezising()
        {
            // Centres the client header across the form: with Width 800 and a header 196 wide, x =
            // 400 - 98 = 302.
            int panel_centre = Width / 2 - lblInfo.Width / 2;
            lblInfo.Location = new Point(panel_centre, lblInfo.Location.Y);
            chk00.Location = new Point(25, 60);
            chk01.Location = new Point(25, 90);
            chk2.Location = new Point(25, 120);
            int panel_width = pT2.Width;
            if (chk02.Length > 0)
            {
                // Starting at -125 makes the first step land at x = 25, the same left margin as
                // the other boxes; each next share moves 150 to the right.
                int x = -125;
                int y = 145;
                int chk_max = 0;
                for (int i = 0; i < chk02.Length; i++)
                    if (chk02[i].Width > chk_max) chk_max = chk02[i].Width;
                for (int i = 0; i < chk02.Length; i++)
                {
                    x = x + 150;
                    // Wraps to a new row 25 lower when a box would reach the panel edge: in a
                    // 796-wide panel, 150-wide boxes sit at 25, 175, 325, 475 and 625, and the
                    // sixth (775 + 150 ≥ 796) moves to (25, 170).
                    if (x + chk02[i].Width >= panel_width)
                    {
                        x = 25;
                        y = y + 25;
                    }
                    chk02[i].Location = new Point(x, y);
                }
                // Tables 3 and 4 go below the last row of shares, y being that row's position.
                chk03.Location = new Point(25, y + 30);
                chk04.Location = new Point(25, y + 60);
                return;
            }
            // Without shares, tables 3 and 4 take the fixed rows just after table 2.
            chk03.Location = new Point(25, 150);
            chk04.Location = new Point(25, 180);
        }
        /// <summary>
        /// Evenement: Changement de place du formulaire
        /// </summary>
        private void Form_Resizing(object sender, EventArgs e)
        {
            // Wired to ResizeEnd, so the layout is redone once the user finishes resizing or
            // moving the form, not during the drag.
            Rezising();
        }
        #endregion

        #region Checkboxes Events

        /// <summary>
        /// ChangeEvents - Checkbox All
        /// </summary>
        private void Checkbox_All_CheckedChanged(object sender, EventArgs e)
        {
            if (chk00.Checked)
            {
                // Setting Checked fires each box's own handler, and setting chk2 also runs
                // Checkbox_T02_Changed, which sets the share boxes again. Disabled boxes are set
                // to false, so only tables with data end up selected.
                chk01.Checked = chk01.Enabled ? true : false;
                chk2.Checked = chk2.Enabled ? true : false;
                foreach (CheckBox c in chk02)
                    c.Checked = c.Enabled ? true : false;
                chk03.Checked = chk03.Enabled ? true : false;
                chk04.Checked = chk04.Enabled ? true : false;
            }
            else
            {
                chk01.Checked = false;
                chk2.Checked = false;
                foreach (CheckBox c in chk02)
                    c.Checked = false;
                chk03.Checked = false;
                chk04.Checked = false;
            }
            CanWeImport();
        }
        /// <summary>
        /// ChangeEvents - Checkbox T01
        /// </summary>
        private void Checkbox_T01_CheckedChanged(object sender, EventArgs e)
        {
            CanWeImport();
        }
        /// <summary>
        /// ChangeEvents - Checkbox T02
        /// </summary>
        private void Checkbox_T02_Changed(object sender, EventArgs e)
        {
            // Does not call CanWeImport itself; the Export button is updated by the share boxes'
            // handlers, which fire only when a share box's state actually changes.
            if (chk2.Checked)
                foreach (CheckBox c in chk02)
                    c.Checked = c.Enabled ? true : false;
            else
                foreach (CheckBox c in chk02)
                    c.Checked = false;
        }
        /// <summary>
        /// ChangeEvents - Checkbox T02 Clients
        /// </summary>
        private void Checkbox_T02_CheckedChanged(object sender, EventArgs e)
        {
            CanWeImport();
        }
        /// <summary>
        /// ChangeEvents - Checkbox T03
        /// </summary>
        private void Checkbox_T03_CheckedChanged(object sender, EventArgs e)
        {
            CanWeImport();
        }
        /// <summary>
        /// ChangeEvents - Checkbox T04
        /// </summary>
        private void Checkbox_T04_CheckedChanged(object sender, EventArgs e)
        {
            CanWeImport();
        }

        #endregion

        #region Buttons Events
        /// <summary>
        /// Evenement du button "Close"
        /// </summary>
        private void Button_Close_Click(object sender, EventArgs e)
        {
            // Only hides the form, so the instance and its checkbox state stay alive for the next
            // time it is shown.
            Visible = false;
        }
        /// <summary>
        /// Evenement du bouton "Export"
        /// </summary>
        private void Button_Export_Click(object sender, EventArgs e)
        {
            // One query builder is shared by all four table imports below.
            Requetes r = new Requetes();
            if (f.requete.connexion_active)
            {
                Client client = f.client;
                if (client.id != string.Empty)
                {
                    if (f.Validation_Request())
                    {
                        // The four imports are separate statements, so every checked table is sent
                        // even after an earlier one succeeds; each returns whether it sent
                        // anything.
                        bool importedT1 = Import_T1(client, r);
                        bool importedT2 = Import_T2(client, r);
                        bool importedT3 = Import_T3(client, r);
                        bool importedT4 = Import_T4(client, r);
                        // If none of them sent anything, the method returns without any message.
                        if (importedT1 || importedT2 || importedT3 || importedT4)
                        {
                            new Rapports().GenerateRapport(f);
                            Informations.I01_Export_Successfull(f.pref.program_langue, string.Empty);
                            return;
                        }
                    }
                    else
                    {
                        // Client not existing in database
                        Avertissement.W12_ClientNotExist(f.pref.program_langue, f.comb_T02.SelectedItem.ToString(), f.client.id);
                        return;
                    }
                }
                else
                {
                    // Client Id is empty
                    Avertissement.W07_ClientIdNeededToExportDatas(f.pref.program_langue);
                    return;
                }
            }
            else
            {
                Avertissement.W08_DTMaxNotConnected(f.pref.program_langue);
            }
        }


        #endregion

        #region Imports

        /// <summary>
        /// Importation du tableau 1
        /// </summary>
        private bool Import_T1(Client client, Requetes r)
        {
            if (chk01.Checked)
            {
                // A request is Top, then the table body, then Bottom; only the last row of table
                // 1's data is sent.
                string sql = r.Top(client.id, f.filename, f.type, f.taxyear, f.module);
                sql += r.Add_S01(f.s01.data.Rows[f.s01.data.Rows.Count - 1]);
                sql += r.Bottom();
                f.import.Imports(f.requete.dtmax, client.id, f.filename, sql, rapport);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Importation du tableau 2
        /// </summary>
        private bool Import_T2(Client client, Requetes r)
        {
            bool imported = false;
            // Each checked share with sales data becomes its own request; Top is built for every
            // box, but the text is sent only when imp is set.
            foreach (CheckBox cbx in chk02)
            {
                bool imp = false;
                string sql = r.Top(client.id, f.filename, f.type, f.taxyear, f.module);
                if (cbx.Checked)
                {
                    // Finds the section by matching the box label to the share label, so two
                    // shares with the same label both resolve to the first one.
                    S02 s = f.table_2.Find(x => x.lblShare.Text == cbx.Text);
                    if (s != null)
                    {
                        // Closing_Table is called before Get_Vente; a null result sends nothing
                        // for that share.
                        s.Closing_Table();
                        Ventes data = s.Get_Vente();
                        if (data != null)
                        {
                            sql += r.Add_S02(data, s.lblShare.Text);
                            imp = true;
                        }
                    }
                }
                sql += r.Bottom();
                if (imp)
                {
                    f.import.Imports(f.requete.dtmax, client.id, f.filename, sql, rapport);
                    imported = true;
                }
            }
            return imported;
        }
        /// <summary>
        /// Importation du tableau 3
        /// </summary>
        private bool Import_T3(Client client, Requetes r)
        {
            if (chk03.Checked)
            {
                // As for table 1, only the last data row is sent.
                int dataRow = f.s03.data.Rows.Count - 1;
                string sql = r.Top(client.id, f.filename, f.type, f.taxyear, f.module);
                sql += r.Add_S03(f.s03.data.Rows[dataRow]);
                sql += r.Bottom();
                f.import.Imports(f.requete.dtmax, client.id, f.filename, sql, rapport);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Importation du tableau 4
        /// </summary>
        private bool Import_T4(Client client, Requetes r)
        {
            // Needs at least one family member on the client; otherwise nothing is sent and false
            // is returned.
            if (chk04.Checked && client.famille.Count > 0)
            {
                int relation = Getting.IntFromString(client.relation);
                int juri = f.s04.calc.GetJurisdiction(f.s04.cboProvince);
                // Takes the first medical entry whose date_au equals the selected date text; it is
                // null when none matches and is passed to Add_S04 as it is.
                Medical med = f.s04.calc.medical.Find(x => x.date_au == f.s04.cboDate.Text);
                bool conjointOption = false;
                // The per-member path is taken only with two or more family members and a client
                // relation code of 1, 2 or 15.
                if (client.famille.Count > 1)
                    if (relation == 1 || relation == 2 || relation == 15)
                        conjointOption = true;
                if (conjointOption)
                {
                    // Each member gets a request under their own id, relation and first name, sent
                    // only when Add_S04 yields text; true is returned even if no member produced
                    // any.
                    for (int i = 0; i < client.famille.Count; i++)
                    {
                        Famille membre = client.famille[i];
                        string sql = r.Top(membre.id, f.filename, f.type, f.taxyear, f.module);
                        string sqlt4 = string.Empty;
                        sqlt4 = r.Add_S04(f.s04.data, med, conjointOption, Getting.IntFromString(membre.relation), juri, membre.first);
                        if (sqlt4 != string.Empty)
                        {
                            sql += sqlt4;
                            sql += r.Bottom();
                            f.import.Imports(f.requete.dtmax, membre.id, f.filename, sql, rapport);
                        }
                    }
                    return true;
                }
                // Otherwise a single request goes out under the client's id, with the option off
                // and the client's own relation and first name.
                string sqlEnd = r.Top(client.id, f.filename, f.type, f.taxyear, f.module);
                sqlEnd += r.Add_S04(f.s04.data, med, false, relation, juri, client.first);
                sqlEnd += r.Bottom();
                f.import.Imports(f.requete.dtmax, client.id, f.filename, sqlEnd, rapport);
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose and only if it was
            // created.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            pFoot = new Panel();
            btnClose = new Button();
            btnImport = new Button();
            lblDispo = new Label();
            pT2 = new Panel();
            lblTitle = new Label();
            lblTable2 = new Label();
            lbltaxyear = new Label();
            lblInfo = new Label();
            pFoot.SuspendLayout();
            pT2.SuspendLayout();
            SuspendLayout();
            // 
            // pFoot
            // 
            pFoot.BackColor = Color.AntiqueWhite;
            pFoot.Controls.Add(btnClose);
            pFoot.Controls.Add(btnImport);
            pFoot.Controls.Add(lblDispo);
            pFoot.Dock = DockStyle.Bottom;
            pFoot.Location = new Point(0, 267);
            pFoot.Name = "pFoot";
            pFoot.Size = new Size(796, 30);
            pFoot.TabIndex = 23;
            // 
            // btnClose
            // 
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Font = new Font("Segoe UI", 8.75F, FontStyle.Bold);
            btnClose.Location = new Point(693, 3);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(100, 26);
            btnClose.TabIndex = 11;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += new EventHandler(Button_Close_Click);
            // 
            // btnImport
            // 
            btnImport.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnImport.DialogResult = DialogResult.Cancel;
            btnImport.Font = new Font("Segoe UI", 8.75F, FontStyle.Bold);
            btnImport.Location = new Point(592, 3);
            btnImport.Name = "btnImport";
            btnImport.Size = new Size(100, 26);
            btnImport.TabIndex = 10;
            btnImport.Text = "Export";
            btnImport.UseVisualStyleBackColor = true;
            btnImport.Click += new EventHandler(Button_Export_Click);
            // 
            // lblDispo
            // 
            lblDispo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lblDispo.AutoSize = true;
            lblDispo.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            lblDispo.ForeColor = Color.Maroon;
            lblDispo.Location = new Point(4, 5);
            lblDispo.Name = "lblDispo";
            lblDispo.Size = new Size(145, 20);
            lblDispo.TabIndex = 18;
            lblDispo.Text = "Table's disponibility";
            // 
            // pT2
            // 
            pT2.BackColor = Color.AntiqueWhite;
            pT2.Controls.Add(lblTitle);
            pT2.Controls.Add(lblTable2);
            pT2.Controls.Add(lbltaxyear);
            pT2.Controls.Add(lblInfo);
            pT2.Dock = DockStyle.Fill;
            pT2.Location = new Point(0, 0);
            pT2.Name = "pT2";
            pT2.Size = new Size(796, 267);
            pT2.TabIndex = 24;
            // 
            // lblTitle
            // 
            lblTitle.AutoSize = true;
            lblTitle.Font = new Font("Segoe UI", 10.2F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblTitle.Location = new Point(10, 35);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(242, 19);
            lblTitle.TabIndex = 20;
            lblTitle.Text = "Select table(s) you which to import";
            // 
            // lblTable2
            // 
            lblTable2.AutoSize = true;
            lblTable2.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            lblTable2.Location = new Point(26, 107);
            lblTable2.Name = "lblTable2";
            lblTable2.Size = new Size(76, 13);
            lblTable2.TabIndex = 17;
            lblTable2.Text = "List of all ACB";
            // 
            // lbltaxyear
            // 
            lbltaxyear.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lbltaxyear.AutoSize = true;
            lbltaxyear.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lbltaxyear.Location = new Point(747, 5);
            lbltaxyear.Name = "lbltaxyear";
            lbltaxyear.Size = new Size(46, 21);
            lbltaxyear.TabIndex = 19;
            lbltaxyear.Text = "2018";
            // 
            // lblInfo
            // 
            lblInfo.AutoSize = true;
            lblInfo.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            lblInfo.Location = new Point(300, 5);
            lblInfo.Name = "lblInfo";
            lblInfo.Size = new Size(196, 25);
            lblInfo.TabIndex = 18;
            lblInfo.Text = "Client's informations";
            // 
            // Fimport
            // 
            AutoScaleDimensions = new SizeF(8F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(796, 297);
            ControlBox = false;
            Controls.Add(pT2);
            Controls.Add(pFoot);
            Font = new Font("Segoe UI", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            Margin = new Padding(4);
            Name = "Fimport";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "DT Max import";
            TopMost = true;
            ResizeEnd += new EventHandler(Form_Resizing);
            pFoot.ResumeLayout(false);
            pFoot.PerformLayout();
            pT2.ResumeLayout(false);
            pT2.PerformLayout();
            ResumeLayout(false);

        }

        #endregion

    }
}
