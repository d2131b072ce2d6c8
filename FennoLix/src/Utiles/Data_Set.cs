/*
 * Copies the rows of the data grid held by an S01, S02, S03 or S04 object into a new DataSet with
 * one table, one DataRow per grid row. Each method builds the columns first, then walks the grid
 * rows by index and copies each cell's Value under the column of the same name. Table_01 and
 * Table_03 take their column names from the object's colnames list, while Table_02 and Table_04
 * take them from the grid's own columns.
 */
using System.Data;
using System.Windows.Forms;
using FennoLix.Tableaux.T1;
using FennoLix.Tableaux.T2;
using FennoLix.Tableaux.T3;
using FennoLix.Tableaux.T4;

namespace FennoLix.Utiles
{
    public static class Data_Set
    {
        public static DataSet Table_01(S01 s)
        {
            // If the set is written with DataSet.WriteXml, the set name becomes the root element
            // and each row becomes a "row" element.
            DataSet ds = new DataSet("S01");
            DataTable table = new DataTable { TableName = "row" };
            // Columns are added by name only, so each one gets the default string type. A name in
            // colnames with no matching grid column makes the Cells[name] lookup below throw.
            foreach (string name in s.colnames)
                table.Columns.Add(name);

            for (int rowindex = 0; rowindex < s.data.RowCount; rowindex++)
            {
                DataGridViewRow src = s.data.Rows[rowindex];
                // IsNewRow marks the blank editing row a grid shows when users may add rows.
                // Copying it would add an empty record.
                if (src.IsNewRow) continue;
                DataRow row = table.NewRow();
                foreach (string name in s.colnames)
                    row[name] = src.Cells[name].Value;
                table.Rows.Add(row);
            }
            ds.Tables.Add(table);
            return ds;
        }
        public static DataSet Table_02(S02 s, string tablename)
        {
            DataSet ds = new DataSet("S02");
            // Here the caller picks the table name, so the row element name can vary while the set
            // name stays "S02".
            DataTable table = new DataTable { TableName = tablename };
            for (int colnum = 0; colnum < s.data.Columns.Count; colnum++)
                table.Columns.Add(s.data.Columns[colnum].Name);

            for (int rowindex = 0; rowindex < s.data.RowCount; rowindex++)
            {
                DataGridViewRow src = s.data.Rows[rowindex];
                if (src.IsNewRow) continue;
                DataRow row = table.NewRow();
                for (int colnum = 0; colnum < s.data.Columns.Count; colnum++)
                {
                    string name = s.data.Columns[colnum].Name;
                    row[name] = src.Cells[name].Value;
                }
                table.Rows.Add(row);
            }
            ds.Tables.Add(table);
            return ds;
        }
        public static DataSet Table_03(S03 s)
        {
            DataSet ds = new DataSet("S03");
            DataTable table = new DataTable { TableName = "row" };
            foreach (string name in s.colnames)
                table.Columns.Add(name);

            for (int rowindex = 0; rowindex < s.data.RowCount; rowindex++)
            {
                DataGridViewRow src = s.data.Rows[rowindex];
                if (src.IsNewRow) continue;
                DataRow row = table.NewRow();
                foreach (string name in s.colnames)
                {
                    // Only the row at the grid's last index gets an empty string in its "leap"
                    // column. Every other column and row copies the cell value.
                    if (rowindex == s.data.RowCount - 1)
                    {
                        if (name != "leap")
                        {
                            row[name] = src.Cells[name].Value;
                        }
                        else
                        {
                            row[name] = string.Empty;
                        }
                    }
                    else
                    {
                        row[name] = src.Cells[name].Value;
                    }
                }
                table.Rows.Add(row);
            }
            ds.Tables.Add(table);
            return ds;
        }

        public static DataSet Table_04(S04 s)
        {
            DataSet ds = new DataSet("S04");
            DataTable table = new DataTable { TableName = "row" };
            for (int colnum = 0; colnum < s.data.Columns.Count; colnum++)
                table.Columns.Add(s.data.Columns[colnum].Name);

            for (int rowindex = 0; rowindex < s.data.RowCount; rowindex++)
            {
                DataGridViewRow src = s.data.Rows[rowindex];
                if (src.IsNewRow) continue;
                DataRow row = table.NewRow();
                for (int colnum = 0; colnum < s.data.Columns.Count; colnum++)
                {
                    string name = s.data.Columns[colnum].Name;
                    row[name] = src.Cells[name].Value;
                }
                table.Rows.Add(row);
            }
            ds.Tables.Add(table);
            return ds;
        }
    }
}
