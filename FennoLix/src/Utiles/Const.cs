/*
 * Holds shared constants: two language codes, an enum of entry kinds, the save-file filter, the
 * date format, the configuration paths, a digit-pattern regex and paired English and French
 * labels.
 */
using System;

namespace FennoLix.Utiles
{
    public static class Const
    {
        public const string ENG = "E";
        public const string FRA = "F";

        public enum TYPE
        {
            OPEN,
            CLOSING,
            BUY,
            SELL,
            TOTAL,
            BALANCE,
            EMPTY,
            ERROR,
            SPLIT,
            REVERSE,
            DEFAULT,
        }

        public const string FILTER = "dttk | *.dttk";
        public const string FORMAT = "dd-MM-yyyy";


        /// <summary>
        /// Config.xml sits in this folder under the machine-wide application data directory. The
        /// path ends with a backslash so the file name can be appended directly.
        /// </summary>
        public static string CONFIG_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Example Vendor\\Toolkit\\";
        public static string CONFIG = CONFIG_PATH + "Config.xml";
        /// <summary>
        /// Matches exactly nine digits in three groups of three, each group optionally separated by
        /// a hyphen, so both 123-456-789 and 123456789 match.
        /// </summary>
        public static string SIN = @"^(\d{3}-?\d{3}-?\d{3})$";

        /// <summary>
        /// Each label array holds the English text first and the French text second.
        /// </summary>
        public static string[] COPY = new string[] { "Copy (Ctrl + C)", "Copier (Ctrl + C)" };
        public static string[] PASTE = new string[] { "Paste (Ctrl + V)", "Coller (Ctrl + V)" };
        public static string[] DELETE = new string[] { "Delete (Delete)", "Supprimer (Delete)" };

        public static string[] BOND = new string[] { "Bond", "Obligation" };
        public static string[] BILL = new string[] { "Treasury bill", "Bons du Trésor" };
        public static string[] NOTE = new string[] { "Note", "Autre" };

        public static string[] YES = new string[] { "Yes", "Oui" };
        public static string[] NON = new string[] { "No", "Non" };


        public static string T1_SUM_E = "As per summary";
        public static string T1_SUM_F = "Voir le sommaire";

        public static string T3_SUM_E = "As per summary";
        public static string T3_SUM_F = "Voir le sommaire";
    }
}
