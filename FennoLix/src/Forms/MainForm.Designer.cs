namespace FennoLix.Forms
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menu1 = new System.Windows.Forms.MenuStrip();
            this.mFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_New = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Open = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Save = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_SaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Excel_Import = new System.Windows.Forms.ToolStripMenuItem();
            this.mExcelPattern = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Excel_Patern_T01 = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Excel_Patern_T02 = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Excel_Patern_T03 = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Excel_Patern_T04 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Excel_Patern_All = new System.Windows.Forms.ToolStripMenuItem();
            this.mExcelSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Excel_Save_T01 = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Excel_Save_T02 = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Excel_Save_T03 = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Excel_Save_T04 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Excel_Save_All = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Report = new System.Windows.Forms.ToolStripMenuItem();
            this.mPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.mSepExcel = new System.Windows.Forms.ToolStripSeparator();
            this.menu_T02_Add = new System.Windows.Forms.ToolStripMenuItem();
            this.mLanguage = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.menu_Quit = new System.Windows.Forms.ToolStripMenuItem();
            this.mTools = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Export_Data = new System.Windows.Forms.ToolStripMenuItem();
            this.mWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_T01 = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_T02 = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_T03 = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_T04 = new System.Windows.Forms.ToolStripMenuItem();
            this.mPreference = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_shortcut = new System.Windows.Forms.ToolStripMenuItem();
            this.mSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Find_Client = new System.Windows.Forms.ToolStripMenuItem();
            this.mSDK = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_fopen = new System.Windows.Forms.ToolStripMenuItem();
            this.mHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.butn_fopen1 = new System.Windows.Forms.Button();
            this.menu2 = new System.Windows.Forms.ToolStrip();
            this.butn_New = new System.Windows.Forms.ToolStripButton();
            this.butn_Open = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.butn_Save = new System.Windows.Forms.ToolStripButton();
            this.butn_SaveAs = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.btnClose = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.butn_fopen2 = new System.Windows.Forms.ToolStripButton();
            this.butn_Export_Data = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.lblListeTable = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.butn_T01 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.butn_T02 = new System.Windows.Forms.ToolStripButton();
            this.comb_T02 = new System.Windows.Forms.ToolStripComboBox();
            this.butn_T02_Add = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.butn_T03 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.butn_T04 = new System.Windows.Forms.ToolStripButton();
            this.lblClient = new System.Windows.Forms.Label();
            this.Split = new System.Windows.Forms.SplitContainer();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnEnd = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.lblSec = new System.Windows.Forms.Label();
            this.txtSec = new System.Windows.Forms.TextBox();
            this.lblMin = new System.Windows.Forms.Label();
            this.lblHeure = new System.Windows.Forms.Label();
            this.txtMin = new System.Windows.Forms.TextBox();
            this.txtHour = new System.Windows.Forms.TextBox();
            this.lblWorkTime = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblRelation = new System.Windows.Forms.Label();
            this.txtClientStatus = new System.Windows.Forms.TextBox();
            this.txtClientRelation = new System.Windows.Forms.TextBox();
            this.btnUpDown = new System.Windows.Forms.Button();
            this.lblTaxYear = new System.Windows.Forms.Label();
            this.lblSin = new System.Windows.Forms.Label();
            this.txtClientSin = new System.Windows.Forms.TextBox();
            this.butn_Find_Client = new System.Windows.Forms.Button();
            this.lblFirst = new System.Windows.Forms.Label();
            this.txtClientFirst = new System.Windows.Forms.TextBox();
            this.txtClientLast = new System.Windows.Forms.TextBox();
            this.lblLast = new System.Windows.Forms.Label();
            this.lblId = new System.Windows.Forms.Label();
            this.txtClientId = new System.Windows.Forms.TextBox();
            this.lblSeparator = new System.Windows.Forms.Label();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.menu1.SuspendLayout();
            this.menu2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Split)).BeginInit();
            this.Split.Panel1.SuspendLayout();
            this.Split.Panel2.SuspendLayout();
            this.Split.SuspendLayout();
            this.SuspendLayout();
            // 
            // menu1
            // 
            this.menu1.BackColor = System.Drawing.SystemColors.Control;
            this.menu1.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mFile,
            this.mTools,
            this.mWindow,
            this.mPreference,
            this.mSearch,
            this.mSDK,
            this.mHelp});
            this.menu1.Location = new System.Drawing.Point(0, 0);
            this.menu1.Name = "menu1";
            this.menu1.Padding = new System.Windows.Forms.Padding(7, 2, 0, 2);
            this.menu1.Size = new System.Drawing.Size(1480, 38);
            this.menu1.TabIndex = 1;
            this.menu1.TabStop = true;
            this.menu1.Text = "menu1";
            // 
            // mFile
            // 
            this.mFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_New,
            this.menu_Open,
            this.toolStripSeparator3,
            this.menu_Save,
            this.menu_SaveAs,
            this.toolStripSeparator2,
            this.menu_Excel_Import,
            this.mExcelPattern,
            this.mExcelSaveAs,
            this.toolStripSeparator14,
            this.menu_Report,
            this.mPrint,
            this.mSepExcel,
            this.menu_T02_Add,
            this.mLanguage,
            this.toolStripSeparator4,
            this.menu_Quit});
            this.mFile.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.mFile.MergeIndex = 0;
            this.mFile.Name = "mFile";
            this.mFile.ShowShortcutKeys = false;
            this.mFile.Size = new System.Drawing.Size(46, 24);
            this.mFile.Text = "&File";
            // 
            // menu_New
            // 
            this.menu_New.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_New.Name = "menu_New";
            this.menu_New.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.menu_New.Size = new System.Drawing.Size(315, 26);
            this.menu_New.Text = "New";
            // 
            // menu_Open
            // 
            this.menu_Open.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_Open.Name = "menu_Open";
            this.menu_Open.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.menu_Open.Size = new System.Drawing.Size(315, 26);
            this.menu_Open.Text = "Open";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(312, 6);
            // 
            // menu_Save
            // 
            this.menu_Save.Enabled = false;
            this.menu_Save.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_Save.Name = "menu_Save";
            this.menu_Save.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.menu_Save.Size = new System.Drawing.Size(315, 26);
            this.menu_Save.Text = "Save";
            // 
            // menu_SaveAs
            // 
            this.menu_SaveAs.Enabled = false;
            this.menu_SaveAs.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_SaveAs.Name = "menu_SaveAs";
            this.menu_SaveAs.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.S)));
            this.menu_SaveAs.Size = new System.Drawing.Size(315, 26);
            this.menu_SaveAs.Text = "Save As...";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(312, 6);
            this.toolStripSeparator2.Visible = false;
            // 
            // menu_Excel_Import
            // 
            this.menu_Excel_Import.Name = "menu_Excel_Import";
            this.menu_Excel_Import.Size = new System.Drawing.Size(315, 26);
            this.menu_Excel_Import.Text = "Excel Import";
            this.menu_Excel_Import.Visible = false;
            // 
            // mExcelPattern
            // 
            this.mExcelPattern.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Excel_Patern_T01,
            this.menu_Excel_Patern_T02,
            this.menu_Excel_Patern_T03,
            this.menu_Excel_Patern_T04,
            this.toolStripSeparator12,
            this.menu_Excel_Patern_All});
            this.mExcelPattern.Name = "mExcelPattern";
            this.mExcelPattern.Size = new System.Drawing.Size(315, 26);
            this.mExcelPattern.Text = "Excel Patterns";
            this.mExcelPattern.Visible = false;
            // 
            // menu_Excel_Patern_T01
            // 
            this.menu_Excel_Patern_T01.AccessibleName = "T1";
            this.menu_Excel_Patern_T01.Name = "menu_Excel_Patern_T01";
            this.menu_Excel_Patern_T01.Size = new System.Drawing.Size(139, 26);
            this.menu_Excel_Patern_T01.Text = "Table 1";
            // 
            // menu_Excel_Patern_T02
            // 
            this.menu_Excel_Patern_T02.AccessibleName = "T2";
            this.menu_Excel_Patern_T02.Name = "menu_Excel_Patern_T02";
            this.menu_Excel_Patern_T02.Size = new System.Drawing.Size(139, 26);
            this.menu_Excel_Patern_T02.Text = "Table 2";
            // 
            // menu_Excel_Patern_T03
            // 
            this.menu_Excel_Patern_T03.AccessibleName = "T3";
            this.menu_Excel_Patern_T03.Name = "menu_Excel_Patern_T03";
            this.menu_Excel_Patern_T03.Size = new System.Drawing.Size(139, 26);
            this.menu_Excel_Patern_T03.Text = "Table 3";
            // 
            // menu_Excel_Patern_T04
            // 
            this.menu_Excel_Patern_T04.AccessibleName = "T4";
            this.menu_Excel_Patern_T04.Name = "menu_Excel_Patern_T04";
            this.menu_Excel_Patern_T04.Size = new System.Drawing.Size(139, 26);
            this.menu_Excel_Patern_T04.Text = "Table 4";
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(136, 6);
            // 
            // menu_Excel_Patern_All
            // 
            this.menu_Excel_Patern_All.AccessibleName = "All";
            this.menu_Excel_Patern_All.Name = "menu_Excel_Patern_All";
            this.menu_Excel_Patern_All.Size = new System.Drawing.Size(139, 26);
            this.menu_Excel_Patern_All.Text = "All";
            // 
            // mExcelSaveAs
            // 
            this.mExcelSaveAs.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Excel_Save_T01,
            this.menu_Excel_Save_T02,
            this.menu_Excel_Save_T03,
            this.menu_Excel_Save_T04,
            this.toolStripSeparator13,
            this.menu_Excel_Save_All});
            this.mExcelSaveAs.Name = "mExcelSaveAs";
            this.mExcelSaveAs.Size = new System.Drawing.Size(315, 26);
            this.mExcelSaveAs.Text = "Excel Save as";
            this.mExcelSaveAs.Visible = false;
            // 
            // menu_Excel_Save_T01
            // 
            this.menu_Excel_Save_T01.AccessibleName = "T1";
            this.menu_Excel_Save_T01.Name = "menu_Excel_Save_T01";
            this.menu_Excel_Save_T01.Size = new System.Drawing.Size(139, 26);
            this.menu_Excel_Save_T01.Text = "Table 1";
            // 
            // menu_Excel_Save_T02
            // 
            this.menu_Excel_Save_T02.AccessibleName = "T2";
            this.menu_Excel_Save_T02.Name = "menu_Excel_Save_T02";
            this.menu_Excel_Save_T02.Size = new System.Drawing.Size(139, 26);
            this.menu_Excel_Save_T02.Text = "Table 2";
            // 
            // menu_Excel_Save_T03
            // 
            this.menu_Excel_Save_T03.AccessibleName = "T3";
            this.menu_Excel_Save_T03.Name = "menu_Excel_Save_T03";
            this.menu_Excel_Save_T03.Size = new System.Drawing.Size(139, 26);
            this.menu_Excel_Save_T03.Text = "Table 3";
            // 
            // menu_Excel_Save_T04
            // 
            this.menu_Excel_Save_T04.AccessibleName = "T4";
            this.menu_Excel_Save_T04.Name = "menu_Excel_Save_T04";
            this.menu_Excel_Save_T04.Size = new System.Drawing.Size(139, 26);
            this.menu_Excel_Save_T04.Text = "Table 4";
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            this.toolStripSeparator13.Size = new System.Drawing.Size(136, 6);
            // 
            // menu_Excel_Save_All
            // 
            this.menu_Excel_Save_All.AccessibleName = "All";
            this.menu_Excel_Save_All.Name = "menu_Excel_Save_All";
            this.menu_Excel_Save_All.Size = new System.Drawing.Size(139, 26);
            this.menu_Excel_Save_All.Text = "All";
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            this.toolStripSeparator14.Size = new System.Drawing.Size(312, 6);
            // 
            // menu_Report
            // 
            this.menu_Report.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_Report.Name = "menu_Report";
            this.menu_Report.Size = new System.Drawing.Size(315, 26);
            this.menu_Report.Text = "Carryforward";
            // 
            // mPrint
            // 
            this.mPrint.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.mPrint.Name = "mPrint";
            this.mPrint.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.mPrint.Size = new System.Drawing.Size(315, 26);
            this.mPrint.Text = "Print";
            this.mPrint.Visible = false;
            // 
            // mSepExcel
            // 
            this.mSepExcel.Name = "mSepExcel";
            this.mSepExcel.Size = new System.Drawing.Size(312, 6);
            // 
            // menu_T02_Add
            // 
            this.menu_T02_Add.AccessibleName = "T2_Add";
            this.menu_T02_Add.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_T02_Add.Name = "menu_T02_Add";
            this.menu_T02_Add.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F2)));
            this.menu_T02_Add.Size = new System.Drawing.Size(315, 26);
            this.menu_T02_Add.Text = "Add - Table 2";
            // 
            // mLanguage
            // 
            this.mLanguage.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.mLanguage.Name = "mLanguage";
            this.mLanguage.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L)));
            this.mLanguage.Size = new System.Drawing.Size(315, 26);
            this.mLanguage.Text = "Switch language to French";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(312, 6);
            // 
            // menu_Quit
            // 
            this.menu_Quit.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_Quit.Name = "menu_Quit";
            this.menu_Quit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Q)));
            this.menu_Quit.Size = new System.Drawing.Size(315, 26);
            this.menu_Quit.Text = "Quit";
            // 
            // mTools
            // 
            this.mTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Export_Data});
            this.mTools.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.mTools.Name = "mTools";
            this.mTools.Size = new System.Drawing.Size(58, 24);
            this.mTools.Text = "&Tools";
            // 
            // menu_Export_Data
            // 
            this.menu_Export_Data.Enabled = false;
            this.menu_Export_Data.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_Export_Data.Name = "menu_Export_Data";
            this.menu_Export_Data.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.menu_Export_Data.Size = new System.Drawing.Size(183, 26);
            this.menu_Export_Data.Text = "Import";
            // 
            // mWindow
            // 
            this.mWindow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_T01,
            this.menu_T02,
            this.menu_T03,
            this.menu_T04});
            this.mWindow.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.mWindow.Name = "mWindow";
            this.mWindow.Size = new System.Drawing.Size(78, 24);
            this.mWindow.Text = "&Window";
            // 
            // menu_T01
            // 
            this.menu_T01.AccessibleName = "T1";
            this.menu_T01.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_T01.Name = "menu_T01";
            this.menu_T01.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.menu_T01.Size = new System.Drawing.Size(506, 26);
            this.menu_T01.Text = "Table - Disposition of share, mutual funds, and other shares";
            // 
            // menu_T02
            // 
            this.menu_T02.AccessibleName = "T2";
            this.menu_T02.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_T02.Name = "menu_T02";
            this.menu_T02.ShortcutKeys = System.Windows.Forms.Keys.F2;
            this.menu_T02.Size = new System.Drawing.Size(506, 26);
            this.menu_T02.Text = "Table - Disposition of similar properties (ABC)";
            // 
            // menu_T03
            // 
            this.menu_T03.AccessibleName = "T3";
            this.menu_T03.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_T03.Name = "menu_T03";
            this.menu_T03.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.menu_T03.Size = new System.Drawing.Size(506, 26);
            this.menu_T03.Text = "Table - Disposition of bonds, Notes and Treasury bills";
            // 
            // menu_T04
            // 
            this.menu_T04.AccessibleName = "T4";
            this.menu_T04.Name = "menu_T04";
            this.menu_T04.ShortcutKeys = System.Windows.Forms.Keys.F4;
            this.menu_T04.Size = new System.Drawing.Size(506, 26);
            this.menu_T04.Text = "Table - Medical reconciliation";
            // 
            // mPreference
            // 
            this.mPreference.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_shortcut});
            this.mPreference.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.mPreference.Name = "mPreference";
            this.mPreference.Size = new System.Drawing.Size(99, 24);
            this.mPreference.Text = "&Preferences";
            this.mPreference.Visible = false;
            // 
            // menu_shortcut
            // 
            this.menu_shortcut.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_shortcut.Name = "menu_shortcut";
            this.menu_shortcut.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.P)));
            this.menu_shortcut.Size = new System.Drawing.Size(321, 26);
            this.menu_shortcut.Text = "Show / Hide shortcut";
            // 
            // mSearch
            // 
            this.mSearch.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Find_Client});
            this.mSearch.Name = "mSearch";
            this.mSearch.Size = new System.Drawing.Size(67, 24);
            this.mSearch.Text = "&Search";
            // 
            // menu_Find_Client
            // 
            this.menu_Find_Client.Name = "menu_Find_Client";
            this.menu_Find_Client.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.menu_Find_Client.Size = new System.Drawing.Size(225, 26);
            this.menu_Find_Client.Text = "Search client";
            // 
            // mSDK
            // 
            this.mSDK.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_fopen});
            this.mSDK.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.mSDK.Name = "mSDK";
            this.mSDK.Size = new System.Drawing.Size(51, 24);
            this.mSDK.Text = "&SDK";
            // 
            // menu_fopen
            // 
            this.menu_fopen.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menu_fopen.Name = "menu_fopen";
            this.menu_fopen.Size = new System.Drawing.Size(162, 26);
            this.menu_fopen.Text = "Connexion";
            // 
            // mHelp
            // 
            this.mHelp.Name = "mHelp";
            this.mHelp.Size = new System.Drawing.Size(66, 24);
            this.mHelp.Text = "Help ?";
            this.mHelp.Visible = false;
            // 
            // butn_fopen1
            // 
            this.butn_fopen1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butn_fopen1.BackColor = System.Drawing.Color.Maroon;
            this.butn_fopen1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.butn_fopen1.ForeColor = System.Drawing.Color.White;
            this.butn_fopen1.Location = new System.Drawing.Point(1074, 12);
            this.butn_fopen1.Name = "butn_fopen1";
            this.butn_fopen1.Size = new System.Drawing.Size(102, 30);
            this.butn_fopen1.TabIndex = 183;
            this.butn_fopen1.Text = "Logged out";
            this.butn_fopen1.UseVisualStyleBackColor = false;
            // 
            // menu2
            // 
            this.menu2.BackColor = System.Drawing.SystemColors.Control;
            this.menu2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.menu2.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menu2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.butn_New,
            this.butn_Open,
            this.toolStripSeparator5,
            this.butn_Save,
            this.butn_SaveAs,
            this.toolStripSeparator6,
            this.btnClose,
            this.toolStripSeparator7,
            this.butn_fopen2,
            this.butn_Export_Data,
            this.toolStripSeparator10,
            this.lblListeTable,
            this.toolStripSeparator11,
            this.butn_T01,
            this.toolStripSeparator8,
            this.butn_T02,
            this.comb_T02,
            this.butn_T02_Add,
            this.toolStripSeparator9,
            this.butn_T03,
            this.toolStripSeparator1,
            this.butn_T04});
            this.menu2.Location = new System.Drawing.Point(0, 48);
            this.menu2.Name = "menu2";
            this.menu2.Size = new System.Drawing.Size(1480, 39);
            this.menu2.TabIndex = 3;
            this.menu2.Text = "toolStrip1";
            // 
            // butn_New
            // 
            this.butn_New.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butn_New.Image = ((System.Drawing.Image)(resources.GetObject("butn_New.Image")));
            this.butn_New.ImageTransparentColor = System.Drawing.Color.Black;
            this.butn_New.Name = "butn_New";
            this.butn_New.Size = new System.Drawing.Size(29, 36);
            this.butn_New.Text = "toolStripButton1";
            // 
            // butn_Open
            // 
            this.butn_Open.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butn_Open.Image = ((System.Drawing.Image)(resources.GetObject("butn_Open.Image")));
            this.butn_Open.ImageTransparentColor = System.Drawing.Color.Black;
            this.butn_Open.Name = "butn_Open";
            this.butn_Open.Size = new System.Drawing.Size(29, 24);
            this.butn_Open.Text = "toolStripButton2";
            this.butn_Open.ToolTipText = "Ouvrir fichier";
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 27);
            // 
            // butn_Save
            // 
            this.butn_Save.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butn_Save.Enabled = false;
            this.butn_Save.Image = ((System.Drawing.Image)(resources.GetObject("butn_Save.Image")));
            this.butn_Save.ImageTransparentColor = System.Drawing.Color.Black;
            this.butn_Save.Name = "butn_Save";
            this.butn_Save.Size = new System.Drawing.Size(29, 24);
            this.butn_Save.Text = "toolStripButton3";
            // 
            // butn_SaveAs
            // 
            this.butn_SaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butn_SaveAs.Enabled = false;
            this.butn_SaveAs.Image = ((System.Drawing.Image)(resources.GetObject("butn_SaveAs.Image")));
            this.butn_SaveAs.ImageTransparentColor = System.Drawing.Color.Black;
            this.butn_SaveAs.Name = "butn_SaveAs";
            this.butn_SaveAs.Size = new System.Drawing.Size(29, 24);
            this.butn_SaveAs.Text = "toolStripButton4";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 27);
            // 
            // btnClose
            // 
            this.btnClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.ImageTransparentColor = System.Drawing.Color.Black;
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(29, 24);
            this.btnClose.Text = "toolStripButton6";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 27);
            // 
            // butn_fopen2
            // 
            this.butn_fopen2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butn_fopen2.Image = ((System.Drawing.Image)(resources.GetObject("butn_fopen2.Image")));
            this.butn_fopen2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butn_fopen2.Name = "butn_fopen2";
            this.butn_fopen2.Size = new System.Drawing.Size(29, 24);
            this.butn_fopen2.Text = "toolStripButton1";
            // 
            // butn_Export_Data
            // 
            this.butn_Export_Data.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butn_Export_Data.Enabled = false;
            this.butn_Export_Data.Image = ((System.Drawing.Image)(resources.GetObject("butn_Export_Data.Image")));
            this.butn_Export_Data.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butn_Export_Data.Name = "butn_Export_Data";
            this.butn_Export_Data.Size = new System.Drawing.Size(29, 24);
            this.butn_Export_Data.Text = "toolStripButton1";
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(6, 27);
            // 
            // lblListeTable
            // 
            this.lblListeTable.Name = "lblListeTable";
            this.lblListeTable.Size = new System.Drawing.Size(67, 24);
            this.lblListeTable.Text = "Tableaux";
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(6, 27);
            // 
            // butn_T01
            // 
            this.butn_T01.AccessibleName = "T1";
            this.butn_T01.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.butn_T01.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.butn_T01.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.butn_T01.Name = "butn_T01";
            this.butn_T01.Size = new System.Drawing.Size(43, 24);
            this.butn_T01.Tag = "";
            this.butn_T01.Text = "DSO";
            this.butn_T01.ToolTipText = "Show table 2";
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 27);
            // 
            // butn_T02
            // 
            this.butn_T02.AccessibleName = "T2";
            this.butn_T02.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.butn_T02.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.butn_T02.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.butn_T02.Name = "butn_T02";
            this.butn_T02.Size = new System.Drawing.Size(43, 24);
            this.butn_T02.Tag = "";
            this.butn_T02.Text = "ACB";
            this.butn_T02.ToolTipText = "Show table 2";
            // 
            // comb_T02
            // 
            this.comb_T02.AccessibleName = "Combo_T2";
            this.comb_T02.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comb_T02.Name = "comb_T02";
            this.comb_T02.Size = new System.Drawing.Size(121, 27);
            // 
            // butn_T02_Add
            // 
            this.butn_T02_Add.AccessibleName = "T2_Add";
            this.butn_T02_Add.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.butn_T02_Add.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.butn_T02_Add.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.butn_T02_Add.Name = "butn_T02_Add";
            this.butn_T02_Add.Size = new System.Drawing.Size(43, 24);
            this.butn_T02_Add.Tag = "";
            this.butn_T02_Add.Text = "ACB";
            this.butn_T02_Add.ToolTipText = "Show table 2";
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(6, 27);
            // 
            // butn_T03
            // 
            this.butn_T03.AccessibleName = "T3";
            this.butn_T03.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.butn_T03.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.butn_T03.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.butn_T03.Name = "butn_T03";
            this.butn_T03.Size = new System.Drawing.Size(46, 24);
            this.butn_T03.Tag = "";
            this.butn_T03.Text = "DBN";
            this.butn_T03.ToolTipText = "Show table 3";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
            // 
            // butn_T04
            // 
            this.butn_T04.AccessibleName = "T4";
            this.butn_T04.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.butn_T04.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.butn_T04.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.butn_T04.Name = "butn_T04";
            this.butn_T04.Size = new System.Drawing.Size(79, 24);
            this.butn_T04.Tag = "";
            this.butn_T04.Text = "MEDICAL";
            this.butn_T04.ToolTipText = "Show table 3";
            // 
            // lblClient
            // 
            this.lblClient.AutoSize = true;
            this.lblClient.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblClient.Location = new System.Drawing.Point(37, 10);
            this.lblClient.Name = "lblClient";
            this.lblClient.Size = new System.Drawing.Size(218, 23);
            this.lblClient.TabIndex = 258;
            this.lblClient.Text = "ID - Last name, first name";
            // 
            // Split
            // 
            this.Split.BackColor = System.Drawing.SystemColors.Control;
            this.Split.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Split.Location = new System.Drawing.Point(0, 96);
            this.Split.Name = "Split";
            this.Split.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // Split.Panel1
            // 
            this.Split.Panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Split.Panel1.Controls.Add(this.btnReset);
            this.Split.Panel1.Controls.Add(this.btnEnd);
            this.Split.Panel1.Controls.Add(this.btnStart);
            this.Split.Panel1.Controls.Add(this.lblSec);
            this.Split.Panel1.Controls.Add(this.txtSec);
            this.Split.Panel1.Controls.Add(this.lblMin);
            this.Split.Panel1.Controls.Add(this.lblHeure);
            this.Split.Panel1.Controls.Add(this.txtMin);
            this.Split.Panel1.Controls.Add(this.txtHour);
            this.Split.Panel1.Controls.Add(this.lblWorkTime);
            this.Split.Panel1.Controls.Add(this.lblStatus);
            this.Split.Panel1.Controls.Add(this.lblRelation);
            this.Split.Panel1.Controls.Add(this.txtClientStatus);
            this.Split.Panel1.Controls.Add(this.txtClientRelation);
            this.Split.Panel1.Controls.Add(this.btnUpDown);
            this.Split.Panel1.Controls.Add(this.lblTaxYear);
            this.Split.Panel1.Controls.Add(this.lblClient);
            this.Split.Panel1.Controls.Add(this.lblSin);
            this.Split.Panel1.Controls.Add(this.txtClientSin);
            this.Split.Panel1.Controls.Add(this.butn_Find_Client);
            this.Split.Panel1.Controls.Add(this.lblFirst);
            this.Split.Panel1.Controls.Add(this.txtClientFirst);
            this.Split.Panel1.Controls.Add(this.txtClientLast);
            this.Split.Panel1.Controls.Add(this.lblLast);
            this.Split.Panel1.Controls.Add(this.lblId);
            this.Split.Panel1.Controls.Add(this.txtClientId);
            this.Split.Panel1MinSize = 30;
            // 
            // Split.Panel2
            // 
            this.Split.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.Split.Panel2.Controls.Add(this.lblSeparator);
            this.Split.Size = new System.Drawing.Size(1480, 606);
            this.Split.SplitterDistance = 162;
            this.Split.TabIndex = 259;
            this.Split.TabStop = false;
            this.Split.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.Split_Moved);
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(901, 91);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(115, 25);
            this.btnReset.TabIndex = 282;
            this.btnReset.Text = "Reset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.Btn_Reset_Click);
            // 
            // btnEnd
            // 
            this.btnEnd.Location = new System.Drawing.Point(821, 91);
            this.btnEnd.Name = "btnEnd";
            this.btnEnd.Size = new System.Drawing.Size(74, 25);
            this.btnEnd.TabIndex = 281;
            this.btnEnd.Text = "End";
            this.btnEnd.UseVisualStyleBackColor = true;
            this.btnEnd.Click += new System.EventHandler(this.Btn_End_Click);
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(741, 91);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(74, 25);
            this.btnStart.TabIndex = 280;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.Btn_Start_Click);
            // 
            // lblSec
            // 
            this.lblSec.AutoSize = true;
            this.lblSec.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSec.Location = new System.Drawing.Point(691, 79);
            this.lblSec.Name = "lblSec";
            this.lblSec.Size = new System.Drawing.Size(34, 23);
            this.lblSec.TabIndex = 279;
            this.lblSec.Text = "sec";
            // 
            // txtSec
            // 
            this.txtSec.BackColor = System.Drawing.Color.White;
            this.txtSec.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtSec.CausesValidation = false;
            this.txtSec.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSec.ForeColor = System.Drawing.Color.Black;
            this.txtSec.Location = new System.Drawing.Point(685, 100);
            this.txtSec.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtSec.MaxLength = 30;
            this.txtSec.Name = "txtSec";
            this.txtSec.ReadOnly = true;
            this.txtSec.Size = new System.Drawing.Size(40, 20);
            this.txtSec.TabIndex = 278;
            this.txtSec.TabStop = false;
            this.txtSec.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtSec.WordWrap = false;
            // 
            // lblMin
            // 
            this.lblMin.AutoSize = true;
            this.lblMin.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMin.Location = new System.Drawing.Point(645, 79);
            this.lblMin.Name = "lblMin";
            this.lblMin.Size = new System.Drawing.Size(41, 23);
            this.lblMin.TabIndex = 277;
            this.lblMin.Text = "min";
            // 
            // lblHeure
            // 
            this.lblHeure.AutoSize = true;
            this.lblHeure.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeure.Location = new System.Drawing.Point(600, 79);
            this.lblHeure.Name = "lblHeure";
            this.lblHeure.Size = new System.Drawing.Size(34, 23);
            this.lblHeure.TabIndex = 276;
            this.lblHeure.Text = "hrs";
            // 
            // txtMin
            // 
            this.txtMin.BackColor = System.Drawing.Color.White;
            this.txtMin.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMin.CausesValidation = false;
            this.txtMin.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtMin.ForeColor = System.Drawing.Color.Black;
            this.txtMin.Location = new System.Drawing.Point(639, 100);
            this.txtMin.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtMin.MaxLength = 30;
            this.txtMin.Name = "txtMin";
            this.txtMin.ReadOnly = true;
            this.txtMin.Size = new System.Drawing.Size(40, 20);
            this.txtMin.TabIndex = 275;
            this.txtMin.TabStop = false;
            this.txtMin.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtMin.WordWrap = false;
            // 
            // txtHour
            // 
            this.txtHour.BackColor = System.Drawing.Color.White;
            this.txtHour.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtHour.CausesValidation = false;
            this.txtHour.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHour.ForeColor = System.Drawing.Color.Black;
            this.txtHour.Location = new System.Drawing.Point(587, 100);
            this.txtHour.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtHour.MaxLength = 30;
            this.txtHour.Name = "txtHour";
            this.txtHour.ReadOnly = true;
            this.txtHour.Size = new System.Drawing.Size(46, 20);
            this.txtHour.TabIndex = 274;
            this.txtHour.TabStop = false;
            this.txtHour.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtHour.WordWrap = false;
            // 
            // lblWorkTime
            // 
            this.lblWorkTime.AutoSize = true;
            this.lblWorkTime.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWorkTime.Location = new System.Drawing.Point(707, 59);
            this.lblWorkTime.Name = "lblWorkTime";
            this.lblWorkTime.Size = new System.Drawing.Size(138, 23);
            this.lblWorkTime.TabIndex = 273;
            this.lblWorkTime.Text = "Temps travaillés";
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(299, 83);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(49, 19);
            this.lblStatus.TabIndex = 272;
            this.lblStatus.Text = "Status";
            // 
            // lblRelation
            // 
            this.lblRelation.AutoSize = true;
            this.lblRelation.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRelation.Location = new System.Drawing.Point(298, 44);
            this.lblRelation.Name = "lblRelation";
            this.lblRelation.Size = new System.Drawing.Size(64, 19);
            this.lblRelation.TabIndex = 271;
            this.lblRelation.Text = "Relation";
            // 
            // txtClientStatus
            // 
            this.txtClientStatus.BackColor = System.Drawing.Color.White;
            this.txtClientStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtClientStatus.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.txtClientStatus.Location = new System.Drawing.Point(302, 101);
            this.txtClientStatus.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtClientStatus.MaxLength = 20;
            this.txtClientStatus.Name = "txtClientStatus";
            this.txtClientStatus.ReadOnly = true;
            this.txtClientStatus.Size = new System.Drawing.Size(122, 18);
            this.txtClientStatus.TabIndex = 270;
            this.txtClientStatus.TabStop = false;
            this.txtClientStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtClientRelation
            // 
            this.txtClientRelation.BackColor = System.Drawing.Color.White;
            this.txtClientRelation.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtClientRelation.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.txtClientRelation.Location = new System.Drawing.Point(302, 62);
            this.txtClientRelation.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtClientRelation.MaxLength = 20;
            this.txtClientRelation.Name = "txtClientRelation";
            this.txtClientRelation.ReadOnly = true;
            this.txtClientRelation.Size = new System.Drawing.Size(122, 18);
            this.txtClientRelation.TabIndex = 269;
            this.txtClientRelation.TabStop = false;
            this.txtClientRelation.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btnUpDown
            // 
            this.btnUpDown.BackgroundImage = global::FennoLix.Properties.Resources.a_down;
            this.btnUpDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnUpDown.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnUpDown.Location = new System.Drawing.Point(8, 4);
            this.btnUpDown.Name = "btnUpDown";
            this.btnUpDown.Size = new System.Drawing.Size(23, 25);
            this.btnUpDown.TabIndex = 4;
            this.btnUpDown.TabStop = false;
            this.btnUpDown.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnUpDown.UseVisualStyleBackColor = true;
            this.btnUpDown.Click += new System.EventHandler(this.Split_Open_Close);
            // 
            // lblTaxYear
            // 
            this.lblTaxYear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTaxYear.AutoSize = true;
            this.lblTaxYear.Font = new System.Drawing.Font("Segoe UI", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTaxYear.Location = new System.Drawing.Point(1378, -6);
            this.lblTaxYear.Name = "lblTaxYear";
            this.lblTaxYear.Size = new System.Drawing.Size(115, 54);
            this.lblTaxYear.TabIndex = 268;
            this.lblTaxYear.Text = "2019";
            // 
            // lblSin
            // 
            this.lblSin.AutoSize = true;
            this.lblSin.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSin.Location = new System.Drawing.Point(13, 84);
            this.lblSin.Name = "lblSin";
            this.lblSin.Size = new System.Drawing.Size(32, 19);
            this.lblSin.TabIndex = 267;
            this.lblSin.Text = "SIN";
            // 
            // txtClientSin
            // 
            this.txtClientSin.BackColor = System.Drawing.Color.White;
            this.txtClientSin.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtClientSin.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.txtClientSin.ForeColor = System.Drawing.Color.Black;
            this.txtClientSin.Location = new System.Drawing.Point(11, 101);
            this.txtClientSin.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtClientSin.MaxLength = 30;
            this.txtClientSin.Name = "txtClientSin";
            this.txtClientSin.ReadOnly = true;
            this.txtClientSin.Size = new System.Drawing.Size(85, 18);
            this.txtClientSin.TabIndex = 266;
            this.txtClientSin.TabStop = false;
            this.txtClientSin.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // butn_Find_Client
            // 
            this.butn_Find_Client.Location = new System.Drawing.Point(439, 61);
            this.butn_Find_Client.Name = "butn_Find_Client";
            this.butn_Find_Client.Size = new System.Drawing.Size(120, 55);
            this.butn_Find_Client.TabIndex = 5;
            this.butn_Find_Client.Text = "Search";
            this.butn_Find_Client.UseVisualStyleBackColor = true;
            // 
            // lblFirst
            // 
            this.lblFirst.AutoSize = true;
            this.lblFirst.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFirst.Location = new System.Drawing.Point(109, 83);
            this.lblFirst.Name = "lblFirst";
            this.lblFirst.Size = new System.Drawing.Size(78, 19);
            this.lblFirst.TabIndex = 264;
            this.lblFirst.Text = "First name";
            // 
            // txtClientFirst
            // 
            this.txtClientFirst.BackColor = System.Drawing.Color.White;
            this.txtClientFirst.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtClientFirst.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.txtClientFirst.ForeColor = System.Drawing.Color.Black;
            this.txtClientFirst.Location = new System.Drawing.Point(109, 101);
            this.txtClientFirst.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtClientFirst.MaxLength = 30;
            this.txtClientFirst.Name = "txtClientFirst";
            this.txtClientFirst.ReadOnly = true;
            this.txtClientFirst.Size = new System.Drawing.Size(178, 18);
            this.txtClientFirst.TabIndex = 263;
            this.txtClientFirst.TabStop = false;
            this.txtClientFirst.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtClientLast
            // 
            this.txtClientLast.BackColor = System.Drawing.Color.White;
            this.txtClientLast.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtClientLast.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.txtClientLast.Location = new System.Drawing.Point(110, 62);
            this.txtClientLast.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtClientLast.MaxLength = 30;
            this.txtClientLast.Name = "txtClientLast";
            this.txtClientLast.ReadOnly = true;
            this.txtClientLast.Size = new System.Drawing.Size(177, 18);
            this.txtClientLast.TabIndex = 261;
            this.txtClientLast.TabStop = false;
            this.txtClientLast.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblLast
            // 
            this.lblLast.AutoSize = true;
            this.lblLast.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLast.Location = new System.Drawing.Point(110, 44);
            this.lblLast.Name = "lblLast";
            this.lblLast.Size = new System.Drawing.Size(76, 19);
            this.lblLast.TabIndex = 262;
            this.lblLast.Text = "Last name";
            // 
            // lblId
            // 
            this.lblId.AutoSize = true;
            this.lblId.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblId.Location = new System.Drawing.Point(13, 44);
            this.lblId.Name = "lblId";
            this.lblId.Size = new System.Drawing.Size(23, 19);
            this.lblId.TabIndex = 260;
            this.lblId.Text = "ID\r\n";
            // 
            // txtClientId
            // 
            this.txtClientId.BackColor = System.Drawing.Color.White;
            this.txtClientId.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtClientId.CausesValidation = false;
            this.txtClientId.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.txtClientId.ForeColor = System.Drawing.Color.Black;
            this.txtClientId.Location = new System.Drawing.Point(11, 62);
            this.txtClientId.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtClientId.MaxLength = 30;
            this.txtClientId.Name = "txtClientId";
            this.txtClientId.ReadOnly = true;
            this.txtClientId.Size = new System.Drawing.Size(85, 18);
            this.txtClientId.TabIndex = 259;
            this.txtClientId.TabStop = false;
            this.txtClientId.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtClientId.WordWrap = false;
            // 
            // lblSeparator
            // 
            this.lblSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSeparator.Location = new System.Drawing.Point(10, 5);
            this.lblSeparator.Name = "lblSeparator";
            this.lblSeparator.Size = new System.Drawing.Size(1460, 2);
            this.lblSeparator.TabIndex = 211;
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Tick += new System.EventHandler(this.Timer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1184, 562);
            this.Controls.Add(this.Split);
            this.Controls.Add(this.butn_fopen1);
            this.Controls.Add(this.menu2);
            this.Controls.Add(this.menu1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menu1;
            this.MinimumSize = new System.Drawing.Size(600, 600);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DT Tool kit";
            this.ResizeEnd += new System.EventHandler(this.Resising);
            this.Resize += new System.EventHandler(this.Resising);
            this.menu1.ResumeLayout(false);
            this.menu1.PerformLayout();
            this.menu2.ResumeLayout(false);
            this.menu2.PerformLayout();
            this.Split.Panel1.ResumeLayout(false);
            this.Split.Panel1.PerformLayout();
            this.Split.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Split)).EndInit();
            this.Split.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.MenuStrip menu1;
        public System.Windows.Forms.ToolStripMenuItem menu_Quit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        public System.Windows.Forms.Button butn_fopen1;
        private System.Windows.Forms.ToolStripSeparator mSepExcel;
        public System.Windows.Forms.ToolStripMenuItem menu_Export_Data;
        public System.Windows.Forms.ToolStripMenuItem menu_T02;
        public System.Windows.Forms.ToolStripMenuItem menu_T01;
        public System.Windows.Forms.ToolStripMenuItem menu_T03;
        public System.Windows.Forms.ToolStripMenuItem menu_New;
        public System.Windows.Forms.ToolStripMenuItem menu_SaveAs;
        public System.Windows.Forms.ToolStripMenuItem menu_Save;
        public System.Windows.Forms.ToolStripMenuItem menu_Open;
        public System.Windows.Forms.ToolStripMenuItem mPrint;
        public System.Windows.Forms.ToolStripMenuItem menu_Report;
        public System.Windows.Forms.ToolStripMenuItem mLanguage;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        public System.Windows.Forms.ToolStripMenuItem mFile;
        public System.Windows.Forms.ToolStripMenuItem mWindow;
        public System.Windows.Forms.ToolStripMenuItem mTools;
        public System.Windows.Forms.ToolStripMenuItem menu_T02_Add;
        public System.Windows.Forms.ToolStripMenuItem mPreference;
        public System.Windows.Forms.ToolStripMenuItem menu_shortcut;
        public System.Windows.Forms.ToolStripMenuItem mSDK;
        public System.Windows.Forms.ToolStripMenuItem menu_fopen;
        public System.Windows.Forms.ToolStrip menu2;
        public System.Windows.Forms.ToolStripButton butn_New;
        public System.Windows.Forms.ToolStripButton butn_Open;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        public System.Windows.Forms.ToolStripButton butn_Save;
        public System.Windows.Forms.ToolStripButton butn_SaveAs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        public System.Windows.Forms.ToolStripButton btnClose;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        public System.Windows.Forms.ToolStripLabel lblListeTable;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        public System.Windows.Forms.ToolStripButton butn_T01;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        public System.Windows.Forms.ToolStripButton butn_T02_Add;
        public System.Windows.Forms.ToolStripComboBox comb_T02;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        public System.Windows.Forms.ToolStripButton butn_T03;
        public System.Windows.Forms.ToolStripMenuItem mHelp;
        public System.Windows.Forms.ToolStripMenuItem mSearch;
        public System.Windows.Forms.ToolStripMenuItem menu_Find_Client;
        public System.Windows.Forms.Label lblClient;
        public System.Windows.Forms.SplitContainer Split;
        public System.Windows.Forms.Label lblSin;
        public System.Windows.Forms.TextBox txtClientSin;
        public System.Windows.Forms.Button butn_Find_Client;
        public System.Windows.Forms.Label lblFirst;
        public System.Windows.Forms.TextBox txtClientFirst;
        public System.Windows.Forms.TextBox txtClientLast;
        public System.Windows.Forms.Label lblLast;
        public System.Windows.Forms.Label lblId;
        public System.Windows.Forms.TextBox txtClientId;
        private System.Windows.Forms.Button btnUpDown;
        public System.Windows.Forms.Label lblTaxYear;
        public System.Windows.Forms.Label lblSeparator;
        public System.Windows.Forms.ToolStripButton butn_T02;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        public System.Windows.Forms.ToolStripButton butn_fopen2;
        public System.Windows.Forms.ToolStripButton butn_Export_Data;
        public System.Windows.Forms.ToolStripMenuItem menu_Excel_Import;
        public System.Windows.Forms.ToolStripMenuItem mExcelPattern;
        public System.Windows.Forms.ToolStripMenuItem menu_Excel_Patern_T01;
        public System.Windows.Forms.ToolStripMenuItem menu_Excel_Patern_T02;
        public System.Windows.Forms.ToolStripMenuItem menu_Excel_Patern_T03;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        public System.Windows.Forms.ToolStripMenuItem menu_Excel_Patern_All;
        public System.Windows.Forms.ToolStripMenuItem mExcelSaveAs;
        public System.Windows.Forms.ToolStripMenuItem menu_Excel_Save_T01;
        public System.Windows.Forms.ToolStripMenuItem menu_Excel_Save_T02;
        public System.Windows.Forms.ToolStripMenuItem menu_Excel_Save_T03;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        public System.Windows.Forms.ToolStripMenuItem menu_Excel_Save_All;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        public System.Windows.Forms.ToolStripButton butn_T04;
        public System.Windows.Forms.ToolStripMenuItem menu_T04;
        public System.Windows.Forms.ToolStripMenuItem menu_Excel_Patern_T04;
        public System.Windows.Forms.ToolStripMenuItem menu_Excel_Save_T04;
        public System.Windows.Forms.Label lblRelation;
        public System.Windows.Forms.TextBox txtClientStatus;
        public System.Windows.Forms.TextBox txtClientRelation;
        public System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
        public System.Windows.Forms.Label lblMin;
        public System.Windows.Forms.Label lblHeure;
        public System.Windows.Forms.TextBox txtMin;
        public System.Windows.Forms.TextBox txtHour;
        public System.Windows.Forms.Label lblWorkTime;
        public System.Windows.Forms.Button btnEnd;
        public System.Windows.Forms.Button btnStart;
        public System.Windows.Forms.Label lblSec;
        public System.Windows.Forms.TextBox txtSec;
        private System.Windows.Forms.Timer timer;
        public System.Windows.Forms.Button btnReset;
    }
}
