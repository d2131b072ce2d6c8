/*
 * Builds a plain-text summary of figures for export to DT Max and opens it as a text file.
 * GenerateRapport resets the shared rapport string and writes a client header. It then appends a
 * table 1 block from the last row of the s01 grid and a table 3 block from the last row of the s03
 * grid, each only when its checkbox on the import form is checked. ShowRapport writes rapport to a
 * per-client file in the working folder and opens it, so it must run after rapport has been built.
 */
using FennoLix.Forms;
using FennoLix.Utiles;
using System;
using System.IO;
using System.Windows.Forms;

namespace FennoLix.Gestion
{
    public class Rapports
    {
        /// <summary>
        /// Holds the text of the latest report; each GenerateRapport call overwrites it before
        /// ShowRapport reads it.
        /// </summary>
        public string rapport = string.Empty;

        public void GenerateRapport(MainForm f1)
        {
            string langue = f1.pref.program_langue;

            // Assignment rather than +=, so text from a previous call is discarded.
            rapport = "Export to DT Max / Export vers DT Max\n\n";
            rapport += "Client : " + f1.client.id + " - " + f1.client.last + ", " + f1.client.first + "\n\n";

            if (f1.fimport.chk01.Checked)
            {
                // Only the grid's last row is exported; an empty grid makes Rows.Count - 1 equal
                // -1 and the indexer throws.
                DataGridViewRow otherrow1 = f1.s01.data.Rows[f1.s01.data.Rows.Count - 1];

                // Like the table 3 description, a null description cell value exports as empty.
                string description1 = otherrow1.Cells["description"].Value?.ToString();
                // N4 and N2 format with the current culture, e.g. 1234.5 becomes 1,234.5000 or
                // 1,234.50 under an English culture.
                string shares1 = Getting.DoubleFromCell(otherrow1.Cells["shares"]).ToString("N4");
                // The date is fixed to 31/12 rather than read from the row.
                string date1 = "31/12";
                string proceed1 = Getting.DoubleFromCell(otherrow1.Cells["proc_ca"]).ToString("N2");
                string acb1 = Getting.DoubleFromCell(otherrow1.Cells["sell_ca"]).ToString("N2");
                string expenses1 = Getting.DoubleFromCell(otherrow1.Cells["exp_ca"]).ToString("N2");

                rapport += "Table 1 - Capital-Gains (option 3)\n";
                rapport += "----------------------------------\n";
                rapport += "Description : " + description1 + "\n";
                rapport += "#Shares     : " + shares1 + "\n";
                rapport += "Date        : " + date1 + "\n";
                rapport += "Proceed     : " + proceed1 + "\n";
                rapport += "ACB         : " + acb1 + "\n";
                rapport += "Expenses    : " + expenses1 + "\n\n";

            }

            if (f1.fimport.chk03.Checked)
            {
                DataGridViewRow obrow = f1.s03.data.Rows[f1.s03.data.Rows.Count - 1];

                string face_value = Getting.DoubleFromCell(obrow.Cells["facevalue"]).ToString("N2");
                // Days held are written as a plain integer without group separators.
                string dayshold = Getting.IntFromCell(obrow.Cells["dayshold"]).ToString();
                string proceed = Getting.DoubleFromCell(obrow.Cells["proceed"]).ToString("N2");
                string acb = Getting.DoubleFromCell(obrow.Cells["acb"]).ToString("N2");
                string gains = Getting.DoubleFromCell(obrow.Cells["gains"]).ToString("N2");
                string interest = Getting.DoubleFromCell(obrow.Cells["interest"]).ToString("N2");

                rapport += "Table 3 - Capital-Gains (option 5)\n";
                rapport += "----------------------------------\n";
                rapport += "Descript           : " + obrow.Cells["description"].Value?.ToString() + "\n";
                rapport += "Face-value         : " + face_value + "\n";
                rapport += "Date               : 31/12\n";
                rapport += "Nbr-days-Retention : " + dayshold + "\n";
                rapport += "Proceed            : " + proceed + "\n";
                rapport += "ACB                : " + acb + "\n";
                rapport += "Cap-GainOV         : " + gains + "\n\n";
                // The bond interest section is appended only when the formatted interest differs
                // from the text 0.00, so a zero amount formatted with a period adds no section.
                if (interest != string.Empty && interest != "0.00")
                {
                    rapport += "Bond interest\n";
                    rapport += "-------------\n";
                    // Only the description line depends on the language; the interest line is the
                    // same in both branches.
                    if (langue == "F")
                    {
                        rapport += "Description : Voir le sommaire\n";
                        rapport += "Interest    : " + interest + "\n";
                    }
                    else
                    {
                        rapport += "Description : As per summary\n";
                        rapport += "Interest    : " + interest + "\n";
                    }
                }
            }

            if (rapport != string.Empty)
            {
                ShowRapport(f1);
            }
        }

        public void ShowRapport(MainForm f1)
        {
            // Any exception from building the path, writing or opening the file is caught and
            // ignored, so the user gets neither the report nor a message.
            try
            {
                // The file name joins the working path, client id, last name, first name and tax
                // year with underscores, so each run for the same client and year overwrites one
                // file.
                string textfile = f1.pref.workingpath + "\\rapports_" + f1.client.id + "_" + f1.client.last + "_" + f1.client.first + "_" + f1.taxyear + ".txt";
                // Splitting on \n and using WriteAllLines writes each report line followed by the
                // platform's line terminator.
                File.WriteAllLines(textfile, rapport.Split('\n'));
                System.Diagnostics.Process.Start(textfile);
            }
            catch (Exception)
            {

            }
        }
    }
}
