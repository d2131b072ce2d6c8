namespace BralaRia.Forms
{
    partial class FOpen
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
            lblPro = new System.Windows.Forms.Label();
            lblTax = new System.Windows.Forms.Label();
            cboProduit = new System.Windows.Forms.ComboBox();
            cboTax = new System.Windows.Forms.ComboBox();
            btnOk = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // lblPro
            // 
            lblPro.AutoSize = true;
            lblPro.Location = new System.Drawing.Point(5, 10);
            lblPro.Name = "lblPro";
            lblPro.Size = new System.Drawing.Size(83, 25);
            lblPro.TabIndex = 0;
            lblPro.Text = "Produits";
            // 
            // lblTax
            // 
            lblTax.AutoSize = true;
            lblTax.Location = new System.Drawing.Point(5, 90);
            lblTax.Name = "lblTax";
            lblTax.Size = new System.Drawing.Size(92, 25);
            lblTax.TabIndex = 1;
            lblTax.Text = "Tax Year";
            // 
            // cboProduit
            // 
            cboProduit.FormattingEnabled = true;
            cboProduit.Items.AddRange(new object[] { "T1", "T2", "T3" });
            cboProduit.Location = new System.Drawing.Point(5, 40);
            cboProduit.Name = "cboProduit";
            cboProduit.Size = new System.Drawing.Size(192, 33);
            cboProduit.TabIndex = 2;
            // 
            // cboTax
            // 
            cboTax.FormattingEnabled = true;
            cboTax.Items.AddRange(new object[] { "2023", "2022" });
            cboTax.Location = new System.Drawing.Point(5, 120);
            cboTax.Name = "cboTax";
            cboTax.Size = new System.Drawing.Size(192, 33);
            cboTax.TabIndex = 3;
            // 
            // btnOk
            // 
            btnOk.Location = new System.Drawing.Point(222, 120);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(174, 33);
            btnOk.TabIndex = 4;
            btnOk.Text = "Open";
            btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOk.UseVisualStyleBackColor = true;
            // 
            // FOpen
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(407, 166);
            ControlBox = false;
            Controls.Add(btnOk);
            Controls.Add(cboTax);
            Controls.Add(cboProduit);
            Controls.Add(lblTax);
            Controls.Add(lblPro);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            Name = "FOpen";
            Text = " ";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label lblPro;
        private System.Windows.Forms.Label lblTax;
        private System.Windows.Forms.ComboBox cboProduit;
        private System.Windows.Forms.ComboBox cboTax;
        private System.Windows.Forms.Button btnOk;
    }
}
