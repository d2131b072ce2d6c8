/*
 * Manages the rows of this table's grid and the shared position in s.current_row and
 * s.current_cel. Rows get a fixed layout of locked grey and editable white cells, and the grid
 * ends with a locked total row that Add_Row, SetLinenumbers and Data_Not_Empty keep out of their
 * work. Populate builds all data rows from string arrays and then appends the total row. Rem_Row
 * deletes the current row unless it is a total row, then renumbers and has S03_Calc recompute the
 * whole table.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using FennoLix.Forms;
using FennoLix.Utiles;
using FennoLix.Warnings;

namespace FennoLix.Tableaux.T3
{
 public class S03_Fct
 {
  private readonly MainForm f;
  private readonly S03 s;
  private readonly S03_Calc calcs;

  public S03_Fct(MainForm form1, S03 s03)
  {
   f = form1;
   s = s03;
   calcs = new S03_Calc();
  }
  /// <summary>
  /// A new row goes at the current row when inserting, otherwise just above the last row so the
  /// total row stays last; on an empty grid it is appended at index 0. i 1 to 3 picks s.types[0] to
  /// s.types[2]; any other value leaves the type empty.
  /// </summary>
  public void Add_Row(int i, bool isInsert)
  {
   int index = 0;
   if (s.data.Rows.Count == 0)
   {
    s.data.Rows.Add(new DataGridViewRow());
   }
   else
   {
    if (isInsert)
    {
     index = s.current_row;
    }
    else
    {
     index = s.data.Rows.Count - 1;
    }
    s.data.Rows.Insert(index, new DataGridViewRow());
   }
   // Cells 0, 3, 9, 10 and 11 (number, type, day-count label, interest, gain) are locked because
   // code fills them.
   SetRowWrite(s.data.Rows[index], new int[] { 0, 3, 9, 10, 11 }, Color.LightGray, Color.White);//0 +, 1, 2, 3 +, 4, 5, 6, 7, 8, 9 +, 10 +, 11 +
   switch (i)
   {//	INSERT COMBO
    case 1: s.data.Rows[index].Cells["type"].Value = s.types[0];
     break;
    case 2: s.data.Rows[index].Cells["type"].Value = s.types[1];
     break;
    case 3: s.data.Rows[index].Cells["type"].Value = s.types[2];
     break;
    default: s.data.Rows[index].Cells["type"].Value = string.Empty;
     break;
   }
   s.current_row = index;
   // Focus moves to cell 1, the date, of the new row.
   s.current_cel = 1;
   s.SetFocus();
   SetLinenumbers();
  }
  public void SetRowReadonly(DataGridViewRow row, Color backcolor, Color forecolor)//disable mouse over and click events for a DataGridViewRow
  {
   for (int i = 0; i < row.Cells.Count; i++)
   {
    row.Cells[i].ReadOnly = true;
    row.Cells[i].Style.BackColor = backcolor;
    row.Cells[i].Style.ForeColor = forecolor;
   }
  }
  /// <summary>
  /// Unlocks and whitens every cell first, then locks the listed indexes; the second loop must run
  /// last to override the first, and every index in exept must exist in the row.
  /// </summary>
  public void SetRowWrite(DataGridViewRow row, int[] exept, Color colreadonly, Color colwrite)//colreadonly : LightGray | colwrite : White
  {
   for (int i = 0; i < row.Cells.Count; i++)
   {
    row.Cells[i].ReadOnly = false;
    row.Cells[i].Style.BackColor = colwrite;
   }
   foreach (int item in exept)
   {
    row.Cells[item].ReadOnly = true;
    row.Cells[item].Style.BackColor = colreadonly;
   }
  }
  /// <summary>
  /// Appends a fully locked dark green row with "Total" in cell 3 and the language's label in cell
  /// 2.
  /// </summary>
  public void Add_Total()
  {
   s.data.Rows.Add(new DataGridViewRow());
   SetRowReadonly(s.data.Rows[s.data.Rows.Count - 1], Color.DarkGreen, Color.White);
   s.data.Rows[s.data.Rows.Count - 1].Cells[3].Value = "Total";
   // "F" gives the French label; any other language gets English.
   s.data.Rows[s.data.Rows.Count - 1].Cells[2].Value = f.pref.program_langue == "F" ? Const.T3_SUM_F : Const.T3_SUM_E;
  }
  public void Rem_Row()
  {
   if (Getting.ConversionType(s.data.Rows[s.current_row].Cells["type"]) != Const.TYPE.TOTAL)//impossible to remove a Total row
   {
    s.data.Rows.RemoveAt(s.current_row);
    SetLinenumbers();
    // After RemoveAt, current_row points at the row that moved into the removed position, and the
    // recalculation drops the removed row from the totals.
    Validations.IsRowEmpty(s.data.Rows[s.current_row], 0, 3);
    calcs.S03(f, s);
   }
   else Avertissement.W10_CannotRemoveTotal(f.pref.program_langue);
  }
  public void SetLinenumbers()
  {
   int n = 1;
   // Numbers rows from 1 and skips the last row, the total row.
   for (int i = 0; i < (s.data.Rows.Count - 1); i++)
   {
    s.data.Rows[i].Cells[0].Value = n.ToString();
    n++;
   }
  }
  public void Resizing()
  {
   // Centres the title horizontally in Panel2; panel width 800 and title width 200 give x = 300,
   // with y kept.
   int f_half = f.Split.Panel2.Size.Width / 2;
   int s_half = s.tabletitle.Width / 2;
   int y_title = s.tabletitle.Location.Y;
   s.tabletitle.Location = new Point(f_half - s_half, y_title);
  }
  public bool Data_Not_Empty()
  {
   for (int row = 0; row < (s.data.Rows.Count - 1); row++)
   {
    // Starts at column 1 because column 0 holds line numbers written by code; any non-null cell in
    // a data row counts as data.
    for (int col = 1; col < s.data.Columns.Count; col++)
    {
     if (s.data.Rows[row].Cells[col].Value != null)
     {
      return true;
     }
    }
   }
   return false;
  }
  public void Populate(List<string[]> liste)
  {
   s.data.Rows.Clear();
   // All rows are created and laid out before any value is written.
   for (int i = 0; i < liste.Count; i++)
   {
    s.data.Rows.Add(new DataGridViewRow());
    SetRowWrite(s.data.Rows[i], new int[] { 0, 3, 9, 10, 11 }, Color.LightGray, Color.White);//0 +, 1, 2, 3 +, 4, 5, 6, 7, 8, 9 +, 10 +, 11 +
   }
   for (int i = 0; i < liste.Count; i++)
   {
    List<string> fields = new List<string>(liste[i]);
    for (int j = 0; j < fields.Count; j++)
    {
     string value = fields[j];
     if (j == 1)// DATE
     {
      // Column 1 is converted as a date; an empty column 3 (type) defaults to s.types[1].
      s.data.Rows[i].Cells[j].Value = Getting.Convert_Day_Month_Year_FromString(value);
     }
     else if (j == 3)
     {
      s.data.Rows[i].Cells[j].Value = (value == null || value == string.Empty) ? s.types[1] : value;
     }
     else
     {
      s.data.Rows[i].Cells[j].Value = value;
     }
    }
   }
   // The total row is added after the data, then numbering and language texts are applied.
   Add_Total();
   SetLinenumbers();
   s.Language();
  }
 }
}
