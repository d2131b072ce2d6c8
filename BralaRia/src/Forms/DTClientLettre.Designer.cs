namespace BralaRia.Forms
{
    partial class DTClientLettre
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DTClientLettre));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mNewE = new System.Windows.Forms.ToolStripMenuItem();
            this.mNewF = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mTemplate = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mQuit = new System.Windows.Forms.ToolStripMenuItem();
            this.mProduit = new System.Windows.Forms.ToolStripMenuItem();
            this.mT1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mT2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mT3 = new System.Windows.Forms.ToolStripMenuItem();
            this.mTaxYear = new System.Windows.Forms.ToolStripMenuItem();
            this.mSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.mFind = new System.Windows.Forms.ToolStripMenuItem();
            this.mSearchNext = new System.Windows.Forms.ToolStripMenuItem();
            this.mSearchPrevious = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mReplace = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mShowResult = new System.Windows.Forms.ToolStripMenuItem();
            this.mOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mMode = new System.Windows.Forms.ToolStripMenuItem();
            this.mModeBas = new System.Windows.Forms.ToolStripMenuItem();
            this.mModeInt = new System.Windows.Forms.ToolStripMenuItem();
            this.mModeAdv = new System.Windows.Forms.ToolStripMenuItem();
            this.mLangue = new System.Windows.Forms.ToolStripMenuItem();
            this.sep07 = new System.Windows.Forms.ToolStripSeparator();
            this.mPath = new System.Windows.Forms.ToolStripMenuItem();
            this.txtPath = new System.Windows.Forms.ToolStripTextBox();
            this.mAide = new System.Windows.Forms.ToolStripMenuItem();
            this.treeVariable = new System.Windows.Forms.TreeView();
            this.tabPageEdit = new System.Windows.Forms.TabPage();
            this.rtb1 = new System.Windows.Forms.RichTextBox();
            this.tabRtf = new System.Windows.Forms.TabControl();
            this.tabPagePreview = new System.Windows.Forms.TabPage();
            this.pSample = new System.Windows.Forms.Panel();
            this.cBoxSample = new System.Windows.Forms.ComboBox();
            this.lblSample = new System.Windows.Forms.Label();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.webPreview = new System.Windows.Forms.WebBrowser();
            this.lblSelection = new System.Windows.Forms.Label();
            this.lblFile = new System.Windows.Forms.Label();
            this.lblTaxYear = new System.Windows.Forms.Label();
            this.lblProduct = new System.Windows.Forms.Label();
            this.tabTree = new System.Windows.Forms.TabControl();
            this.tabPageSections = new System.Windows.Forms.TabPage();
            this.treeSection = new System.Windows.Forms.TreeView();
            this.tabPageVariables = new System.Windows.Forms.TabPage();
            this.pSearchVar = new System.Windows.Forms.Panel();
            this.btnVarNext = new System.Windows.Forms.Button();
            this.btnVarFind = new System.Windows.Forms.Button();
            this.txtSearchVar = new System.Windows.Forms.TextBox();
            this.lblSearchVar = new System.Windows.Forms.Label();
            this.status_msg = new System.Windows.Forms.Label();
            this.pInfo = new System.Windows.Forms.Panel();
            this.btnFind = new System.Windows.Forms.Button();
            this.textBoxFind = new System.Windows.Forms.TextBox();
            this.pTop = new System.Windows.Forms.Panel();
            this.btnAdvanced = new System.Windows.Forms.Button();
            this.splitSearch = new System.Windows.Forms.SplitContainer();
            this.splitText = new System.Windows.Forms.SplitContainer();
            this.pSelection = new System.Windows.Forms.Panel();
            this.pText = new System.Windows.Forms.Panel();
            this.treeSearch = new System.Windows.Forms.TreeView();
            this.pSearch = new System.Windows.Forms.Panel();
            this.btnSearchClose = new System.Windows.Forms.Button();
            this.lblSearch = new System.Windows.Forms.Label();
            this.menuStrip1.SuspendLayout();
            this.tabPageEdit.SuspendLayout();
            this.tabRtf.SuspendLayout();
            this.tabPagePreview.SuspendLayout();
            this.pSample.SuspendLayout();
            this.tabTree.SuspendLayout();
            this.tabPageSections.SuspendLayout();
            this.tabPageVariables.SuspendLayout();
            this.pSearchVar.SuspendLayout();
            this.pInfo.SuspendLayout();
            this.pTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitSearch)).BeginInit();
            this.splitSearch.Panel1.SuspendLayout();
            this.splitSearch.Panel2.SuspendLayout();
            this.splitSearch.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitText)).BeginInit();
            this.splitText.Panel1.SuspendLayout();
            this.splitText.Panel2.SuspendLayout();
            this.splitText.SuspendLayout();
            this.pSelection.SuspendLayout();
            this.pText.SuspendLayout();
            this.pSearch.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mFile,
            this.mProduit,
            this.mTaxYear,
            this.mSearch,
            this.mOptions,
            this.mAide});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1129, 33);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // mFile
            // 
            this.mFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mNewE,
            this.mNewF,
            this.toolStripSeparator3,
            this.mOpen,
            this.mTemplate,
            this.toolStripSeparator2,
            this.mSave,
            this.mSaveAs,
            this.toolStripSeparator1,
            this.mQuit});
            this.mFile.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.mFile.Name = "mFile";
            this.mFile.Size = new System.Drawing.Size(55, 29);
            this.mFile.Text = "File";
            // 
            // mNewE
            // 
            this.mNewE.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.mNewE.Name = "mNewE";
            this.mNewE.Size = new System.Drawing.Size(213, 30);
            this.mNewE.Text = "New E";
            this.mNewE.Click += new System.EventHandler(this.Menu_New_Click);
            // 
            // mNewF
            // 
            this.mNewF.Name = "mNewF";
            this.mNewF.Size = new System.Drawing.Size(213, 30);
            this.mNewF.Text = "New F";
            this.mNewF.Click += new System.EventHandler(this.Menu_New_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(210, 6);
            // 
            // mOpen
            // 
            this.mOpen.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.mOpen.Name = "mOpen";
            this.mOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control)));
            this.mOpen.Size = new System.Drawing.Size(213, 30);
            this.mOpen.Text = "Open";
            this.mOpen.Click += new System.EventHandler(this.Menu_Open_Click);
            // 
            // mTemplate
            // 
            this.mTemplate.Name = "mTemplate";
            this.mTemplate.Size = new System.Drawing.Size(213, 30);
            this.mTemplate.Text = "Templates";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(210, 6);
            // 
            // mSave
            // 
            this.mSave.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.mSave.Name = "mSave";
            this.mSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control)));
            this.mSave.Size = new System.Drawing.Size(213, 30);
            this.mSave.Text = "Save";
            this.mSave.Click += new System.EventHandler(this.Menu_Save_Click);
            // 
            // mSaveAs
            // 
            this.mSaveAs.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.mSaveAs.Name = "mSaveAs";
            this.mSaveAs.Size = new System.Drawing.Size(213, 30);
            this.mSaveAs.Text = "Save as...";
            this.mSaveAs.Click += new System.EventHandler(this.Menu_Save_As_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(210, 6);
            // 
            // mQuit
            // 
            this.mQuit.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.mQuit.Name = "mQuit";
            this.mQuit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Q | System.Windows.Forms.Keys.Control)));
            this.mQuit.Size = new System.Drawing.Size(213, 30);
            this.mQuit.Text = "Quit";
            this.mQuit.Click += new System.EventHandler(this.Menu_Quit_Click);
            // 
            // mProduit
            // 
            this.mProduit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mT1,
            this.mT2,
            this.mT3});
            this.mProduit.Font = new System.Drawing.Font("Segoe UI", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mProduit.Name = "mProduit";
            this.mProduit.Size = new System.Drawing.Size(84, 29);
            this.mProduit.Text = "Produit";
            // 
            // mT1
            // 
            this.mT1.Font = new System.Drawing.Font("Segoe UI", 10.8F);
            this.mT1.Name = "mT1";
            this.mT1.Size = new System.Drawing.Size(117, 30);
            this.mT1.Text = "T1";
            this.mT1.Click += new System.EventHandler(this.Menus_Product_Click);
            // 
            // mT2
            // 
            this.mT2.Font = new System.Drawing.Font("Segoe UI", 10.8F);
            this.mT2.Name = "mT2";
            this.mT2.Size = new System.Drawing.Size(117, 30);
            this.mT2.Text = "T2";
            this.mT2.Click += new System.EventHandler(this.Menus_Product_Click);
            // 
            // mT3
            // 
            this.mT3.Font = new System.Drawing.Font("Segoe UI", 10.8F);
            this.mT3.Name = "mT3";
            this.mT3.Size = new System.Drawing.Size(117, 30);
            this.mT3.Text = "T3";
            this.mT3.Click += new System.EventHandler(this.Menus_Product_Click);
            // 
            // mTaxYear
            // 
            this.mTaxYear.Font = new System.Drawing.Font("Segoe UI", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mTaxYear.Name = "mTaxYear";
            this.mTaxYear.Size = new System.Drawing.Size(181, 29);
            this.mTaxYear.Text = "Année d\'imposition";
            this.mTaxYear.CheckedChanged += new System.EventHandler(this.Menus_Taxyear_Click);
            // 
            // mSearch
            // 
            this.mSearch.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mFind,
            this.mSearchNext,
            this.mSearchPrevious,
            this.toolStripSeparator5,
            this.mReplace,
            this.toolStripSeparator4,
            this.mShowResult});
            this.mSearch.Name = "mSearch";
            this.mSearch.Size = new System.Drawing.Size(83, 29);
            this.mSearch.Text = "Search";
            // 
            // mFind
            // 
            this.mFind.Name = "mFind";
            this.mFind.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Control)));
            this.mFind.Size = new System.Drawing.Size(357, 30);
            this.mFind.Text = "Find";
            this.mFind.Click += new System.EventHandler(this.Menu_Search_Click);
            // 
            // mSearchNext
            // 
            this.mSearchNext.Name = "mSearchNext";
            this.mSearchNext.ShortcutKeyDisplayString = "";
            this.mSearchNext.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.mSearchNext.Size = new System.Drawing.Size(357, 30);
            this.mSearchNext.Text = "Recherche suivant";
            this.mSearchNext.Click += new System.EventHandler(this.Menu_Search_Next);
            // 
            // mSearchPrevious
            // 
            this.mSearchPrevious.Name = "mSearchPrevious";
            this.mSearchPrevious.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F3 | System.Windows.Forms.Keys.Shift)));
            this.mSearchPrevious.Size = new System.Drawing.Size(357, 30);
            this.mSearchPrevious.Text = "Recherche précédent";
            this.mSearchPrevious.Click += new System.EventHandler(this.Menu_Search_Previous);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(354, 6);
            // 
            // mReplace
            // 
            this.mReplace.Name = "mReplace";
            this.mReplace.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.H | System.Windows.Forms.Keys.Control)));
            this.mReplace.Size = new System.Drawing.Size(357, 30);
            this.mReplace.Text = "Replace";
            this.mReplace.Click += new System.EventHandler(this.Menu_Replace_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(354, 6);
            // 
            // mShowResult
            // 
            this.mShowResult.Name = "mShowResult";
            this.mShowResult.ShortcutKeys = System.Windows.Forms.Keys.F8;
            this.mShowResult.Size = new System.Drawing.Size(357, 30);
            this.mShowResult.Text = "Afficher les résultats";
            this.mShowResult.Click += new System.EventHandler(this.Menu_Gestion_Panel_Searching);
            // 
            // mOptions
            // 
            this.mOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mMode,
            this.mLangue,
            this.sep07,
            this.mPath,
            this.txtPath});
            this.mOptions.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.mOptions.Name = "mOptions";
            this.mOptions.Size = new System.Drawing.Size(92, 29);
            this.mOptions.Text = "Options";
            // 
            // mMode
            // 
            this.mMode.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mModeBas,
            this.mModeInt,
            this.mModeAdv});
            this.mMode.Name = "mMode";
            this.mMode.Size = new System.Drawing.Size(374, 30);
            this.mMode.Text = "Mode";
            // 
            // mModeBas
            // 
            this.mModeBas.Name = "mModeBas";
            this.mModeBas.Size = new System.Drawing.Size(211, 30);
            this.mModeBas.Text = "Basic";
            // 
            // mModeInt
            // 
            this.mModeInt.Name = "mModeInt";
            this.mModeInt.Size = new System.Drawing.Size(211, 30);
            this.mModeInt.Text = "Intermediaire";
            // 
            // mModeAdv
            // 
            this.mModeAdv.Name = "mModeAdv";
            this.mModeAdv.Size = new System.Drawing.Size(211, 30);
            this.mModeAdv.Text = "Advance";
            // 
            // mLangue
            // 
            this.mLangue.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.mLangue.Name = "mLangue";
            this.mLangue.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.L | System.Windows.Forms.Keys.Control)));
            this.mLangue.Size = new System.Drawing.Size(374, 30);
            this.mLangue.Text = "Swich to English";
            this.mLangue.Click += new System.EventHandler(this.Menu_Langue_Click);
            // 
            // sep07
            // 
            this.sep07.Name = "sep07";
            this.sep07.Size = new System.Drawing.Size(371, 6);
            // 
            // mPath
            // 
            this.mPath.Enabled = false;
            this.mPath.Font = new System.Drawing.Font("Segoe UI", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mPath.Name = "mPath";
            this.mPath.Size = new System.Drawing.Size(374, 30);
            this.mPath.Text = "Default Path";
            // 
            // txtPath
            // 
            this.txtPath.Font = new System.Drawing.Font("Segoe UI", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPath.ForeColor = System.Drawing.Color.DarkRed;
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(300, 27);
            this.txtPath.DoubleClick += new System.EventHandler(this.Default_Path_Changed);
            // 
            // mAide
            // 
            this.mAide.CheckOnClick = true;
            this.mAide.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.mAide.Name = "mAide";
            this.mAide.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.mAide.Size = new System.Drawing.Size(35, 29);
            this.mAide.Text = "?";
            this.mAide.Click += new System.EventHandler(this.Help_Click);
            // 
            // treeVariable
            // 
            this.treeVariable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeVariable.BackColor = System.Drawing.Color.AntiqueWhite;
            this.treeVariable.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeVariable.Location = new System.Drawing.Point(3, 25);
            this.treeVariable.Name = "treeVariable";
            this.treeVariable.Size = new System.Drawing.Size(321, 256);
            this.treeVariable.TabIndex = 1;
            this.treeVariable.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_BeforeSelect);
            this.treeVariable.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_BeforeSelect);
            this.treeVariable.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_BeforeSelect);
            this.treeVariable.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_BeforeSelect);
            this.treeVariable.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.Tree_Variable_Mouse_Click);
            // 
            // tabPageEdit
            // 
            this.tabPageEdit.Controls.Add(this.rtb1);
            this.tabPageEdit.Location = new System.Drawing.Point(4, 4);
            this.tabPageEdit.Name = "tabPageEdit";
            this.tabPageEdit.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageEdit.Size = new System.Drawing.Size(789, 284);
            this.tabPageEdit.TabIndex = 0;
            this.tabPageEdit.Text = "Edit mode";
            this.tabPageEdit.UseVisualStyleBackColor = true;
            // 
            // rtb1
            // 
            this.rtb1.AcceptsTab = true;
            this.rtb1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtb1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.rtb1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtb1.DetectUrls = false;
            this.rtb1.Location = new System.Drawing.Point(-2, 31);
            this.rtb1.Name = "rtb1";
            this.rtb1.ShowSelectionMargin = true;
            this.rtb1.Size = new System.Drawing.Size(788, 253);
            this.rtb1.TabIndex = 0;
            this.rtb1.Text = "";
            this.rtb1.TextChanged += new System.EventHandler(this.Edit_Mode_Text_Changed);
            this.rtb1.VisibleChanged += new System.EventHandler(this.rtb1_VisibleChanged);
            this.rtb1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Mouse_Move);
            // 
            // tabRtf
            // 
            this.tabRtf.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabRtf.Controls.Add(this.tabPageEdit);
            this.tabRtf.Controls.Add(this.tabPagePreview);
            this.tabRtf.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabRtf.Location = new System.Drawing.Point(0, 0);
            this.tabRtf.Name = "tabRtf";
            this.tabRtf.SelectedIndex = 0;
            this.tabRtf.Size = new System.Drawing.Size(797, 320);
            this.tabRtf.TabIndex = 2;
            // 
            // tabPagePreview
            // 
            this.tabPagePreview.Controls.Add(this.pSample);
            this.tabPagePreview.Controls.Add(this.webPreview);
            this.tabPagePreview.Location = new System.Drawing.Point(4, 4);
            this.tabPagePreview.Name = "tabPagePreview";
            this.tabPagePreview.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagePreview.Size = new System.Drawing.Size(789, 291);
            this.tabPagePreview.TabIndex = 1;
            this.tabPagePreview.Text = "Preview Client letter";
            this.tabPagePreview.UseVisualStyleBackColor = true;
            // 
            // pSample
            // 
            this.pSample.BackColor = System.Drawing.Color.Gainsboro;
            this.pSample.Controls.Add(this.cBoxSample);
            this.pSample.Controls.Add(this.lblSample);
            this.pSample.Controls.Add(this.btnPrevious);
            this.pSample.Controls.Add(this.btnNext);
            this.pSample.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pSample.Location = new System.Drawing.Point(3, 254);
            this.pSample.Name = "pSample";
            this.pSample.Size = new System.Drawing.Size(783, 34);
            this.pSample.TabIndex = 1;
            // 
            // cBoxSample
            // 
            this.cBoxSample.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cBoxSample.FormattingEnabled = true;
            this.cBoxSample.Location = new System.Drawing.Point(170, 3);
            this.cBoxSample.Name = "cBoxSample";
            this.cBoxSample.Size = new System.Drawing.Size(269, 31);
            this.cBoxSample.TabIndex = 20;
            this.cBoxSample.SelectedIndexChanged += new System.EventHandler(this.cBoxSample_SelectedIndexChanged);
            // 
            // lblSample
            // 
            this.lblSample.AutoSize = true;
            this.lblSample.Location = new System.Drawing.Point(6, 9);
            this.lblSample.Name = "lblSample";
            this.lblSample.Size = new System.Drawing.Size(112, 23);
            this.lblSample.TabIndex = 21;
            this.lblSample.Text = "Sample Input";
            // 
            // btnPrevious
            // 
            this.btnPrevious.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnPrevious.Location = new System.Drawing.Point(445, 3);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(159, 29);
            this.btnPrevious.TabIndex = 18;
            this.btnPrevious.Text = "Page Previous";
            this.btnPrevious.UseVisualStyleBackColor = true;
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnNext.Location = new System.Drawing.Point(615, 3);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(159, 29);
            this.btnNext.TabIndex = 19;
            this.btnNext.Text = "Page next";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // webPreview
            // 
            this.webPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webPreview.Location = new System.Drawing.Point(-9, 25);
            this.webPreview.Name = "webPreview";
            this.webPreview.Size = new System.Drawing.Size(799, 226);
            this.webPreview.TabIndex = 0;
            this.webPreview.VisibleChanged += new System.EventHandler(this.webPreview_VisibleChanged);
            // 
            // lblSelection
            // 
            this.lblSelection.AutoSize = true;
            this.lblSelection.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelection.ForeColor = System.Drawing.Color.White;
            this.lblSelection.Location = new System.Drawing.Point(3, 4);
            this.lblSelection.Name = "lblSelection";
            this.lblSelection.Size = new System.Drawing.Size(83, 23);
            this.lblSelection.TabIndex = 7;
            this.lblSelection.Text = "Selection";
            // 
            // lblFile
            // 
            this.lblFile.AutoSize = true;
            this.lblFile.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFile.ForeColor = System.Drawing.Color.White;
            this.lblFile.Location = new System.Drawing.Point(4, 3);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(38, 23);
            this.lblFile.TabIndex = 8;
            this.lblFile.Text = "File";
            // 
            // lblTaxYear
            // 
            this.lblTaxYear.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblTaxYear.AutoSize = true;
            this.lblTaxYear.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Bold);
            this.lblTaxYear.Location = new System.Drawing.Point(1060, 6);
            this.lblTaxYear.Name = "lblTaxYear";
            this.lblTaxYear.Size = new System.Drawing.Size(65, 30);
            this.lblTaxYear.TabIndex = 9;
            this.lblTaxYear.Text = "2023";
            // 
            // lblProduct
            // 
            this.lblProduct.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblProduct.AutoSize = true;
            this.lblProduct.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Bold);
            this.lblProduct.Location = new System.Drawing.Point(1015, 6);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(39, 30);
            this.lblProduct.TabIndex = 10;
            this.lblProduct.Text = "T1";
            // 
            // tabTree
            // 
            this.tabTree.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabTree.Controls.Add(this.tabPageSections);
            this.tabTree.Controls.Add(this.tabPageVariables);
            this.tabTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabTree.Location = new System.Drawing.Point(0, 0);
            this.tabTree.Name = "tabTree";
            this.tabTree.SelectedIndex = 0;
            this.tabTree.Size = new System.Drawing.Size(328, 320);
            this.tabTree.TabIndex = 11;
            this.tabTree.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabTree_Selecting);
            // 
            // tabPageSections
            // 
            this.tabPageSections.Controls.Add(this.treeSection);
            this.tabPageSections.Location = new System.Drawing.Point(4, 4);
            this.tabPageSections.Name = "tabPageSections";
            this.tabPageSections.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSections.Size = new System.Drawing.Size(320, 284);
            this.tabPageSections.TabIndex = 1;
            this.tabPageSections.Text = "Sections";
            this.tabPageSections.UseVisualStyleBackColor = true;
            // 
            // treeSection
            // 
            this.treeSection.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeSection.BackColor = System.Drawing.Color.AntiqueWhite;
            this.treeSection.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeSection.Location = new System.Drawing.Point(4, 31);
            this.treeSection.Name = "treeSection";
            this.treeSection.ShowNodeToolTips = true;
            this.treeSection.Size = new System.Drawing.Size(322, 250);
            this.treeSection.TabIndex = 0;
            this.treeSection.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.Tree_Section_After_Check);
            this.treeSection.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.Tree_Selection_Mouse_Click);
            // 
            // tabPageVariables
            // 
            this.tabPageVariables.Controls.Add(this.pSearchVar);
            this.tabPageVariables.Controls.Add(this.treeVariable);
            this.tabPageVariables.Location = new System.Drawing.Point(4, 4);
            this.tabPageVariables.Name = "tabPageVariables";
            this.tabPageVariables.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageVariables.Size = new System.Drawing.Size(320, 284);
            this.tabPageVariables.TabIndex = 0;
            this.tabPageVariables.Text = "Variables";
            this.tabPageVariables.UseVisualStyleBackColor = true;
            // 
            // pSearchVar
            // 
            this.pSearchVar.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pSearchVar.Controls.Add(this.btnVarNext);
            this.pSearchVar.Controls.Add(this.btnVarFind);
            this.pSearchVar.Controls.Add(this.txtSearchVar);
            this.pSearchVar.Controls.Add(this.lblSearchVar);
            this.pSearchVar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pSearchVar.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.pSearchVar.Location = new System.Drawing.Point(3, 213);
            this.pSearchVar.Name = "pSearchVar";
            this.pSearchVar.Size = new System.Drawing.Size(314, 68);
            this.pSearchVar.TabIndex = 1;
            // 
            // btnVarNext
            // 
            this.btnVarNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnVarNext.Location = new System.Drawing.Point(168, 36);
            this.btnVarNext.Name = "btnVarNext";
            this.btnVarNext.Size = new System.Drawing.Size(143, 23);
            this.btnVarNext.TabIndex = 2;
            this.btnVarNext.Text = "Suivant";
            this.btnVarNext.UseVisualStyleBackColor = true;
            this.btnVarNext.Click += new System.EventHandler(this.Button_Search_Var_Next_Click);
            // 
            // btnVarFind
            // 
            this.btnVarFind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnVarFind.Location = new System.Drawing.Point(168, 7);
            this.btnVarFind.Name = "btnVarFind";
            this.btnVarFind.Size = new System.Drawing.Size(143, 23);
            this.btnVarFind.TabIndex = 1;
            this.btnVarFind.Text = "Trouver";
            this.btnVarFind.UseVisualStyleBackColor = true;
            this.btnVarFind.Click += new System.EventHandler(this.Button_Search_Var_Find_All_Click);
            // 
            // txtSearchVar
            // 
            this.txtSearchVar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.txtSearchVar.Location = new System.Drawing.Point(5, 33);
            this.txtSearchVar.Name = "txtSearchVar";
            this.txtSearchVar.Size = new System.Drawing.Size(157, 25);
            this.txtSearchVar.TabIndex = 1;
            // 
            // lblSearchVar
            // 
            this.lblSearchVar.AutoSize = true;
            this.lblSearchVar.Location = new System.Drawing.Point(5, 6);
            this.lblSearchVar.Name = "lblSearchVar";
            this.lblSearchVar.Size = new System.Drawing.Size(117, 19);
            this.lblSearchVar.TabIndex = 1;
            this.lblSearchVar.Text = "Recheche variable";
            // 
            // status_msg
            // 
            this.status_msg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.status_msg.AutoSize = true;
            this.status_msg.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.status_msg.Location = new System.Drawing.Point(5, 7);
            this.status_msg.Name = "status_msg";
            this.status_msg.Size = new System.Drawing.Size(97, 20);
            this.status_msg.TabIndex = 14;
            this.status_msg.Text = "Message info";
            // 
            // pInfo
            // 
            this.pInfo.BackColor = System.Drawing.Color.Gainsboro;
            this.pInfo.Controls.Add(this.status_msg);
            this.pInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pInfo.Location = new System.Drawing.Point(0, 520);
            this.pInfo.Name = "pInfo";
            this.pInfo.Size = new System.Drawing.Size(1129, 31);
            this.pInfo.TabIndex = 18;
            // 
            // btnFind
            // 
            this.btnFind.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnFind.Location = new System.Drawing.Point(12, 6);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(151, 32);
            this.btnFind.TabIndex = 1;
            this.btnFind.Text = "Find";
            this.btnFind.UseVisualStyleBackColor = true;
            this.btnFind.Visible = false;
            this.btnFind.Click += new System.EventHandler(this.Find_btn_Click);
            // 
            // textBoxFind
            // 
            this.textBoxFind.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxFind.Location = new System.Drawing.Point(169, 8);
            this.textBoxFind.Name = "textBoxFind";
            this.textBoxFind.Size = new System.Drawing.Size(294, 30);
            this.textBoxFind.TabIndex = 19;
            this.textBoxFind.Visible = false;
            // 
            // pTop
            // 
            this.pTop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pTop.Controls.Add(this.btnAdvanced);
            this.pTop.Controls.Add(this.lblTaxYear);
            this.pTop.Controls.Add(this.textBoxFind);
            this.pTop.Controls.Add(this.lblProduct);
            this.pTop.Controls.Add(this.btnFind);
            this.pTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pTop.Location = new System.Drawing.Point(0, 33);
            this.pTop.Name = "pTop";
            this.pTop.Size = new System.Drawing.Size(1129, 44);
            this.pTop.TabIndex = 20;
            // 
            // btnAdvanced
            // 
            this.btnAdvanced.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnAdvanced.Location = new System.Drawing.Point(469, 6);
            this.btnAdvanced.Name = "btnAdvanced";
            this.btnAdvanced.Size = new System.Drawing.Size(230, 32);
            this.btnAdvanced.TabIndex = 20;
            this.btnAdvanced.Text = "Avancée";
            this.btnAdvanced.UseVisualStyleBackColor = true;
            this.btnAdvanced.Visible = false;
            this.btnAdvanced.Click += new System.EventHandler(this.Button_Advanced_Searching_Click);
            // 
            // splitSearch
            // 
            this.splitSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitSearch.Location = new System.Drawing.Point(0, 77);
            this.splitSearch.Name = "splitSearch";
            this.splitSearch.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitSearch.Panel1
            // 
            this.splitSearch.Panel1.Controls.Add(this.splitText);
            // 
            // splitSearch.Panel2
            // 
            this.splitSearch.Panel2.Controls.Add(this.treeSearch);
            this.splitSearch.Panel2.Controls.Add(this.pSearch);
            this.splitSearch.Size = new System.Drawing.Size(1129, 443);
            this.splitSearch.SplitterDistance = 320;
            this.splitSearch.TabIndex = 21;
            // 
            // splitText
            // 
            this.splitText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitText.Location = new System.Drawing.Point(0, 0);
            this.splitText.Name = "splitText";
            // 
            // splitText.Panel1
            // 
            this.splitText.Panel1.Controls.Add(this.pSelection);
            this.splitText.Panel1.Controls.Add(this.tabTree);
            // 
            // splitText.Panel2
            // 
            this.splitText.Panel2.Controls.Add(this.pText);
            this.splitText.Panel2.Controls.Add(this.tabRtf);
            this.splitText.Size = new System.Drawing.Size(1129, 320);
            this.splitText.SplitterDistance = 328;
            this.splitText.TabIndex = 0;
            // 
            // pSelection
            // 
            this.pSelection.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.pSelection.Controls.Add(this.lblSelection);
            this.pSelection.Dock = System.Windows.Forms.DockStyle.Top;
            this.pSelection.Location = new System.Drawing.Point(0, 0);
            this.pSelection.Name = "pSelection";
            this.pSelection.Size = new System.Drawing.Size(328, 29);
            this.pSelection.TabIndex = 22;
            // 
            // pText
            // 
            this.pText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.pText.Controls.Add(this.lblFile);
            this.pText.Dock = System.Windows.Forms.DockStyle.Top;
            this.pText.Location = new System.Drawing.Point(0, 0);
            this.pText.Name = "pText";
            this.pText.Size = new System.Drawing.Size(797, 29);
            this.pText.TabIndex = 22;
            // 
            // treeSearch
            // 
            this.treeSearch.BackColor = System.Drawing.Color.Linen;
            this.treeSearch.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeSearch.Location = new System.Drawing.Point(0, 28);
            this.treeSearch.Name = "treeSearch";
            this.treeSearch.Size = new System.Drawing.Size(1129, 91);
            this.treeSearch.TabIndex = 22;
            this.treeSearch.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeSearch_Node_Double_Click);
            // 
            // pSearch
            // 
            this.pSearch.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.pSearch.Controls.Add(this.btnSearchClose);
            this.pSearch.Controls.Add(this.lblSearch);
            this.pSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.pSearch.Location = new System.Drawing.Point(0, 0);
            this.pSearch.Name = "pSearch";
            this.pSearch.Size = new System.Drawing.Size(1129, 28);
            this.pSearch.TabIndex = 22;
            // 
            // btnSearchClose
            // 
            this.btnSearchClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnSearchClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSearchClose.ForeColor = System.Drawing.Color.White;
            this.btnSearchClose.Location = new System.Drawing.Point(1096, 0);
            this.btnSearchClose.Name = "btnSearchClose";
            this.btnSearchClose.Size = new System.Drawing.Size(33, 28);
            this.btnSearchClose.TabIndex = 1;
            this.btnSearchClose.Text = "X";
            this.btnSearchClose.UseVisualStyleBackColor = true;
            this.btnSearchClose.Click += new System.EventHandler(this.Button_Gestion_Panel_Searching);
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSearch.ForeColor = System.Drawing.Color.White;
            this.lblSearch.Location = new System.Drawing.Point(5, 4);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(104, 23);
            this.lblSearch.TabIndex = 23;
            this.lblSearch.Text = "Searching...";
            // 
            // DTClientLettre
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1129, 551);
            this.Controls.Add(this.splitSearch);
            this.Controls.Add(this.pTop);
            this.Controls.Add(this.pInfo);
            this.Controls.Add(this.menuStrip1);
            this.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "DTClientLettre";
            this.Text = " ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_Closing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tabPageEdit.ResumeLayout(false);
            this.tabRtf.ResumeLayout(false);
            this.tabPagePreview.ResumeLayout(false);
            this.pSample.ResumeLayout(false);
            this.pSample.PerformLayout();
            this.tabTree.ResumeLayout(false);
            this.tabPageSections.ResumeLayout(false);
            this.tabPageVariables.ResumeLayout(false);
            this.pSearchVar.ResumeLayout(false);
            this.pSearchVar.PerformLayout();
            this.pInfo.ResumeLayout(false);
            this.pInfo.PerformLayout();
            this.pTop.ResumeLayout(false);
            this.pTop.PerformLayout();
            this.splitSearch.Panel1.ResumeLayout(false);
            this.splitSearch.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitSearch)).EndInit();
            this.splitSearch.ResumeLayout(false);
            this.splitText.Panel1.ResumeLayout(false);
            this.splitText.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitText)).EndInit();
            this.splitText.ResumeLayout(false);
            this.pSelection.ResumeLayout(false);
            this.pSelection.PerformLayout();
            this.pText.ResumeLayout(false);
            this.pText.PerformLayout();
            this.pSearch.ResumeLayout(false);
            this.pSearch.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mFile;
        private System.Windows.Forms.TreeView treeVariable;
        private System.Windows.Forms.TabPage tabPageEdit;
        private System.Windows.Forms.TabControl tabRtf;
        private System.Windows.Forms.TabPage tabPagePreview;
        private System.Windows.Forms.Label lblSelection;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.ToolStripMenuItem mOptions;
        private System.Windows.Forms.ToolStripMenuItem mLangue;
        private System.Windows.Forms.ToolStripMenuItem mAide;
        private System.Windows.Forms.WebBrowser webPreview;
        private System.Windows.Forms.ToolStripMenuItem mNewE;
        private System.Windows.Forms.ToolStripMenuItem mOpen;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem mSave;
        private System.Windows.Forms.ToolStripMenuItem mSaveAs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mQuit;
        private System.Windows.Forms.Label lblTaxYear;
        private System.Windows.Forms.ToolStripMenuItem mProduit;
        private System.Windows.Forms.ToolStripMenuItem mT1;
        private System.Windows.Forms.ToolStripMenuItem mT2;
        private System.Windows.Forms.ToolStripMenuItem mT3;
        private System.Windows.Forms.ToolStripMenuItem mTaxYear;
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.TabControl tabTree;
        private System.Windows.Forms.TabPage tabPageSections;
        private System.Windows.Forms.TabPage tabPageVariables;
        private System.Windows.Forms.TreeView treeSection;
        private System.Windows.Forms.Label status_msg;
        private System.Windows.Forms.ToolStripMenuItem mTemplate;
        private System.Windows.Forms.ToolStripMenuItem mMode;
        public System.Windows.Forms.ToolStripMenuItem mModeBas;
        public System.Windows.Forms.ToolStripMenuItem mModeInt;
        public System.Windows.Forms.ToolStripMenuItem mModeAdv;
        private System.Windows.Forms.ToolStripMenuItem mSearch;
        private System.Windows.Forms.ToolStripMenuItem mFind;
        private System.Windows.Forms.ToolStripSeparator sep07;
        private System.Windows.Forms.ToolStripMenuItem mPath;
        private System.Windows.Forms.ToolStripTextBox txtPath;
        private System.Windows.Forms.Button btnPrevious;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.ComboBox cBoxSample;
        private System.Windows.Forms.Label lblSample;
        private System.Windows.Forms.Panel pSample;
        private System.Windows.Forms.Panel pInfo;
        private System.Windows.Forms.ToolStripMenuItem mShowResult;
        private System.Windows.Forms.Button btnFind;
        private System.Windows.Forms.TextBox textBoxFind;
        private System.Windows.Forms.ToolStripMenuItem mNewF;
        private System.Windows.Forms.Panel pTop;
        private System.Windows.Forms.SplitContainer splitSearch;
        private System.Windows.Forms.Panel pSearch;
        private System.Windows.Forms.Label lblSearch;
        private System.Windows.Forms.SplitContainer splitText;
        private System.Windows.Forms.Panel pText;
        private System.Windows.Forms.Panel pSelection;
        private System.Windows.Forms.Button btnSearchClose;
        public System.Windows.Forms.RichTextBox rtb1;
        public System.Windows.Forms.TreeView treeSearch;
        public System.Windows.Forms.Button btnAdvanced;
        private System.Windows.Forms.ToolStripMenuItem mReplace;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem mSearchNext;
        private System.Windows.Forms.ToolStripMenuItem mSearchPrevious;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.Panel pSearchVar;
        private System.Windows.Forms.Label lblSearchVar;
        private System.Windows.Forms.TextBox txtSearchVar;
        private System.Windows.Forms.Button btnVarNext;
        private System.Windows.Forms.Button btnVarFind;
    }
}
