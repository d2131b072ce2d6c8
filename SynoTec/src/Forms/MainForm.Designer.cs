namespace SynoTec.Forms
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lTaxyear = new System.Windows.Forms.Label();
            this.cboTaxYear = new System.Windows.Forms.ComboBox();
            this.lTaxmodule = new System.Windows.Forms.Label();
            this.cboModule = new System.Windows.Forms.ComboBox();
            this.llanguage = new System.Windows.Forms.Label();
            this.cboLangue = new System.Windows.Forms.ComboBox();
            this.luser = new System.Windows.Forms.Label();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.lpassword = new System.Windows.Forms.Label();
            this.txtPwd = new System.Windows.Forms.TextBox();
            this.lsdkpswd = new System.Windows.Forms.Label();
            this.txtSDKpwd = new System.Windows.Forms.TextBox();
            this.ldatabase = new System.Windows.Forms.Label();
            this.txtDatabase = new System.Windows.Forms.TextBox();
            this.bBrowseDatabase = new System.Windows.Forms.Button();
            this.btnLogin = new System.Windows.Forms.Button();
            this.lblGroupe = new System.Windows.Forms.Label();
            this.cboGroupe = new System.Windows.Forms.ComboBox();
            this.lblFedPath = new System.Windows.Forms.Label();
            this.txtFed1Path = new System.Windows.Forms.TextBox();
            this.btnBrowseFed = new System.Windows.Forms.Button();
            this.lblQue1Path = new System.Windows.Forms.Label();
            this.txtQue1Path = new System.Windows.Forms.TextBox();
            this.btnBrowseQue1 = new System.Windows.Forms.Button();
            this.lblQue2Path = new System.Windows.Forms.Label();
            this.txtQue2Path = new System.Windows.Forms.TextBox();
            this.btnBrowseQue2 = new System.Windows.Forms.Button();
            this.btnCreateList = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.lblLangue = new System.Windows.Forms.Label();
            this.lclientlist = new System.Windows.Forms.Label();
            this.lblResearch = new System.Windows.Forms.Label();
            this.txtResearch = new System.Windows.Forms.TextBox();
            this.lSelection = new System.Windows.Forms.Label();
            this.lName = new System.Windows.Forms.Label();
            this.lNameValue = new System.Windows.Forms.Label();
            this.lnas = new System.Windows.Forms.Label();
            this.lNasValue = new System.Windows.Forms.Label();
            this.lIncome = new System.Windows.Forms.Label();
            this.lIncomeValue = new System.Windows.Forms.Label();
            this.lEmployer = new System.Windows.Forms.Label();
            this.lEmployerValue = new System.Windows.Forms.Label();
            this.lInfoFound = new System.Windows.Forms.Label();
            this.lisNewClient = new System.Windows.Forms.Label();
            this.lisMoreThanOne = new System.Windows.Forms.Label();
            this.lClientid = new System.Windows.Forms.Label();
            this.lClientidValue = new System.Windows.Forms.Label();
            this.lfirstname = new System.Windows.Forms.Label();
            this.lFirstnameValue = new System.Windows.Forms.Label();
            this.llastname = new System.Windows.Forms.Label();
            this.lLastnameValue = new System.Windows.Forms.Label();
            this.lTitreTransfer = new System.Windows.Forms.Label();
            this.lidclient = new System.Windows.Forms.Label();
            this.cboClientId = new System.Windows.Forms.ComboBox();
            this.lOverride = new System.Windows.Forms.Label();
            this.chkOverride = new System.Windows.Forms.CheckBox();
            this.btnInject = new System.Windows.Forms.Button();
            this.lstInfo = new System.Windows.Forms.ListBox();
            this.btnQuit = new System.Windows.Forms.Button();
            this.data = new System.Windows.Forms.DataGridView();
            this.colNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSin = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFirstName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colLastName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.data)).BeginInit();
            this.SuspendLayout();
            // 
            // lTaxyear
            // 
            this.lTaxyear.AutoSize = true;
            this.lTaxyear.Location = new System.Drawing.Point(12, 12);
            this.lTaxyear.Text = "";
            this.lTaxyear.Name = "lTaxyear";
            // 
            // cboTaxYear
            // 
            this.cboTaxYear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTaxYear.Location = new System.Drawing.Point(12, 30);
            this.cboTaxYear.Size = new System.Drawing.Size(110, 23);
            this.cboTaxYear.Name = "cboTaxYear";
            this.cboTaxYear.TabIndex = 0;
            // 
            // lTaxmodule
            // 
            this.lTaxmodule.AutoSize = true;
            this.lTaxmodule.Location = new System.Drawing.Point(130, 12);
            this.lTaxmodule.Text = "";
            this.lTaxmodule.Name = "lTaxmodule";
            // 
            // cboModule
            // 
            this.cboModule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboModule.Location = new System.Drawing.Point(130, 30);
            this.cboModule.Size = new System.Drawing.Size(110, 23);
            this.cboModule.Items.AddRange(new object[] { "T1", "T2", "T3", "T4" });
            this.cboModule.Name = "cboModule";
            this.cboModule.TabIndex = 1;
            // 
            // llanguage
            // 
            this.llanguage.AutoSize = true;
            this.llanguage.Location = new System.Drawing.Point(248, 12);
            this.llanguage.Text = "";
            this.llanguage.Name = "llanguage";
            // 
            // cboLangue
            // 
            this.cboLangue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLangue.Location = new System.Drawing.Point(248, 30);
            this.cboLangue.Size = new System.Drawing.Size(120, 23);
            this.cboLangue.Items.AddRange(new object[] { "English", "French" });
            this.cboLangue.Name = "cboLangue";
            this.cboLangue.TabIndex = 2;
            // 
            // luser
            // 
            this.luser.AutoSize = true;
            this.luser.Location = new System.Drawing.Point(12, 62);
            this.luser.Text = "";
            this.luser.Name = "luser";
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(12, 80);
            this.txtUser.Size = new System.Drawing.Size(110, 23);
            this.txtUser.Name = "txtUser";
            this.txtUser.TabIndex = 3;
            // 
            // lpassword
            // 
            this.lpassword.AutoSize = true;
            this.lpassword.Location = new System.Drawing.Point(130, 62);
            this.lpassword.Text = "";
            this.lpassword.Name = "lpassword";
            // 
            // txtPwd
            // 
            this.txtPwd.Location = new System.Drawing.Point(130, 80);
            this.txtPwd.Size = new System.Drawing.Size(238, 23);
            this.txtPwd.PasswordChar = '*';
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.TabIndex = 4;
            // 
            // lsdkpswd
            // 
            this.lsdkpswd.AutoSize = true;
            this.lsdkpswd.Location = new System.Drawing.Point(12, 112);
            this.lsdkpswd.Text = "";
            this.lsdkpswd.Name = "lsdkpswd";
            // 
            // txtSDKpwd
            // 
            this.txtSDKpwd.Location = new System.Drawing.Point(12, 130);
            this.txtSDKpwd.Size = new System.Drawing.Size(356, 23);
            this.txtSDKpwd.PasswordChar = '*';
            this.txtSDKpwd.Name = "txtSDKpwd";
            this.txtSDKpwd.TabIndex = 5;
            // 
            // ldatabase
            // 
            this.ldatabase.AutoSize = true;
            this.ldatabase.Location = new System.Drawing.Point(12, 162);
            this.ldatabase.Text = "";
            this.ldatabase.Name = "ldatabase";
            // 
            // txtDatabase
            // 
            this.txtDatabase.Location = new System.Drawing.Point(12, 180);
            this.txtDatabase.Size = new System.Drawing.Size(260, 23);
            this.txtDatabase.Name = "txtDatabase";
            this.txtDatabase.TabIndex = 6;
            // 
            // bBrowseDatabase
            // 
            this.bBrowseDatabase.Location = new System.Drawing.Point(278, 179);
            this.bBrowseDatabase.Size = new System.Drawing.Size(90, 25);
            this.bBrowseDatabase.UseVisualStyleBackColor = true;
            this.bBrowseDatabase.Name = "bBrowseDatabase";
            this.bBrowseDatabase.TabIndex = 7;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(12, 214);
            this.btnLogin.Size = new System.Drawing.Size(356, 30);
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.TabIndex = 8;
            // 
            // lblGroupe
            // 
            this.lblGroupe.AutoSize = true;
            this.lblGroupe.Location = new System.Drawing.Point(12, 262);
            this.lblGroupe.Text = "";
            this.lblGroupe.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lblGroupe.Name = "lblGroupe";
            // 
            // cboGroupe
            // 
            this.cboGroupe.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboGroupe.Location = new System.Drawing.Point(12, 280);
            this.cboGroupe.Size = new System.Drawing.Size(356, 23);
            this.cboGroupe.Items.AddRange(new object[] { "", "T4 / RL-1", "T5 / RL-3", "T3 / RL-16" });
            this.cboGroupe.Name = "cboGroupe";
            this.cboGroupe.TabIndex = 9;
            // 
            // lblFedPath
            // 
            this.lblFedPath.AutoSize = true;
            this.lblFedPath.Location = new System.Drawing.Point(12, 316);
            this.lblFedPath.Text = "";
            this.lblFedPath.Name = "lblFedPath";
            // 
            // txtFed1Path
            // 
            this.txtFed1Path.Location = new System.Drawing.Point(12, 334);
            this.txtFed1Path.Size = new System.Drawing.Size(260, 23);
            this.txtFed1Path.ReadOnly = true;
            this.txtFed1Path.Name = "txtFed1Path";
            this.txtFed1Path.TabIndex = 10;
            // 
            // btnBrowseFed
            // 
            this.btnBrowseFed.Location = new System.Drawing.Point(278, 333);
            this.btnBrowseFed.Size = new System.Drawing.Size(90, 25);
            this.btnBrowseFed.UseVisualStyleBackColor = true;
            this.btnBrowseFed.Name = "btnBrowseFed";
            this.btnBrowseFed.TabIndex = 11;
            this.btnBrowseFed.Click += new System.EventHandler(this.Browse_Fed);
            // 
            // lblQue1Path
            // 
            this.lblQue1Path.AutoSize = true;
            this.lblQue1Path.Location = new System.Drawing.Point(12, 368);
            this.lblQue1Path.Text = "";
            this.lblQue1Path.Name = "lblQue1Path";
            // 
            // txtQue1Path
            // 
            this.txtQue1Path.Location = new System.Drawing.Point(12, 386);
            this.txtQue1Path.Size = new System.Drawing.Size(260, 23);
            this.txtQue1Path.ReadOnly = true;
            this.txtQue1Path.Name = "txtQue1Path";
            this.txtQue1Path.TabIndex = 12;
            // 
            // btnBrowseQue1
            // 
            this.btnBrowseQue1.Location = new System.Drawing.Point(278, 385);
            this.btnBrowseQue1.Size = new System.Drawing.Size(90, 25);
            this.btnBrowseQue1.UseVisualStyleBackColor = true;
            this.btnBrowseQue1.Name = "btnBrowseQue1";
            this.btnBrowseQue1.TabIndex = 13;
            this.btnBrowseQue1.Click += new System.EventHandler(this.Browse_Que);
            // 
            // lblQue2Path
            // 
            this.lblQue2Path.AutoSize = true;
            this.lblQue2Path.Location = new System.Drawing.Point(12, 420);
            this.lblQue2Path.Text = "";
            this.lblQue2Path.Name = "lblQue2Path";
            // 
            // txtQue2Path
            // 
            this.txtQue2Path.Location = new System.Drawing.Point(12, 438);
            this.txtQue2Path.Size = new System.Drawing.Size(260, 23);
            this.txtQue2Path.ReadOnly = true;
            this.txtQue2Path.Name = "txtQue2Path";
            this.txtQue2Path.TabIndex = 14;
            // 
            // btnBrowseQue2
            // 
            this.btnBrowseQue2.Location = new System.Drawing.Point(278, 437);
            this.btnBrowseQue2.Size = new System.Drawing.Size(90, 25);
            this.btnBrowseQue2.UseVisualStyleBackColor = true;
            this.btnBrowseQue2.Name = "btnBrowseQue2";
            this.btnBrowseQue2.TabIndex = 15;
            this.btnBrowseQue2.Click += new System.EventHandler(this.Browse_Que);
            // 
            // btnCreateList
            // 
            this.btnCreateList.Location = new System.Drawing.Point(12, 478);
            this.btnCreateList.Size = new System.Drawing.Size(175, 30);
            this.btnCreateList.UseVisualStyleBackColor = true;
            this.btnCreateList.Name = "btnCreateList";
            this.btnCreateList.TabIndex = 16;
            this.btnCreateList.Click += new System.EventHandler(this.CreateList_Click);
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(193, 478);
            this.btnReset.Size = new System.Drawing.Size(175, 30);
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Name = "btnReset";
            this.btnReset.TabIndex = 17;
            this.btnReset.Click += new System.EventHandler(this.Reset_DataGrid);
            // 
            // lblLangue
            // 
            this.lblLangue.AutoSize = true;
            this.lblLangue.Location = new System.Drawing.Point(12, 640);
            this.lblLangue.Text = "";
            this.lblLangue.ForeColor = System.Drawing.Color.Blue;
            this.lblLangue.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblLangue.Name = "lblLangue";
            this.lblLangue.Click += new System.EventHandler(this.Langue_Click);
            // 
            // lclientlist
            // 
            this.lclientlist.AutoSize = true;
            this.lclientlist.Location = new System.Drawing.Point(390, 12);
            this.lclientlist.Text = "";
            this.lclientlist.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lclientlist.Name = "lclientlist";
            // 
            // lblResearch
            // 
            this.lblResearch.AutoSize = true;
            this.lblResearch.Location = new System.Drawing.Point(560, 12);
            this.lblResearch.Text = "";
            this.lblResearch.Name = "lblResearch";
            // 
            // txtResearch
            // 
            this.txtResearch.Location = new System.Drawing.Point(560, 30);
            this.txtResearch.Size = new System.Drawing.Size(230, 23);
            this.txtResearch.Name = "txtResearch";
            this.txtResearch.TabIndex = 18;
            this.txtResearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Search_KeyDown);
            // 
            // lSelection
            // 
            this.lSelection.AutoSize = true;
            this.lSelection.Location = new System.Drawing.Point(810, 12);
            this.lSelection.Text = "";
            this.lSelection.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lSelection.Name = "lSelection";
            // 
            // lName
            // 
            this.lName.AutoSize = true;
            this.lName.Location = new System.Drawing.Point(810, 36);
            this.lName.Text = "";
            this.lName.Name = "lName";
            // 
            // lNameValue
            // 
            this.lNameValue.AutoSize = true;
            this.lNameValue.Location = new System.Drawing.Point(900, 36);
            this.lNameValue.Text = "";
            this.lNameValue.Name = "lNameValue";
            // 
            // lnas
            // 
            this.lnas.AutoSize = true;
            this.lnas.Location = new System.Drawing.Point(810, 58);
            this.lnas.Text = "";
            this.lnas.Name = "lnas";
            // 
            // lNasValue
            // 
            this.lNasValue.AutoSize = true;
            this.lNasValue.Location = new System.Drawing.Point(900, 58);
            this.lNasValue.Text = "";
            this.lNasValue.Name = "lNasValue";
            // 
            // lIncome
            // 
            this.lIncome.AutoSize = true;
            this.lIncome.Location = new System.Drawing.Point(810, 80);
            this.lIncome.Text = "";
            this.lIncome.Name = "lIncome";
            // 
            // lIncomeValue
            // 
            this.lIncomeValue.AutoSize = true;
            this.lIncomeValue.Location = new System.Drawing.Point(900, 80);
            this.lIncomeValue.Text = "";
            this.lIncomeValue.Name = "lIncomeValue";
            // 
            // lEmployer
            // 
            this.lEmployer.AutoSize = true;
            this.lEmployer.Location = new System.Drawing.Point(810, 102);
            this.lEmployer.Text = "";
            this.lEmployer.Name = "lEmployer";
            // 
            // lEmployerValue
            // 
            this.lEmployerValue.AutoSize = true;
            this.lEmployerValue.Location = new System.Drawing.Point(900, 102);
            this.lEmployerValue.Text = "";
            this.lEmployerValue.Name = "lEmployerValue";
            // 
            // lInfoFound
            // 
            this.lInfoFound.AutoSize = true;
            this.lInfoFound.Location = new System.Drawing.Point(810, 140);
            this.lInfoFound.Text = "";
            this.lInfoFound.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lInfoFound.Name = "lInfoFound";
            // 
            // lisNewClient
            // 
            this.lisNewClient.AutoSize = true;
            this.lisNewClient.Location = new System.Drawing.Point(810, 162);
            this.lisNewClient.Text = "";
            this.lisNewClient.ForeColor = System.Drawing.Color.DarkRed;
            this.lisNewClient.Visible = false;
            this.lisNewClient.Name = "lisNewClient";
            // 
            // lisMoreThanOne
            // 
            this.lisMoreThanOne.AutoSize = true;
            this.lisMoreThanOne.Location = new System.Drawing.Point(810, 162);
            this.lisMoreThanOne.Text = "";
            this.lisMoreThanOne.ForeColor = System.Drawing.Color.DarkRed;
            this.lisMoreThanOne.Visible = false;
            this.lisMoreThanOne.Name = "lisMoreThanOne";
            // 
            // lClientid
            // 
            this.lClientid.AutoSize = true;
            this.lClientid.Location = new System.Drawing.Point(810, 186);
            this.lClientid.Text = "";
            this.lClientid.Name = "lClientid";
            // 
            // lClientidValue
            // 
            this.lClientidValue.AutoSize = true;
            this.lClientidValue.Location = new System.Drawing.Point(920, 186);
            this.lClientidValue.Text = "";
            this.lClientidValue.Name = "lClientidValue";
            // 
            // lfirstname
            // 
            this.lfirstname.AutoSize = true;
            this.lfirstname.Location = new System.Drawing.Point(810, 208);
            this.lfirstname.Text = "";
            this.lfirstname.Name = "lfirstname";
            // 
            // lFirstnameValue
            // 
            this.lFirstnameValue.AutoSize = true;
            this.lFirstnameValue.Location = new System.Drawing.Point(920, 208);
            this.lFirstnameValue.Text = "";
            this.lFirstnameValue.Name = "lFirstnameValue";
            // 
            // llastname
            // 
            this.llastname.AutoSize = true;
            this.llastname.Location = new System.Drawing.Point(810, 230);
            this.llastname.Text = "";
            this.llastname.Name = "llastname";
            // 
            // lLastnameValue
            // 
            this.lLastnameValue.AutoSize = true;
            this.lLastnameValue.Location = new System.Drawing.Point(920, 230);
            this.lLastnameValue.Text = "";
            this.lLastnameValue.Name = "lLastnameValue";
            // 
            // lTitreTransfer
            // 
            this.lTitreTransfer.AutoSize = true;
            this.lTitreTransfer.Location = new System.Drawing.Point(810, 280);
            this.lTitreTransfer.Text = "";
            this.lTitreTransfer.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lTitreTransfer.Name = "lTitreTransfer";
            // 
            // lidclient
            // 
            this.lidclient.AutoSize = true;
            this.lidclient.Location = new System.Drawing.Point(810, 306);
            this.lidclient.Text = "";
            this.lidclient.Name = "lidclient";
            // 
            // cboClientId
            // 
            this.cboClientId.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboClientId.Location = new System.Drawing.Point(920, 303);
            this.cboClientId.Size = new System.Drawing.Size(170, 23);
            this.cboClientId.Name = "cboClientId";
            this.cboClientId.TabIndex = 19;
            this.cboClientId.SelectedIndexChanged += new System.EventHandler(this.ClientId_Changed);
            this.cboClientId.TextChanged += new System.EventHandler(this.ClientId_Changed);
            // 
            // lOverride
            // 
            this.lOverride.AutoSize = true;
            this.lOverride.Location = new System.Drawing.Point(810, 336);
            this.lOverride.Text = "";
            this.lOverride.Name = "lOverride";
            // 
            // chkOverride
            // 
            this.chkOverride.AutoSize = true;
            this.chkOverride.Location = new System.Drawing.Point(920, 336);
            this.chkOverride.Name = "chkOverride";
            this.chkOverride.TabIndex = 20;
            this.chkOverride.CheckedChanged += new System.EventHandler(this.Override_Changed);
            // 
            // btnInject
            // 
            this.btnInject.Location = new System.Drawing.Point(810, 366);
            this.btnInject.Size = new System.Drawing.Size(280, 30);
            this.btnInject.UseVisualStyleBackColor = true;
            this.btnInject.Name = "btnInject";
            this.btnInject.TabIndex = 21;
            this.btnInject.Click += new System.EventHandler(this.Inject_Click);
            // 
            // lstInfo
            // 
            this.lstInfo.Location = new System.Drawing.Point(810, 404);
            this.lstInfo.Size = new System.Drawing.Size(280, 220);
            this.lstInfo.Name = "lstInfo";
            this.lstInfo.TabIndex = 22;
            // 
            // btnQuit
            // 
            this.btnQuit.Location = new System.Drawing.Point(990, 640);
            this.btnQuit.Size = new System.Drawing.Size(100, 27);
            this.btnQuit.UseVisualStyleBackColor = true;
            this.btnQuit.Name = "btnQuit";
            this.btnQuit.TabIndex = 23;
            this.btnQuit.Click += new System.EventHandler(this.Quit);
            // 
            // data
            // 
            this.data.AllowUserToAddRows = false;
            this.data.AllowUserToDeleteRows = false;
            this.data.BackgroundColor = System.Drawing.SystemColors.Window;
            this.data.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.data.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.colNumber, this.colSin, this.colFirstName, this.colLastName });
            this.data.Location = new System.Drawing.Point(390, 62);
            this.data.MultiSelect = false;
            this.data.Name = "data";
            this.data.ReadOnly = true;
            this.data.RowHeadersVisible = false;
            this.data.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.data.Size = new System.Drawing.Size(400, 562);
            this.data.TabIndex = 24;
            this.data.SelectionChanged += new System.EventHandler(this.Data_SelectionChanged);
            // 
            // colNumber
            // 
            this.colNumber.HeaderText = "#";
            this.colNumber.Name = "colNumber";
            this.colNumber.ReadOnly = true;
            this.colNumber.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colNumber.Width = 40;
            // 
            // colSin
            // 
            this.colSin.HeaderText = "";
            this.colSin.Name = "colSin";
            this.colSin.ReadOnly = true;
            this.colSin.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colSin.Width = 110;
            // 
            // colFirstName
            // 
            this.colFirstName.HeaderText = "";
            this.colFirstName.Name = "colFirstName";
            this.colFirstName.ReadOnly = true;
            this.colFirstName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colFirstName.Width = 110;
            // 
            // colLastName
            // 
            this.colLastName.HeaderText = "";
            this.colLastName.Name = "colLastName";
            this.colLastName.ReadOnly = true;
            this.colLastName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colLastName.Width = 137;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1104, 680);
            this.Controls.Add(this.lTaxyear);
            this.Controls.Add(this.cboTaxYear);
            this.Controls.Add(this.lTaxmodule);
            this.Controls.Add(this.cboModule);
            this.Controls.Add(this.llanguage);
            this.Controls.Add(this.cboLangue);
            this.Controls.Add(this.luser);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.lpassword);
            this.Controls.Add(this.txtPwd);
            this.Controls.Add(this.lsdkpswd);
            this.Controls.Add(this.txtSDKpwd);
            this.Controls.Add(this.ldatabase);
            this.Controls.Add(this.txtDatabase);
            this.Controls.Add(this.bBrowseDatabase);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.lblGroupe);
            this.Controls.Add(this.cboGroupe);
            this.Controls.Add(this.lblFedPath);
            this.Controls.Add(this.txtFed1Path);
            this.Controls.Add(this.btnBrowseFed);
            this.Controls.Add(this.lblQue1Path);
            this.Controls.Add(this.txtQue1Path);
            this.Controls.Add(this.btnBrowseQue1);
            this.Controls.Add(this.lblQue2Path);
            this.Controls.Add(this.txtQue2Path);
            this.Controls.Add(this.btnBrowseQue2);
            this.Controls.Add(this.btnCreateList);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.lblLangue);
            this.Controls.Add(this.lclientlist);
            this.Controls.Add(this.lblResearch);
            this.Controls.Add(this.txtResearch);
            this.Controls.Add(this.lSelection);
            this.Controls.Add(this.lName);
            this.Controls.Add(this.lNameValue);
            this.Controls.Add(this.lnas);
            this.Controls.Add(this.lNasValue);
            this.Controls.Add(this.lIncome);
            this.Controls.Add(this.lIncomeValue);
            this.Controls.Add(this.lEmployer);
            this.Controls.Add(this.lEmployerValue);
            this.Controls.Add(this.lInfoFound);
            this.Controls.Add(this.lisNewClient);
            this.Controls.Add(this.lisMoreThanOne);
            this.Controls.Add(this.lClientid);
            this.Controls.Add(this.lClientidValue);
            this.Controls.Add(this.lfirstname);
            this.Controls.Add(this.lFirstnameValue);
            this.Controls.Add(this.llastname);
            this.Controls.Add(this.lLastnameValue);
            this.Controls.Add(this.lTitreTransfer);
            this.Controls.Add(this.lidclient);
            this.Controls.Add(this.cboClientId);
            this.Controls.Add(this.lOverride);
            this.Controls.Add(this.chkOverride);
            this.Controls.Add(this.btnInject);
            this.Controls.Add(this.lstInfo);
            this.Controls.Add(this.btnQuit);
            this.Controls.Add(this.data);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DT Import";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.data)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public System.Windows.Forms.Label lTaxyear;
        public System.Windows.Forms.ComboBox cboTaxYear;
        public System.Windows.Forms.Label lTaxmodule;
        public System.Windows.Forms.ComboBox cboModule;
        public System.Windows.Forms.Label llanguage;
        public System.Windows.Forms.ComboBox cboLangue;
        public System.Windows.Forms.Label luser;
        public System.Windows.Forms.TextBox txtUser;
        public System.Windows.Forms.Label lpassword;
        public System.Windows.Forms.TextBox txtPwd;
        public System.Windows.Forms.Label lsdkpswd;
        public System.Windows.Forms.TextBox txtSDKpwd;
        public System.Windows.Forms.Label ldatabase;
        public System.Windows.Forms.TextBox txtDatabase;
        public System.Windows.Forms.Button bBrowseDatabase;
        public System.Windows.Forms.Button btnLogin;
        public System.Windows.Forms.Label lblGroupe;
        public System.Windows.Forms.ComboBox cboGroupe;
        public System.Windows.Forms.Label lblFedPath;
        public System.Windows.Forms.TextBox txtFed1Path;
        public System.Windows.Forms.Button btnBrowseFed;
        public System.Windows.Forms.Label lblQue1Path;
        public System.Windows.Forms.TextBox txtQue1Path;
        public System.Windows.Forms.Button btnBrowseQue1;
        public System.Windows.Forms.Label lblQue2Path;
        public System.Windows.Forms.TextBox txtQue2Path;
        public System.Windows.Forms.Button btnBrowseQue2;
        public System.Windows.Forms.Button btnCreateList;
        public System.Windows.Forms.Button btnReset;
        public System.Windows.Forms.Label lblLangue;
        public System.Windows.Forms.Label lclientlist;
        public System.Windows.Forms.Label lblResearch;
        public System.Windows.Forms.TextBox txtResearch;
        public System.Windows.Forms.Label lSelection;
        public System.Windows.Forms.Label lName;
        public System.Windows.Forms.Label lNameValue;
        public System.Windows.Forms.Label lnas;
        public System.Windows.Forms.Label lNasValue;
        public System.Windows.Forms.Label lIncome;
        public System.Windows.Forms.Label lIncomeValue;
        public System.Windows.Forms.Label lEmployer;
        public System.Windows.Forms.Label lEmployerValue;
        public System.Windows.Forms.Label lInfoFound;
        public System.Windows.Forms.Label lisNewClient;
        public System.Windows.Forms.Label lisMoreThanOne;
        public System.Windows.Forms.Label lClientid;
        public System.Windows.Forms.Label lClientidValue;
        public System.Windows.Forms.Label lfirstname;
        public System.Windows.Forms.Label lFirstnameValue;
        public System.Windows.Forms.Label llastname;
        public System.Windows.Forms.Label lLastnameValue;
        public System.Windows.Forms.Label lTitreTransfer;
        public System.Windows.Forms.Label lidclient;
        public System.Windows.Forms.ComboBox cboClientId;
        public System.Windows.Forms.Label lOverride;
        public System.Windows.Forms.CheckBox chkOverride;
        public System.Windows.Forms.Button btnInject;
        public System.Windows.Forms.ListBox lstInfo;
        public System.Windows.Forms.Button btnQuit;
        public System.Windows.Forms.DataGridView data;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSin;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFirstName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colLastName;
    }
}
