/*
 * KeyPress handlers that limit what can be typed into numeric and date fields; setting Handled
 * discards the key.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace FennoLix.Utiles
{
    public static class Key_Evenement
    {
        public static void IsNumber_Keypress(object sender, KeyPressEventArgs e)
        {
            char sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar) && e.KeyChar != '.' && e.KeyChar != ',')
                e.Handled = true;
            // A typed '.' or ',' is swapped for the current culture's decimal separator, so a dot
            // typed under a comma culture becomes a comma.
            if (e.KeyChar == '.' || e.KeyChar == ',')
            {
                if (e.KeyChar != sep)
                    e.KeyChar = sep;
            }
        }
        public static void IsDate_Keypress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar) && e.KeyChar != '/' && e.KeyChar != '-')
                e.Handled = true;
        }
    }
}
