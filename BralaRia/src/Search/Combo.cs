using System.Collections.Generic;
using System.Windows.Forms;

namespace BralaRia.Search
{
    /// <summary> The term histories of the search window's combos (Global.LIST_FIND, LIST_REPLACE) </summary>
    public class Combo
    {
        /// <summary> Fills the combo with the history </summary>
        public void Combo_Set(ComboBox cbo, List<string> list)
        {
            cbo.Items.Clear();
            foreach (string s in list)
                cbo.Items.Add(s);
        }

        /// <summary> Copies the combo's terms back into the history </summary>
        public void Combo_Get(ComboBox cbo, List<string> list)
        {
            list.Clear();
            foreach (object o in cbo.Items)
                list.Add(o.ToString());
        }

        /// <summary> The typed term goes first in the combo, once, and is selected and returned in value </summary>
        public void Combo_Update(ComboBox cbo, ref string value)
        {
            string text = cbo.Text;
            if (text == string.Empty)
                return;
            cbo.Items.Remove(text);
            cbo.Items.Insert(0, text);
            cbo.SelectedIndex = 0;
            value = text;
        }

        /// <summary> The other tab's combo gets the same terms and selection </summary>
        public void Combo_Synchronisation(ComboBox from, ComboBox to)
        {
            to.Items.Clear();
            foreach (object o in from.Items)
                to.Items.Add(o);
            to.SelectedIndex = from.SelectedIndex;
        }
    }
}
