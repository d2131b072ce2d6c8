/*
 * Builds an Excel workbook through Office Interop from the program's table grids, and reads such a
 * workbook back into those grids. For export, Open_Application starts Excel and creates the
 * workbook, Create_Worksheets fills the ws array, and each Create_T1 to Create_T4 call formats one
 * sheet chosen by index through the shared Ex_Formattage helper. Close_Application then quits
 * Excel. Import_Data starts its own Excel instance and sends each sheet to the matching grid
 * according to the sheet name's prefix. The app, wb, ws and isBorder fields carry state between
 * these calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FennoLix.Clients;
using FennoLix.Forms;
using FennoLix.Tableaux.T1;
using FennoLix.Tableaux.T2;
using FennoLix.Tableaux.T3;
using FennoLix.Tableaux.T4;

namespace FennoLix.Xls
{
    public class Feuille
    {
        readonly MainForm f;
        readonly Ex_Formules formules;
        readonly Ex_Formattage formatage;
        readonly Ex_Fonctions fct;
        /// <summary>
        /// Set only by Open_Application and passed to every formatting call, so it must be set
        /// before any Create_T method runs.
        /// </summary>
        bool isBorder = false;

        /// <summary>
        /// Shared by export, import, Caption and Close_Application; Import_Data overwrites it with
        /// a new instance.
        /// </summary>
        Microsoft.Office.Interop.Excel.Application app;
        Microsoft.Office.Interop.Excel.Workbook wb;
        /// <summary>
        /// Filled by Create_Worksheets; each Create_T method indexes it with ws_index, so that
        /// index must be below the length given there.
        /// </summary>
        Microsoft.Office.Interop.Excel.Worksheet[] ws;

        // Variables utiles
        int table_id;
        readonly string startCellSelection = "B3";
        /// <summary>
        /// Read once in the constructor, so later changes to the language preference do not reach
        /// the T2 default name.
        /// </summary>
        readonly string langue = string.Empty;

        public Feuille(MainForm mainform)
        {
            f = mainform;
            langue = mainform.pref.program_langue;
            formules = new Ex_Formules();
            formatage = new Ex_Formattage(f);
            fct = new Ex_Fonctions();
        }

        /// <summary>
        /// colTitle goes 1, 2, 3 across the title, header and line steps, and the comment step
        /// reuses the header's 2. T1 passes null types and responses, and a null closing to the
        /// footer.
        /// </summary>
        public void Create_T1(int ws_index, bool isEmptyTable)
        {
            table_id = 1;
            int colTitle = 0;

            DataGridView data = f.s01.data;
            string title = f.s01.tabletitle.Text;
            string share = "T1";
            string[] types = null;
            string[] response = null;

            formatage.Set_Title(ws[ws_index], data, ++colTitle, title, share, isBorder);
            formatage.Set_Header(ws[ws_index], data, ++colTitle, isBorder);
            if (f.pref.excel_show_comment) { formatage.Set_Comment(ws[ws_index], data, colTitle); }
            formatage.Set_Lines(ws[ws_index], data, ++colTitle, table_id, isEmptyTable, types, response, f.pref.emptylines, isBorder);
            formatage.Set_Footer(ws[ws_index], data, table_id, null);
            formatage.Set_Selection(ws[ws_index], startCellSelection);
        }

        public void Create_T2(int ws_index, bool isEmptyTable, int list_id)
        {
            table_id = 2;
            // Used only when list_id is -1 and a fresh S02 is built.
            string name = langue == "F" ? "Entrez le nom" : "Enter the name";
            int colTitle = 0;

            S02 s2;
            // -1 builds a new, empty S02. Any other value indexes f.table_2, which Import_Data
            // fills in step with comb_T02.
            if (list_id == -1)
            {
                s2 = new S02(f, name);
            }
            else
            {
                s2 = f.table_2[list_id];
            }

            DataGridView data = s2.data;
            string title = s2.tabletitle.Text;
            // Gives the same "T2 -" prefix that Import_Data strips from sheet names.
            string share = "T2 - " + s2.lblShare.Text;

            // One opening label, four response labels (achat, vente, split, reverse, in that
            // order) and one closing label, all in the current language.
            string[] types = new string[1];
            string[] response = new string[4];
            string[] closing = new string[1];

            // Reads the preference at call time rather than the langue field.
            if (f.pref.program_langue == "F")
            {
                types[0] = f.language.french.ouverture;

                response[0] = f.language.french.achat;
                response[1] = f.language.french.vente;
                response[2] = f.language.french.split;
                response[3] = f.language.french.reverse;

                closing[0] = f.language.french.fermeture;
            }
            else
            {
                types[0] = f.language.english.ouverture;

                response[0] = f.language.english.achat;
                response[1] = f.language.english.vente;
                response[2] = f.language.english.split;
                response[3] = f.language.english.reverse;

                closing[0] = f.language.english.fermeture;
            }

            formatage.Set_Title(ws[ws_index], data, ++colTitle, title, share, isBorder);
            formatage.Set_Header(ws[ws_index], data, ++colTitle, isBorder);
            if (f.pref.excel_show_comment) { formatage.Set_Comment(ws[ws_index], data, colTitle); }
            formatage.Set_Lines_T2(ws[ws_index], data, ++colTitle, table_id, isEmptyTable, types, response, f.pref.emptylines, isBorder);
            formatage.Set_Footer(ws[ws_index], data, table_id, closing);
            formatage.Set_Selection(ws[ws_index], startCellSelection);
        }

        public void Create_T3(int ws_index, bool isEmptyTable)
        {
            table_id = 3;
            int colTitle = 0;

            DataGridView data = f.s03.data;
            string title = f.s03.tabletitle.Text;
            string share = "T3";
            string[] types = f.s03.types;
            string[] response = f.s03.response;

            formatage.Set_Title(ws[ws_index], data, ++colTitle, title, share, isBorder);
            formatage.Set_Header(ws[ws_index], data, ++colTitle, isBorder);
            if (f.pref.excel_show_comment) { formatage.Set_Comment(ws[ws_index], data, colTitle); }
            formatage.Set_Lines(ws[ws_index], data, ++colTitle, table_id, isEmptyTable, types, response, f.pref.emptylines, isBorder);
            formatage.Set_Footer(ws[ws_index], data, table_id, null);
            formatage.Set_Selection(ws[ws_index], startCellSelection);

        }

        public void Create_T4(int ws_index, bool isEmptyTable)
        {
            table_id = 4;
            int colTitle = 0;

            DataGridView data = f.s04.data;
            string title = f.s04.tabletitle.Text;
            string share = "MEDICAL";

            formatage.Set_Title(ws[ws_index], data, ++colTitle, title, share, isBorder);
            formatage.Set_Header(ws[ws_index], data, ++colTitle, isBorder);
            // Column widths are set after the header and before comments and lines. T4 gets frozen
            // panes instead of a footer.
            formatage.Set_Width_S04(ws[ws_index], data);
            if (f.pref.excel_show_comment) { formatage.Set_Comment(ws[ws_index], data, colTitle); }
            formatage.Set_Lines_T4(ws[ws_index], data, ++colTitle, table_id, isEmptyTable, f.pref.emptylines, isBorder);
            formatage.Set_Freeze(ws[ws_index], 3);
            formatage.Set_Selection(ws[ws_index], startCellSelection);

        }

        /// <summary>
        /// Replaces every T2 table and the combo entries with the workbook's contents. On success
        /// the Excel instance stays open and visible.
        /// </summary>
        public void Import_Data(string path)
        {
            try
            {

                app = new Microsoft.Office.Interop.Excel.Application();

                Preferences();

                Microsoft.Office.Interop.Excel.Workbook wb = app.Workbooks.Open(path, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // The lists are cleared only after the workbook has opened, so an open failure
                // leaves them as they were.
                f.table_2.Clear();
                f.comb_T02.Items.Clear();

                // Excel collections are 1-based, so the loop runs from 1 to Count inclusive.
                for (int sheetid = 1; sheetid <= wb.Worksheets.Count; sheetid++)
                {
                    Microsoft.Office.Interop.Excel.Worksheet currentSheet = wb.Worksheets[sheetid];
                    int colUsed = fct.GetColumnsUsed(currentSheet);
                    int rowUsed = fct.GetRowsUsed(currentSheet);
                    List<string[]> data = new List<string[]>();

                    // Sheets whose names start with none of T1, T2 or T3 are ignored.
                    if (currentSheet.Name.StartsWith("T1"))
                    {
                        // A T1 sheet whose column count or formats differ from the grid is
                        // skipped, and s01 keeps its current rows.
                        if (IsSheetFormatEqualData(currentSheet))
                        {
                            // En T1, les lignes d'entetes vont de '3' à '-'.
                            for (int a = 3; a < rowUsed + 1; a++)
                            {
                                bool isEmpty = fct.IsRowEmpty(currentSheet, 1, a, colUsed);
                                if (!isEmpty)
                                {
                                    data.Add(fct.GetLineInformation(currentSheet, colUsed, a));
                                }
                            }

                            f.s01.Populate_From_Excel(data);
                        }
                    }
                    else if (currentSheet.Name.StartsWith("T2"))
                    {
                        // Example: "T2 - XYZ" becomes " XYZ" after Replace and "XYZ" after Trim.
                        string sharename = currentSheet.Name.Replace("T2 -", "").Trim();

                        // En T2, les lignes d'entetes vont de '3' à '-'.
                        for (int a = 3; a < rowUsed + 1; a++)
                        {
                            data.Add(fct.GetLineInformation(currentSheet, colUsed, a));
                        }

                        S02 s = new S02(f, sharename);
                        s.Populate_From_Excel(data);

                        // The table and its combo label are appended together, so combo position i
                        // matches f.table_2[i].
                        f.table_2.Add(s);
                        f.comb_T02.Items.Add(s.lblShare.Text);
                    }
                    else if (currentSheet.Name.StartsWith("T3"))
                    {
                        for (int a = 3; a < rowUsed + 1; a++)
                        {
                            bool isEmpty = fct.IsRowEmpty(currentSheet, 3, a, colUsed);
                            if (!isEmpty)
                            {
                                data.Add(fct.GetLineInformation(currentSheet, colUsed, a));
                            }
                        }

                        f.s03.Populate_From_Excel(data);
                    }
                }
            }
            catch (Exception)
            {
                // Quits Excel so no hidden instance is left behind, then rethrows the original
                // exception.
                app.Quit();
                throw;
            }
        }

        /// <summary>
        /// Must run before Create_Worksheets, which reads wb. The border flag is kept for the later
        /// Create_T calls.
        /// </summary>
        public void Open_Application(bool isborder)
        {
            app = new Microsoft.Office.Interop.Excel.Application();
            wb = app.Workbooks.Add();
            isBorder = isborder;
        }

        public void Close_Application()
        {
            app.Quit();
        }

        /// <summary>
        /// Turns off background error checking and alert dialogs, and shows the Excel window.
        /// </summary>
        public void Preferences()
        {
            app.ErrorCheckingOptions.BackgroundChecking = false;
            app.DisplayAlerts = false;
            app.Visible = true;
        }

        public void Caption(Client client)
        {
            // Trim drops a leading space, for example when client.first is empty.
            app.Caption = (client.first + " " + client.last + " " + f.pref.taxyear.ToString()).Trim();
        }

        /// <summary>
        /// A length of 0 gives an empty array and adds no sheets.
        /// </summary>
        public void Create_Worksheets(int length)
        {
            // Création des feuilles
            ws = new Microsoft.Office.Interop.Excel.Worksheet[length];
            for (int sheet = 0; sheet < length; sheet++)
            {
                // Slot 0 takes the workbook's existing first sheet instead of adding a new one.
                if (sheet == 0)
                {
                    ws[0] = wb.Sheets[1];
                }
                else
                {
                    ws[sheet] = wb.Worksheets.Add();
                }
            }
        }

        /// <summary>
        /// Permet de vérifier si le formattage d'une feuille est OK pour un type de tableau.
        /// </summary>
        private bool IsSheetFormatEqualData(Microsoft.Office.Interop.Excel.Worksheet ws)
        {
            // The check for T1 sheets compares the used column count and then each column's row-2
            // number format with a fresh S01 grid.
            bool isEqual = true;
            // Upper-casing and trimming let names such as " t1" match.
            string title = ws.Name.ToUpper().Trim();

            // Tableau 1
            if (title.StartsWith("T1"))
            {
                // A new S01 serves only as the reference for the expected columns and formats.
                S01 s01 = new S01(f);

                int columnsUsed = fct.GetColumnsUsed(ws);
                if (columnsUsed != s01.data.Columns.Count) { return false; }

                for (int i = 0; i < s01.data.Columns.Count; i++)
                {
                    string format_data = fct.GetNumberFormatValue(s01.data.Columns[i]);
                    // Reads the cell in column i+1, row 2, the row just above where Import_Data
                    // starts reading data.
                    Microsoft.Office.Interop.Excel.Range r = ws.Range[Utiles.Getting.CharFromExcelColumn(i + 1).ToString() + 2.ToString()];
                    string format_ws = r.NumberFormat;

                    // An exact string comparison: any format difference rejects the sheet.
                    if (format_data != format_ws) { return false; }
                }

            }
            else if (title.StartsWith("T2"))
            {
                S02 s02 = new S02(f, "temp");

                int columnsUsed = fct.GetColumnsUsed(ws);
                if (columnsUsed != s02.data.Columns.Count) { }

            }
            else if (title.StartsWith("T3"))
            {
                S03 s03 = new S03(f);

                int columnsUsed = fct.GetColumnsUsed(ws);
            }

            return isEqual;
        }
    }
}
