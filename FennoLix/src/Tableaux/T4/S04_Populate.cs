/*
 * Loads rows read from a spreadsheet into the medical grid. The grid is cleared, then s.dependant
 * is rebuilt with every distinct beneficiary. Each line is then placed at the row index
 * Getting.Get_Date_Index gives for its date, or appended. Its client combo is set up from the
 * list, and the line's fields are copied. Input lines need at least seven elements.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using FennoLix.Forms;
using FennoLix.Utiles;

namespace FennoLix.Tableaux.T4
{
 public class S04_Populate
 {
  private readonly S04 s;
  private readonly S04_Fct fct;

  public S04_Populate(MainForm mainform, S04 s04)
  {
   s = s04;
   fct = new S04_Fct(mainform, s);
  }

  private void Reset()
  {
   s.data.Rows.Clear();
  }

  public void Populate_From_Excel(List<string[]> liste)
  {
   Reset();
   // 0: # | 1: Date | 2: Beneficiaire | 3: Dentiste | 4: Description | 5: Federal | 6: Provincial
   Combo_Client(liste);
   for (int j = 0; j < liste.Count; j++)
   {
    int rowToInsert = Find_Index(liste[j]);
    // No date, or an index past the end, means append; Rows.Add returns the new row's index.
    if (rowToInsert == -1 || rowToInsert >= s.data.Rows.Count)
    {
     rowToInsert = s.data.Rows.Add(new DataGridViewRow());
    }
    else
    {
     s.data.Rows.Insert(rowToInsert, new DataGridViewRow());
    }
    fct.Combo_Type(s.data, rowToInsert, s.dependant, "client");
    Set_Row(liste[j], s.data.Rows[rowToInsert]);
   }
  }

  private void Set_Row(string[] line, DataGridViewRow row)
  {
   row.Cells["date"].Value   = line[1].Replace("/", "-");
   // The client is set only when it is an item of the combo list, which holds the trimmed names.
   if (s.dependant.Exists(x => x == line[2].Trim()))
   {
    row.Cells["client"].Value = line[2].Trim(); // remove any space char
   }
   row.Cells["retailer"].Value    = line[3];
   row.Cells["description"].Value = line[4];
   row.Cells["fed_amount"].Value       = line[5];
   row.Cells["que_amount"].Value    = line[6];
  }
  private int Find_Index(string[] line)
  {
   // recuperer the date from the excel table
   string date = line[1].Replace("/", "-");
   if (date != string.Empty)
   {
    return Getting.Get_Date_Index(s.data, date);
   }
   return -1;
  }
  private void Combo_Client(List<string[]> liste)
  {
   s.dependant.Clear();
   // The leading "" lets a row have no client; names equal after trimming are added once.
   s.dependant.Add("");
   foreach (string[] line in liste)
   {
    string beneficiaire = line[2];
    if (s.dependant.FindIndex(x => x == beneficiaire.Trim()) == -1) //Trim() to remove space
    {
     s.dependant.Add(beneficiaire.Trim());
    }
   }
  }
 }
}
