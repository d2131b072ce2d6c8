/*
 * Cell and row checks for DataGridView data. IsDDMM and IsNumber return true for invalid input,
 * blanking the cell, and reformat valid input in place. The two row-scanning methods compare a
 * row's "date1" with neighbouring rows, which must hold dd-MM-yyyy text or ParseExact throws.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace FennoLix.Utiles
{
    public  static class Validations
    {
        /// <summary>
        /// Dashes become slashes, and a slash is inserted after two characters when none is
        /// present, so "0503" and "05-03" both end as "05/03". A one-digit "5/3" fails the dd/MM
        /// pattern and is blanked. A null value counts as valid.
        /// </summary>
        public static bool IsDDMM(DataGridViewCell c)
        {
            if (c.Value != null)
            {
                try
                {
                    string str = c.Value.ToString().Replace("-", "/");
                    if (str.Length > 2 && str.Contains("/") == false)
                    {
                        str = str.Insert(2, "/");
                    }
                    DateTime dt = DateTime.ParseExact(str, "dd/MM", CultureInfo.InvariantCulture);
                    c.Value = dt.ToString("dd/MM");
                }
                catch (Exception)
                {
                    c.Value = string.Empty;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Parses with the current culture and rewrites the value in N format with the given
        /// decimals, e.g. "1234.5" with 2 becomes "1,234.50" under an English culture.
        /// </summary>
        public static bool IsNumber(DataGridViewCell cell, int decimalplaces)
        {
            if (cell.Value != null)
            {
                try
                {
                    double num = double.Parse(cell.Value.ToString());
                    cell.Value = num.ToString(@"N" + decimalplaces.ToString());
                }
                catch (Exception)
                {
                    cell.Value = string.Empty;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Text not in dd-MM-yyyy form throws from ParseExact, and an empty cell gives false.
        /// </summary>
        public static bool IsDateIsATaxyear(DataGridViewCell cell, int taxyear)
        {
            if (cell.Value != null && cell.Value.ToString() != string.Empty)
            {
                DateTime dt = DateTime.ParseExact(cell.Value.ToString(), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                if (dt.Year == taxyear)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Scans earlier rows from the nearest one upward, skips empty dates, and stores each
        /// inspected date in previousyear. A later date returns true, and a date in an earlier year
        /// or month returns false. A date in the same month with an equal or earlier day does not
        /// end the scan. Example: current 10-03-2021, with 05-03-2021 just above and 20-03-2021
        /// higher up, returns true.
        /// </summary>
        public static bool IsCurDateSmallerThenPreviousDate(DataGridView data,int rowindex, ref string previousyear)
        {
            DateTime dt = DateTime.ParseExact(data.Rows[rowindex].Cells["date1"].Value.ToString(), 
                                                "dd-MM-yyyy", 
                                                CultureInfo.InvariantCulture);

            int cur_day = dt.Day;
            int cur_mont = dt.Month;
            int cur_year = dt.Year;

            for (int inc = rowindex - 1; inc > -1; inc--)
            {
                DataGridViewCell c = data.Rows[inc].Cells["date1"];

                if (c.Value != null && c.Value.ToString() != string.Empty)
                {
                    DateTime dt2 = DateTime.ParseExact(c.Value.ToString(), 
                                                         "dd-MM-yyyy", 
                                                         CultureInfo.InvariantCulture);

                    previousyear = c.Value.ToString();

                    int day = dt2.Day;
                    int month = dt2.Month;
                    int year = dt2.Year;
   
                    if (cur_year > year) return false;
                    if (cur_year < year) return true;

                    if (cur_mont < month) return true;
                    if (cur_mont > month) return false;

                    if (cur_day < day) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Mirror of the previous check over later rows: an earlier date returns true, and one in a
        /// later year or month returns false. A same-month date with an equal or later day lets the
        /// scan go on, and nexyear receives each inspected date.
        /// </summary>
        public static bool IsCurDatehigherThanNextDate(DataGridView data, int rowindex, ref string nexyear)
        {
            DateTime dt = DateTime.ParseExact(data.Rows[rowindex].Cells["date1"].Value.ToString(),
                                               "dd-MM-yyyy",
                                               CultureInfo.InvariantCulture);

            int cur_day = dt.Day;
            int cur_mont = dt.Month;
            int cur_year = dt.Year;


            // The scan starts at rowindex itself, so the current row's own date is compared first;
            // being equal, it never ends the scan.
            for (int inc = rowindex; inc < data.Rows.Count; inc++)
            {
                DataGridViewCell c = data.Rows[inc].Cells["date1"];
                
                if (c.Value != null && c.Value.ToString() != string.Empty)
                {
                    DateTime dt1 = DateTime.ParseExact(c.Value.ToString(),
                                                        "dd-MM-yyyy",
                                                        CultureInfo.InvariantCulture);

                    nexyear = c.Value.ToString();

                    int day = dt1.Day;
                    int month = dt1.Month;
                    int year = dt1.Year;

                    if (cur_year > year) return true;
                    if (cur_year < year) return false;

                    if (cur_mont < month) return false;
                    if (cur_mont > month) return true;

                    if (cur_day > day) return true;
               }
            }
            return false;
        }
        /// <summary>
        /// A row is empty when every cell outside the two excluded indexes is null or empty text.
        /// Passing an index that no cell has excludes nothing.
        /// </summary>
        public static bool IsRowEmpty(DataGridViewRow r, int exception1, int exception2)
        {
            for (int a = 0; a < r.Cells.Count; a++)
            {
                if (a != exception1 && a != exception2)
                {
                    if (r.Cells[a].Value != null && r.Cells[a].Value.ToString() != string.Empty)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Non-numeric text parses to 0, which DateTime.IsLeapYear rejects with
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static bool IsLeapYear(string taxyear)
        {
            return DateTime.IsLeapYear(Getting.IntFromString(taxyear));
        }
        public static bool IsLeapYear(int year)
        {
            if ((year % 4 == 0 && year % 100 != 0) || (year % 400 == 0))
                return true;
            return false;
        }

        /// <summary>
        /// Text made only of whitespace counts as not empty.
        /// </summary>
        public static bool IsCellEmpty(DataGridViewCell cell)
        {
            if (cell.Value != null && cell.Value.ToString() != string.Empty)
                return false;
            return true;
        }
    }
}
