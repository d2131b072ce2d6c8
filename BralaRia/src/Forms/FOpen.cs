/*
 * Modal dialog with product and tax-year dropdowns; its Open button returns DialogResult.OK.
 */
using System.Windows.Forms;

namespace BralaRia.Forms
{
    public partial class FOpen : Form
    {
        public FOpen()
        {
            InitializeComponent();
        }
    }
}
