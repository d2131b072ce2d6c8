/*
 * Copies a DataGridView into a list of string arrays, then compares two such snapshots to tell
 * whether the grid's contents changed; Set_Cell edits a snapshot in place.
 */
using FennoLix.Utiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FennoLix.Tableaux
{
    class Comparatif
    {
        /// <summary>
        /// Each row becomes an array sized to the column count, filled with cell text from
        /// Getting.StringFromCell.
        /// </summary>
        public List<string[]> Create_list(DataGridView data)
        {
            var list = new List<string[]>();
            for (int i = 0; i < data.Rows.Count; i++)
            {
                var row = data.Rows[i];
                string[] values = new string[data.Columns.Count];
                for (int j = 0; j < row.Cells.Count; j++)
                {
                    var cell = data.Rows[i].Cells[j];
                    values[j] = Getting.StringFromCell(cell);
                }
                list.Add(values);
            }
            return list;
        }

        /// <summary>
        /// Returns true when the snapshots differ: different row counts, any differing cell, or any
        /// exception, such as a current row shorter than the old one. Only the old row's length is
        /// walked, so extra cells in a current row are not compared.
        /// </summary>
        public bool Compare(List<string[]> oldlist, List<string[]> curlist)
        {
            if (oldlist.Count != curlist.Count)
                return true;
            try
            {
                for (int i = 0; i < oldlist.Count; i++)
                {
                    string[] oldvalue = oldlist[i];
                    string[] curvalue = curlist[i];
                    for (int j = 0; j < oldvalue.Length; j++)
                    {
                        if (oldvalue[j] != curvalue[j])
                            return true;
                    }
                }
            }
            catch (Exception)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// x selects the row and y the column.
        /// </summary>
        public void Set_Cell(List<string[]> liste, string value, int x, int y)
        {
            liste[x][y] = value;
        }
    }
}
