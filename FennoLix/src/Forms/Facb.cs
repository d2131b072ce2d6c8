/*
 * Shows a small dialog for entering a share name for table 2, either new or renamed. The
 * constructor stores the old name and wires OK and Cancel so ShowDialog returns the matching
 * DialogResult and Enter or Escape trigger them. It applies French or English captions from the
 * main form's language preference, fills the public text box with the old name and centres the
 * controls on the form width.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FennoLix.Forms
{
    public partial class Facb : Form
    {
        private readonly MainForm f1;
        private readonly int milieu;
        private readonly string name = string.Empty;

        /// <summary>
        /// An empty oldname puts the dialog in add mode; any other value gives the rename caption
        /// and pre-fills txtName, which the caller reads back after the dialog closes.
        /// </summary>
        public Facb(MainForm mainform, string oldname)
        {
            // name must be set before Language runs, since English and French pick the caption
            // from it.
            name = oldname;
            f1 = mainform;
            InitializeComponent();
            BtnOk.DialogResult = DialogResult.OK;
            BtnCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = BtnOk;
            CancelButton = BtnCancel;
            Language();
            txtName.Text = name;

            Resizing();
        }

        private void Language()
        {
            // Only the code "F" selects French; any other value falls back to English.
            if (f1.pref.program_langue == "F")
            {
                French();
            }
            else
            {
                English();
            }
            Resizing();
        }

        private void English()
        {
            if (name == string.Empty)
            {
                this.Text = "Add table 2 - Disposition of similar shares (ACB)";
            }
            else
            {
                this.Text = "Rename table 2 - Disposition of similar shares (ACB)";
            }

            lblEnter.Text = "Share name";
            // lblDetail is cleared, replacing its designer text, so it shows nothing until it is
            // assigned again.
            lblDetail.Text = "";

            lblEnter.Location = new Point(milieu - lblEnter.Width / 2, lblEnter.Location.Y);
            lblDetail.Location = new Point(milieu - lblDetail.Width / 2, lblDetail.Location.Y);
            // The OK button reads Add even in rename mode; only the window caption changes.
            BtnOk.Text = "Add";
            BtnCancel.Text = "Cancel";

        }

        private void French()
        {
            if (name == string.Empty)
            {
                this.Text = "Ajouter tableau 2 - Vente d'action identiques (PBR)";
            }
            else
            {
                this.Text = "Renommer tableau 2 - Vente d'action identiques (PBR)";
            }

            lblEnter.Text = "Nom de l'action";
            lblDetail.Text = "";

            lblEnter.Location = new Point(milieu - lblEnter.Width / 2, lblEnter.Location.Y);
            lblDetail.Location = new Point(milieu - lblDetail.Width / 2, lblDetail.Location.Y);
            BtnOk.Text = "Ajouter";
            BtnCancel.Text = "Annuler";
        }

        public void Resizing()
        {
            // The local midpoint comes from the current form width. For example, Width 500 gives
            // 250, so lblEnter (139 wide) moves to x 250 - 69 = 181 and txtName (460 wide) to 250
            // - 230 - 8 = 12, with integer division dropping halves.
            int milieu = this.Width / 2;

            lblEnter.Location = new Point(milieu - lblEnter.Width / 2, lblEnter.Location.Y);
            lblDetail.Location = new Point(milieu - lblDetail.Width / 2, lblDetail.Location.Y);
            txtName.Location = new Point(milieu - txtName.Width / 2 - 8, txtName.Location.Y);
        }
    }
}
