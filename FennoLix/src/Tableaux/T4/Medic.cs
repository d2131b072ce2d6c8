/*
 * Holds one medical row as strings copied from a string array, with number and date kept apart for
 * sorting and isEmpty set when every field is "". SetRows writes a non-empty record into a grid
 * row, normalising the number and formatting the four amounts.
 */
using System.Windows.Forms;

using FennoLix.Utiles;

namespace FennoLix.Tableaux.T4
{
 internal class Medic
 {
  public string[] table;
  public bool isEmpty;
  public string number = string.Empty;
  public string date = string.Empty;
  /// <summary>
  /// line needs at least three elements for number and date, and SetRows reads ten; a null element
  /// counts as non-empty.
  /// </summary>
  public Medic(string[] line)
  {//	0: row est '#'	1: patient	2: date	3: do not export	4:service	5:description	6:fed_amount	7:que_amount	8:fed_result 9:que_result
   table = new string[line.Length];
   isEmpty = true;
   for (int i = 0; i < table.Length; i++)
   {
    table[i] = line[i];
    if (line[i] != string.Empty)
    {
     isEmpty = false;
    }
   }
   number = line[0];
   date = line[2];
  }
  public void SetRows(DataGridViewRow r)
  {
   // Empty records leave the grid row untouched.
   if (!isEmpty)
   {
    // The number goes through an int parse; amounts 6 to 9 are reparsed and shown as N2, and empty
    // fields stay blank.
    r.Cells[0].Value = table[0] != string.Empty ? Getting.IntFromString(table[0]).ToString() : string.Empty;
    r.Cells[1].Value = table[1];
    r.Cells[2].Value = table[2];
    r.Cells[3].Value = table[3];
    r.Cells[4].Value = table[4];
    r.Cells[5].Value = table[5];
    r.Cells[6].Value = table[6] != string.Empty ? Getting.DoubleFromString(table[6]).ToString("N2") : string.Empty;
    r.Cells[7].Value = table[7] != string.Empty ? Getting.DoubleFromString(table[7]).ToString("N2") : string.Empty;
    r.Cells[8].Value = table[8] != string.Empty ? Getting.DoubleFromString(table[8]).ToString("N2") : string.Empty;
    r.Cells[9].Value = table[9] != string.Empty ? Getting.DoubleFromString(table[9]).ToString("N2") : string.Empty;
   }
  }
 }
}
