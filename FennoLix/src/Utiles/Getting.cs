/*
 * Reads values out of DataGridView cells and strings, turning them into numbers, booleans, dates
 * and Const.TYPE values, and normalises typed dates in place. The numeric readers give zero for
 * null or unparseable input instead of throwing. Dates are stored in cells as dd-MM-yyyy text:
 * DD_MM_YYYY writes that form, and Get_Date, CurrentyearFromCell and Get_Date_Index read it back.
 * IsBadFormat ties cell validation together by calling Validations or DD_MM_YYYY and setting the
 * cell's ErrorText.
 */
using FennoLix.Clients;
using FennoLix.Forms;

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

namespace FennoLix.Utiles
{
    public static class Getting
    {
        /// <summary>
        /// An unset TrueValue defaults to boolean true. Equals(object, object) then gives false for
        /// a null Value and for a value of another type, such as the string "True".
        /// </summary>
        public static bool CheckboxFromCell(DataGridViewCheckBoxCell cell)
        {
            if (Equals(cell.TrueValue ?? true, cell.Value))
                return true;
            return false;
        }

        /// <summary>
        /// Maps a 1-based column number to one letter: 1 gives 'A' and 3 gives 'C'. Only 1 to 26
        /// land on A to Z.
        /// </summary>
        public static char CharFromExcelColumn(int columnNumber)
        {
            return (char)('A' + columnNumber - 1);
        }

        public static double DoubleFromCell(DataGridViewCell cell)
        {
            if (cell.Value != null)
                return DoubleFromString(cell.Value.ToString());
            return 0;
        }

