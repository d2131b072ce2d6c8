/*
 * Recomputes every data row of the grid in place, then fills the last row, the summary row, with
 * column sums. For each row before the last, it reads the year from the date cell and picks a
 * day-count label from s.response. It caps days held at that year's length and computes interest
 * as net amount × rate/100 × days / day count. Gain is proceeds minus interest minus net. Results
 * are written back as N2 text and accumulated for the summary row. The grid must hold at least one
 * row, since the last index is Count - 1.
 */
using System.Linq;
using System.Windows.Forms;

using FennoLix.Forms;
using FennoLix.Utiles;

namespace FennoLix.Tableaux.T3
{
 internal class S03_Calc
 {
  internal void S03(MainForm f1, S03 s)
  {
   // Only "E" gives English; any other language value gets the French label.
   string summary = f1.pref.program_langue == "E" ? "As per summary" : "Voir le sommaire";
   double totalint = 0;
   double totalgain = 0;
   double dtotal = 0;
   double aorg = 0;
   double profitp = 0;
   int days = 0; // days held
   // Stops before the last row, which is the summary row filled after the loop.
   for (int i = 0; i < s.data.Rows.Count - 1; i++)
   {// check is year is 0 or is leap year
    DataGridViewRow r = s.data.Rows[i];
    bool isleap = false;
    int year = 0;
    if (r.Cells[1].Value != null)
    {
     // The year is the text after the last '-', so "15-03-2021" gives 2021; an empty date cell
     // leaves 0 and selects response[0].
     year = Getting.IntFromString(r.Cells[1].Value.ToString().Split('-').Last());
    }
    if (year == 0)
    {
     r.Cells[9].Value = s.response[0];
    }
    else
    {
     if (Validations.IsLeapYear(year))
     {// 366
      r.Cells[9].Value = s.response[2];
      isleap = true;
     }
     else
     {// 365
      r.Cells[9].Value = s.response[1];
     }
    }
    double apaid = Getting.DoubleFromCell(r.Cells[4]);        // V
    double anet = Getting.DoubleFromCell(r.Cells[5]);         // W
    double pproceed = Getting.DoubleFromCell(r.Cells[6]);     // X

    // The rate is typed as a percent, so 5 becomes 0.05.
    double aintr = Getting.DoubleFromCell(r.Cells[7]) / 100;  // Y
    int jdetent = Getting.IntFromCell(r.Cells[8]);            // Z

    double cint = 0;        //Intérêts = Z128 *Y128 * AE128 /365
    // Caps days held at the year's length and writes the capped value back, so the grid shows the
    // days actually used.
    if (isleap)
    {
     if (jdetent > 366)
     {
      jdetent = 366; r.Cells[8].Value = jdetent;
     }
    }
    else
    {
     if (jdetent > 365)
     {
      jdetent = 365; r.Cells[8].Value = jdetent;
     }
    }
    // Interest is computed only when net, days and rate are all positive, otherwise it stays 0;
    // e.g. net 10000, rate 5%, 73 days, non-leap: 10000 × 0.05 × 73 / 365 = 100.
    if (anet > 0 && jdetent > 0 && aintr > 0)
    {
     cint = isleap ? anet * aintr * jdetent / 366 : anet * aintr * jdetent / 365; // interest eq
    }
    // Gain is computed even when interest is 0; with proceeds 10500, interest 100 and net 10000 it
    // is 400.
    double cgain = pproceed - cint - anet; //Gain = X128 - AF128 - W128 

    // Zero results are shown as a blank cell rather than 0.00.
    r.Cells[10].Value = cint != 0 ? cint.ToString("N2") : string.Empty;       // AF
    r.Cells[11].Value = cgain != 0 ? cgain.ToString("N2") : string.Empty;     // AG

    totalint += cint;
    totalgain += cgain;
    dtotal += apaid;
    aorg += anet;
    profitp += pproceed;

    days += jdetent;
   }
   int last_row = s.data.Rows.Count - 1;
   s.data.Rows[last_row].Cells["description"].Value = summary;
   // A last index of 0 means there are no data rows, so the summary row keeps only its description
   // and the method stops.
   if (last_row == 0)
   {
    s.data.Rows[last_row].Cells["date"].Value = string.Empty;
    s.data.Rows[last_row].Cells["facevalue"].Value = string.Empty;
    s.data.Rows[last_row].Cells["acb"].Value = string.Empty;
    s.data.Rows[last_row].Cells["proceed"].Value = string.Empty;
    s.data.Rows[last_row].Cells["effectivedate"].Value = string.Empty;
    s.data.Rows[last_row].Cells["dayshold"].Value = string.Empty;
    s.data.Rows[last_row].Cells["leap"].Value = string.Empty;
    s.data.Rows[last_row].Cells["interest"].Value = string.Empty;
    s.data.Rows[last_row].Cells["gains"].Value = string.Empty;
    return;
   }
   s.data.Rows[last_row].Cells["facevalue"].Value = (dtotal != 0) ? dtotal.ToString("N2") : string.Empty;   // somme (v)
   s.data.Rows[last_row].Cells["acb"].Value = (aorg != 0) ? aorg.ToString("N2") : string.Empty;              // somme (w)
   s.data.Rows[last_row].Cells["proceed"].Value = (profitp != 0) ? profitp.ToString("N2") : string.Empty;    // somme (x)
   s.data.Rows[last_row].Cells["dayshold"].Value = (days != 0) ? days.ToString("N0") : string.Empty;             // somme (z) Days
   // The leap column has no total and is always cleared.
   s.data.Rows[last_row].Cells["leap"].Value = string.Empty;         // somme (aa) effectiveLastDateHeld
   s.data.Rows[last_row].Cells["interest"].Value = (totalint != 0) ? totalint.ToString("N2") : string.Empty;  // somme (ab) totalInterest
   s.data.Rows[last_row].Cells["gains"].Value = (totalgain != 0) ? totalgain.ToString("N2") : string.Empty;    // somme (ac) totalGain
  }
 }
}