        /// <summary>
        /// The invariant culture is tried first, so "1.5" is read with a dot decimal. The current
        /// culture is tried next, so "1,5" also gives 1.5 where the comma is the decimal separator.
        /// If both fail, TryParse has left result at 0.
        /// </summary>
        public static double DoubleFromString(string val)
        {
            if (val != null)
            {
                if (!double.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
                    double.TryParse(val, out result);
                return result;
            }
            return 0;
        }
        
        public static string StringFromDouble(double val)
        {
            try
            {
                return val.ToString("0.00", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return "0.00";
            }
        }
        
        public static int IntFromCell(DataGridViewCell cell)
        {
            if (cell.Value != null)
                return IntFromString(cell.Value.ToString()); 
            return 0;
        }
        /// <summary>
        /// This is an extension method. TryParse uses the current culture and integer style, so
        /// "12.5", "abc" and null all give 0.
        /// </summary>
        public static int IntFromString(this string val)
        {
            if (val != null)
            {
                int.TryParse(val, out int result);
                return result;
            }
            return 0;
        }
        /// <summary>
        /// Only exact dd-MM-yyyy text yields a year, e.g. "05-03-2021" gives 2021. Any other text,
        /// or an empty cell, gives 0.
        /// </summary>
        public static int CurrentyearFromCell(DataGridViewCell cell)
        {
            try
            {
                if (cell.Value != null && cell.Value.ToString() != string.Empty)
                {
                    DateTime dt = DateTime.ParseExact(cell.Value.ToString(), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    return dt.Year;
                }
            }
            catch(Exception) { }
            return 0;
        }
        /// <summary>
        /// Returns the index of the first row whose date is strictly later than the given one, or
        /// of the first row with an empty date, whichever comes first; it returns -1 if there is
        /// neither. With rows 10-01-2021, 15-03-2021 and an empty row, 01-02-2021 gives 1, and
        /// 15-03-2021 gives 2 because equal dates are passed over.
        /// </summary>
        public static int Get_Date_Index(DataGridView data,string date)
        {
            DateTime dt = Get_Date(date);
            for (int rowindex = 0; rowindex < data.Rows.Count; rowindex++)
            {
                if (Validations.IsCellEmpty(data.Rows[rowindex].Cells["date"]) == false)
                {
                    string curdate = data.Rows[rowindex].Cells["date"].Value.ToString();
                    DateTime curdt = Get_Date(curdate);
                    if (dt < curdt)
                    {
                        return rowindex;
                    }
                }
                else
                {
                    return rowindex;
                }
            }
            return -1;
        }
        public static string StringFromCell(DataGridViewCell cell)
        {
            if (cell.Value != null)
                return cell.Value.ToString();
            return string.Empty;

        }

        /// <summary>
        /// Parses with the current culture. If parsing fails, dt keeps DateTime's default of 1
        /// January of year 1, and the result is "01/01". The "/" is added by concatenation, so the
        /// culture's date separator cannot replace it.
        /// </summary>
        public static string Get_DDMM(string value)
        {
            try
            {
                if (value != null && value != string.Empty)
                {
                    DateTime dt = new DateTime();
                    DateTime.TryParse(value, out dt);
                    return string.Format("{0:dd}", dt) + "/" + string.Format("{0:MM}", dt);
                }
            }
            catch (Exception) { return string.Empty; }
            return string.Empty;
        }

        public static string Get_DDMMYYYY(string value)
        {
            try
            {
                if (value != null && value != string.Empty)
                {
                    DateTime dt = new DateTime();
                    DateTime.TryParse(value, out dt);
                    return string.Format("{0:dd}", dt) + "/" + string.Format("{0:MM}", dt) + "/" + string.Format("{0:yyyy}", dt);
                }
            }
            catch (Exception) { }
            return string.Empty;
        }

        public static string StringEmptyIfZero(double value, string format)
        {
            if (value == 0.0)
                return string.Empty;
            return value.ToString(format);
        }

        /// <summary>
        /// Takes the text between the end of the first opentag and the first clostag, then replaces
        /// the known character references. For "&lt;a&gt;x&amp;#38;y&lt;/a&gt;" with tags
        /// "&lt;a&gt;" and "&lt;/a&gt;", start is 3, end is 10, and the result is "x&amp;y". If
        /// Substring throws, the empty default is returned.
        /// </summary>
        public static string StringBetweenTags(string xml, string opentag, string clostag)
        {
            string value = string.Empty;
            try
            {
                int start = xml.IndexOf(opentag) + opentag.Length;
                int end = xml.IndexOf(clostag);

                value = Cleanup.ReplaceUnicodeChar(xml.Substring(start, end - start));
            }
            catch (Exception) { }
            return value;
        }

        /// <summary>
        /// On success the typed date is rewritten in the cell as dd-MM-yyyy and an empty string is
        /// returned. On failure an error message is returned, English when langue is "E" and French
        /// otherwise, and the cell is left as typed. A null value counts as success.
        /// </summary>
        public static string DD_MM_YYYY(DataGridViewCell cell, int taxyear, string langue)
        {
            string txt1 = "Wrong format : dd/mm/yyyy or dd/mm";
            string txt2 =  "Mauvais format : jj/mm/aaaa ou jj/mm";
            string txt3 = "Month > 12";
            string txt4 = "Mois > 12";
            string txt5 = "Days > ";
            string txt6 = "Jour > ";

            if (cell.Value != null)
            {
                // Separators are stripped, so only 8 digits (ddMMyyyy) or 4 digits (ddMM, with the
                // year from taxyear) are accepted. "5/3" becomes "53" and is rejected as a bad
                // format.
                string val = cell.Value.ToString().Replace("-", "").Replace("/", "").Replace("\\", "");
                int day, month;
                int year = 0;

                if (val.Length == 8)
                {
                    int.TryParse(val.Substring(0, 2), out day);
                    int.TryParse(val.Substring(2, 2), out month);
                    int.TryParse(val.Substring(4, 4), out year);
                }
                else if (val.Length == 4)
                {
                    int.TryParse(val.Substring(0, 2), out day);
                    int.TryParse(val.Substring(2, 2), out month);
                }
                else
                {
                    return langue == "E" ? txt1 : txt2;
                }

                int tmpday, tmpmonth;
                int curyear = year == 0 ? taxyear : year;

                // Day and month are swapped when only the second number can be a day: "03152021"
                // reads as day 15, month 3. If both are above 12, the month error is returned.
                if (day > 12)
                {
                    if (month > 12)
                        return langue == "E" ? txt3 : txt4;
                    tmpday = day;
                    tmpmonth = month;
                }
                else if (month > 12)
                {
                    tmpday = month;
                    tmpmonth = day;
                }
                else
                {
                    tmpday = day;
                    tmpmonth = month;
                }

                // Checks the day against the month's length, using the leap-year rule for
                // February. Month 0 and day 0 fall through to ParseExact below, which rejects
                // them.
                switch (tmpmonth)
                {
                    case 1:
                    case 3:
                    case 5:
                    case 7:
                    case 8:
                    case 10:
                    case 12:
                        if (tmpday > 31) return langue == "E" ? txt5 + "31" : txt6 + "31";
                        break;

                    case 4:
                    case 6:
                    case 9:
                    case 11:
                        if (tmpday > 30) return langue == "E" ? txt5 + "30" : txt6 + "30";
                        break;

                    case 2:
                        if (IsYearIsBissextile(curyear))
                        {
                            if (tmpday > 29) return langue == "E" ? txt5 + "29" : txt6 + "29";
                        }
                        else
                        {
                            if (tmpday > 28) return langue == "E" ? txt5 + "28" : txt6 + "28";
                        }
                        break;
                }

                string newday = tmpday < 10 ? "0" + tmpday : tmpday.ToString();
                string newmonth = tmpmonth < 10 ? "0" + tmpmonth : tmpmonth.ToString();

                val = newday + "-" + newmonth + "-" + curyear;
                try
                {
                    // Padding day and month to two digits above is what lets ParseExact with
                    // dd-MM-yyyy accept this string.
                    DateTime dt = DateTime.ParseExact(val, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    cell.Value = dt.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return langue == "E" ? txt1 : txt2;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// String form: returns dd-MM-yyyy text, or an empty string when no pattern matches. Four
        /// or five characters are taken as day and month, and taxyear is appended with the same
        /// separator: with 2021, "05/03" becomes "05/03/2021" and "0503" becomes "05032021".
        /// </summary>
        public static string DD_MM_YYYY(string date, int taxyear)
        {
            if (string.IsNullOrWhiteSpace(date)) 
                return string.Empty;

            string[] with_year = { "ddMMyyyy", "dd/MM/yyyy", "dd-MM-yyyy", "dd.MM.yyyy", "dMMyyyy", "d/M/yyyy", "d-M-yyyy", "d.M.yyyy" };
            string[] any_format = { "ddMMyyyy", "dd/MM/yyyy", "dd-MM-yyyy", "dd.MM.yyyy", "d/M/yyyy", "d-M-yyyy", "d.M.yyyy",
                                    "ddMM",  "dd/MM", "dd-MM", "dd.MM", "d/M", "d-M", "d.M" };
            
            string[] formats;
            if (date.Length == 4 || date.Length == 5)
            {
                int sep = date.IndexOfAny(new[] { '/', '-', '.' });
                date += (sep >= 0 ? date[sep].ToString() : string.Empty) + taxyear.ToString();
                formats = with_year;
            }
            else
            {
                // Input of any other length, such as "5/3" or "5/3/2021", is tried against every
                // listed pattern, including those with no year.
                formats = any_format;
            }
            DateTime parsed;
            if (!DateTime.TryParseExact(date, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                return string.Empty;

            return parsed.ToString("dd-MM-yyyy");
        }

        /// <summary>
        /// Keeps only the text before the first space, splits on "/" or "-", and pads the parts to
        /// 2, 2 and 4 digits in their given order: "5/3/2021 00:00:00" gives "05-03-2021". Fewer
        /// than three parts gives an empty string, and a non-numeric part becomes zeros.
        /// </summary>
        public static string Day_Mont_Year_From_Excel(string curdate)
        {
            if (curdate.Contains(" "))
                curdate = curdate.Remove(curdate.IndexOf(' ')).Trim();
                
            string[] dmy = curdate.Replace("-", "/").Split('/');
            try
            {
                return IntFromString(dmy[0]).ToString("D2") + "-" + IntFromString(dmy[1]).ToString("D2") + "-" + IntFromString(dmy[2]).ToString("D4");
            }
            catch (Exception) { }

            return string.Empty;
        }


        /// <summary>
        /// Returns the text from just after the first occurrence of info up to the next double
        /// quote: for xml id="42" and info id=", it returns 42. If there is no closing quote, the
        /// empty default is returned.
        /// </summary>
        public static string StringAfterLookfor(string xml, string info)
        {
            string value = string.Empty;

            try
            {
                int start = xml.IndexOf(info) + info.Length;
                int end = xml.IndexOf("\"", start);
                value = xml.Substring(start, end - start);
            }
            catch (Exception) { }
            return value;
        }
 
        /// <summary>
        /// Reads name1 from the given row and falls back to name2 when name1 is not a column. An
        /// empty name2 turns the fallback off, and a DBNull value gives an empty string.
        /// </summary>
        public static string StringFromDataTable(DataTable table, int index, string name1, string name2)
        {
            DataRow row = table.Rows[index];
            if (table.Columns.Contains(name1))
                return row[name1].ToString();
            if (name2 != string.Empty && table.Columns.Contains(name2))
                return row[name2].ToString();
            return string.Empty;
        }

        /// <summary>
        /// Reorders a 10-character dd-MM-yyyy value into MM/dd/yyyy, e.g. "05-03-2021" becomes
        /// "03/05/2021". Only the length is checked, not the separators.
        /// </summary>
        public static string Convert_Month_Day_Year_FromCell(DataGridViewCell cell)
        {
            if (cell.Value != null && cell.Value.ToString() != string.Empty)
            {
                string date = cell.Value.ToString().Trim();
                if (date.Length == 10)
                {
                    try
                    {
                        return date.Substring(3, 2) + "/" + date.Substring(0, 2) + "/" + date.Substring(6, 4);
                    }
                    catch (Exception) { }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Splits on "/" and returns month-day-year joined by dashes, zero-padding one-digit parts.
        /// "5/3/2021 00:00" gives "03-05-2021" because the year keeps only its first four
        /// characters.
        /// </summary>
        public static string Convert_Day_Month_Year_FromString(string date)
        {
            string newdate = string.Empty;
            if (date != string.Empty)
            {
                string[] dateparts = date.Split('/');
                if (dateparts.Length == 3)
                {
                    string month = dateparts[1].Length == 1 ? "0" + dateparts[1] : dateparts[1];
                    string day = dateparts[0].Length == 1 ? "0" + dateparts[0] : dateparts[0];
                    string year = dateparts[2].Substring(0, 4);
                    newdate = month + "-" + day + "-" + year;
                }
            }
            return newdate;
        }
        public static bool IsYearIsBissextile(int year)
        {
            if ((year % 4 == 0 && year % 100 != 0) || (year % 400 == 0))
                return true;
            return false;
        }
        /// <summary>
        /// Returns true when the cell's text fails the given format and puts the hint or message in
        /// ErrorText; ErrorText is cleared when the text passes or is empty. Validations.IsNumber
        /// and IsDDMM reformat valid values in place and blank invalid ones. A null value leaves
        /// ErrorText untouched, and a format not listed counts as good.
        /// </summary>
        public static bool IsBadFormat(DataGridViewCell cell, string format, int taxyear, string langue)
        {
            bool bad = false;
            string str = string.Empty;
            if (cell.Value != null)
            {
                if (cell.Value.ToString() != string.Empty)
                {
                    switch (format)
                    {
                        case "N2":
                            bad = Validations.IsNumber(cell, 2);
                            str = "Format : 0.00";
                            break;

                        case "N4":
                            bad = Validations.IsNumber(cell, 4);
                            str = "Format : 0.0000";
                            break;

                        case "dd/MM":
                            bad = Validations.IsDDMM(cell);
                            str = "Format : dd/MM";
                            break;

                        case "dd/MM/yyyy":
                            str = DD_MM_YYYY(cell, taxyear, langue);
                            bad = str == string.Empty ? false : true;
                            break;
                    }
                }
                cell.ErrorText = bad == true ? str : string.Empty;
            }
            return bad;
        }

        public static DateTime Get_Date(DataGridViewCell cell)
        {
            // A failed parse leaves dt at DateTime.MinValue, and a null cell value throws.
            DateTime.TryParseExact(cell.Value.ToString().Replace("/", "-"), "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt);
            return dt;
        }
        public static DateTime Get_Date(string newdate)
        {
            newdate = newdate.Replace("/", "-");
            DateTime.TryParseExact(newdate, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt);
            return dt;
        }

        /// <summary>
        /// Maps operation words, in English or French, to Const.TYPE by prefix after lower-casing
        /// and trimming. Order matters: any text starting with "o" becomes OPEN before the other
        /// tests run. Unmatched text gives ERROR, while blank text, a null cell or a null value
        /// gives EMPTY.
        /// </summary>
        public static Const.TYPE ConversionType(DataGridViewCell cell)
        {
            if (cell != null && cell.Value != null)
            {
                string task = cell.Value.ToString().ToLower().Trim();
                if (task.StartsWith("o")) return Const.TYPE.OPEN;
                if (task.StartsWith("buy") || task.StartsWith("ach")) return Const.TYPE.BUY;
                if (task.StartsWith("vent") || task.StartsWith("sel")) return Const.TYPE.SELL;
                if (task.StartsWith("fracti") || task.StartsWith("stock")) return Const.TYPE.SPLIT;
                if (task.StartsWith("consol") || task.StartsWith("reverse")) return Const.TYPE.REVERSE;
                if (task.StartsWith("tot")) return Const.TYPE.TOTAL;
                if (task.StartsWith("bal")) return Const.TYPE.BALANCE;
                if (task.StartsWith("clo") || task.StartsWith("ferm")) return Const.TYPE.CLOSING;
                if (task == string.Empty) return Const.TYPE.EMPTY;
                return Const.TYPE.ERROR;
            }
            return Const.TYPE.EMPTY;
        }

        /// <summary>
        /// Same mapping for a string, but with shorter prefixes: "frac", "cons" and "reve" accept
        /// text that the cell version requires to start with "fracti", "consol" or "reverse".
        /// </summary>
        public static Const.TYPE ConversionType(string type)
        {
            if (type != null)
            {
                type = type.ToLower().Trim();
                if (type.StartsWith("o")) return Const.TYPE.OPEN;
                if (type.StartsWith("buy") || type.StartsWith("ach")) return Const.TYPE.BUY;
                if (type.StartsWith("vent") || type.StartsWith("sel")) return Const.TYPE.SELL;
                if (type.StartsWith("frac") || type.StartsWith("stock")) return Const.TYPE.SPLIT;
                if (type.StartsWith("cons") || type.StartsWith("reve")) return Const.TYPE.REVERSE;
                if (type.StartsWith("tot")) return Const.TYPE.TOTAL;
                if (type.StartsWith("bal")) return Const.TYPE.BALANCE;
                if (type.StartsWith("clo") || type.StartsWith("ferm")) return Const.TYPE.CLOSING;
                if (type == string.Empty) return Const.TYPE.EMPTY;

                return Const.TYPE.ERROR;
            }
            return Const.TYPE.EMPTY;
        }
        /// <summary>
        /// Returns one Famille per CLIENT element of the family file found for f.client.id and
        /// f.requete.dtmax, or null when no file name or no text comes back. From the first
        /// "&lt;CLIENT" on, each "&lt;/CLIENT&gt;" becomes "|", and everything after the last "|"
        /// is dropped. So "&lt;CLIENT a&gt;&lt;/CLIENT&gt;&lt;CLIENT
        /// b&gt;&lt;/CLIENT&gt;&lt;/X&gt;" gives the segments "&lt;CLIENT a&gt;" and "&lt;CLIENT
        /// b&gt;".
        /// </summary>
        public static List<Famille> Get_Family_Members(MainForm f)
        {
            List<Famille> family_list;
            string familyfilename = f.export.GetFamilyFile(f.requete.dtmax, f.client.id);
            if (familyfilename != string.Empty)
            {
                string info = f.export.GetFamilyInfo(f.requete.dtmax, familyfilename);
                if (info != string.Empty)
                {
                    family_list = new List<Famille>();
                    int first = info.IndexOf("<CLIENT");
                    string members = info.Substring(first).Replace("</CLIENT>", "|");
                    foreach (string member in members.Remove(members.LastIndexOf('|')).Split('|'))
                    {
                        family_list.Add(new Famille(member));
                    }
                    return family_list;
                }
            }
            return null;
        }
    }
}
