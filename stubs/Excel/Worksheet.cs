// Stand-in for Excel (see Interop.cs): a worksheet's cells and the ranges that reach them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>One cell: its constant or formula, its own number format, comment and list.</summary>
    public class Cell
    {
        public object Value;
        public string Formula;
        public string NumberFormat;
        public string Comment;
        public string ListFormula;
    }

    public class WorksheetClass : Worksheet
    {
        public const int MaxRow = 1048576, MaxColumn = 16384;
        internal readonly WorkbookClass Book;
        internal readonly SortedDictionary<(int row, int col), Cell> CellMap = new SortedDictionary<(int row, int col), Cell>();
        internal readonly Dictionary<int, string> ColumnFormats = new Dictionary<int, string>();
        internal readonly Dictionary<int, double> ColumnWidths = new Dictionary<int, double>();
        internal readonly List<string> Merges = new List<string>();
        internal int SelectedRow = 1, FreezeRow;

        internal WorksheetClass(WorkbookClass book) { Book = book; }

        public string Name { get; set; }
        public Application Application => Book.App;
        public Range Cells => new RangeClass(this, 1, 1, MaxRow, MaxColumn, 'C');
        public Range Columns => new RangeClass(this, 1, 1, MaxRow, MaxColumn, 'K');
        public Range Rows => new RangeClass(this, 1, 1, MaxRow, MaxColumn, 'R');
        public Range Range => Cells;
        public void Select(object Replace = null) { Book.Active = this; }

        internal Cell Get(int row, int col, bool create)
        {
            if (!CellMap.TryGetValue((row, col), out Cell c) && create) { CellMap[(row, col)] = c = new Cell(); }
            return c;
        }

        internal string FormatOf(int row, int col)
        {
            Cell c = Get(row, col, false);
            if (c?.NumberFormat != null) { return c.NumberFormat; }
            return ColumnFormats.TryGetValue(col, out string f) ? f : "General";
        }

        /// <summary>
        /// What a cell gives back: a formula's result, a constant, or null for an empty cell.
        /// </summary>
        internal object ValueOf(int row, int col)
        {
            Cell c = Get(row, col, false);
            if (c == null) { return null; }
            return c.Formula != null ? new Formula(this, row).Evaluate(c.Formula) : c.Value;
        }

        /// <summary>
        /// Entering a value as Excel does: "=..." is a formula; text that reads as a number (or as
        /// a date in a date column, in the column's day/month order) becomes one, unless the cell
        /// is formatted as text ("@").
        /// </summary>
        internal void SetValue(int row, int col, object value)
        {
            if (value == null || value is string s0 && s0.Length == 0)
            {
                Cell old = Get(row, col, false);
                if (old != null) { old.Value = null; old.Formula = null; }
                return;
            }
            Cell c = Get(row, col, true);
            c.Formula = null;
            string fmt = FormatOf(row, col);
            if (value is string s)
            {
                if (s.StartsWith("=") && s.Length > 1) { c.Formula = s; c.Value = null; return; }
                if (fmt != "@")
                {
                    if (double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double d)) { c.Value = d; return; }
                    if (IsDateFormat(fmt) && TryDate(s, fmt, out DateTime dt)) { c.Value = dt; return; }
                }
                c.Value = s;
                return;
            }
            c.Value = value is IConvertible && !(value is bool) && !(value is DateTime) && !(value is char) ? Convert.ToDouble(value) : value;
        }

        internal static bool IsDateFormat(string fmt) => fmt != "General" && fmt.IndexOfAny(new[] { 'd', 'y' }) >= 0;

        private static bool TryDate(string s, string fmt, out DateTime dt)
        {
            bool monthFirst = fmt.IndexOf('m') < fmt.IndexOf('d');
            string[] p = s.Trim().Split('/', '-', '.');
            dt = DateTime.MinValue;
            if (p.Length < 2 || p.Length > 3) { return false; }
            if (!int.TryParse(p[monthFirst ? 1 : 0], out int day) || !int.TryParse(p[monthFirst ? 0 : 1], out int month)) { return false; }
            int year = DateTime.Today.Year;
            if (p.Length == 3 && !int.TryParse(p[2].Split(' ')[0], out year)) { return false; }
            if (month < 1 || month > 12 || day < 1 || year < 1 || day > DateTime.DaysInMonth(year, month)) { return false; }
            dt = new DateTime(year, month, day);
            return true;
        }

        /// <summary>Excel keeps date codes in lower case ("dd/MM" reads back "dd/mm").</summary>
        internal static string NormalizeFormat(string fmt) => IsDateFormat(fmt) && !fmt.Contains("\"") ? fmt.ToLowerInvariant() : fmt;

        internal static string ColumnName(int col)
        {
            string s = string.Empty;
            for (; col > 0; col = (col - 1) / 26) { s = (char)('A' + (col - 1) % 26) + s; }
            return s;
        }

        /// <summary>"B3" gives (3, 2); a bare column ("B") or row ("3") gives 0 for the other part.</summary>
        internal static (int row, int col) ParseCell(string a)
        {
            Match m = Regex.Match(a.Trim().Replace("$", ""), @"^([A-Za-z]*)(\d*)$");
            if (!m.Success) { throw new ArgumentException("Bad cell address: " + a); }
            int col = 0;
            foreach (char ch in m.Groups[1].Value.ToUpperInvariant()) { col = col * 26 + ch - 'A' + 1; }
            return (m.Groups[2].Value.Length > 0 ? int.Parse(m.Groups[2].Value) : 0, col);
        }
    }

    /// <summary>
    /// A rectangle of a sheet. Cells of a sheet are indexed [row, column]; its Columns and Rows by
    /// one number; its Range by an address ("A1:O1").
    /// </summary>
    public class RangeClass : Range
    {
        private readonly WorksheetClass ws;
        private readonly int r1, c1, r2, c2;
        private readonly char kind;

        internal RangeClass(WorksheetClass sheet, int row1, int col1, int row2, int col2, char k)
        {
            ws = sheet; r1 = row1; c1 = col1; r2 = row2; c2 = col2; kind = k;
        }

        private bool Single => r1 == r2 && c1 == c2;
        private bool WholeColumns => r1 == 1 && r2 == WorksheetClass.MaxRow;

        public dynamic this[object RowIndex, object ColumnIndex = null]
        {
            get { return At(RowIndex, ColumnIndex); }
            set { At(RowIndex, ColumnIndex).Value = value; }
        }

        private RangeClass At(object rowIndex, object colIndex)
        {
            if (rowIndex is string address)
            {
                string[] ends = address.Split(':');
                var a = WorksheetClass.ParseCell(ends[0]);
                var b = WorksheetClass.ParseCell(ends[ends.Length - 1]);
                return new RangeClass(ws, a.row == 0 ? 1 : a.row, a.col == 0 ? 1 : a.col,
                    b.row == 0 ? WorksheetClass.MaxRow : b.row, b.col == 0 ? WorksheetClass.MaxColumn : b.col, 'C');
            }
            int i = Convert.ToInt32(rowIndex);
            if (colIndex != null && !(colIndex is System.Reflection.Missing))
            {
                int row = r1 + i - 1, col = c1 + Convert.ToInt32(colIndex) - 1;
                return new RangeClass(ws, row, col, row, col, 'C');
            }
            if (kind == 'K') { return new RangeClass(ws, 1, c1 + i - 1, WorksheetClass.MaxRow, c1 + i - 1, 'K'); }
            if (kind == 'R') { return new RangeClass(ws, r1 + i - 1, c1, r1 + i - 1, WorksheetClass.MaxColumn, 'R'); }
            int width = c2 - c1 + 1;
            return new RangeClass(ws, r1 + (i - 1) / width, c1 + (i - 1) % width, r1 + (i - 1) / width, c1 + (i - 1) % width, 'C');
        }

        /// <summary>The cells of the rectangle that exist (whole rows and columns are not filled in).</summary>
        private IEnumerable<(int row, int col)> Existing() =>
            ws.CellMap.Keys.Where(k => k.row >= r1 && k.row <= r2 && k.col >= c1 && k.col <= c2).ToList();

        private IEnumerable<(int row, int col)> All()
        {
            if (WholeColumns || c2 == WorksheetClass.MaxColumn) { return Existing(); }
            return Enumerable.Range(r1, r2 - r1 + 1).SelectMany(r => Enumerable.Range(c1, c2 - c1 + 1).Select(c => (r, c)));
        }

        public dynamic Value
        {
            // For a range of more than one cell this gives only the value of its top-left cell,
            // unlike Excel, which gives a two-dimensional array of all the values.
            get { return ws.ValueOf(r1, c1); }
            set { foreach (var k in All()) { ws.SetValue(k.row, k.col, value); } }
        }

        public dynamic Formula
        {
            get { Cell c = ws.Get(r1, c1, false); return c?.Formula ?? Convert.ToString(c?.Value, CultureInfo.InvariantCulture) ?? string.Empty; }
            set { Value = value; }
        }

        public dynamic NumberFormat
        {
            get { return ws.FormatOf(r1, c1); }
            set
            {
                string fmt = WorksheetClass.NormalizeFormat((string)value);
                if (WholeColumns)
                {
                    for (int c = c1; c <= Math.Min(c2, WorksheetClass.MaxColumn); c++) { ws.ColumnFormats[c] = fmt; }
                    foreach (var k in Existing()) { ws.Get(k.row, k.col, true).NumberFormat = null; }
                    return;
                }
                foreach (var k in All()) { ws.Get(k.row, k.col, true).NumberFormat = fmt; }
            }
        }

        public int Row => r1;
        public int Column => c1;
        public Range Cells => this;
        public Range EntireColumn => new RangeClass(ws, 1, c1, WorksheetClass.MaxRow, c2, 'K');
        public Validation Validation => new ValidationClass(ws, All());

        public dynamic ColumnWidth
        {
            // When the range covers columns of different widths, this reads the width of its first
            // column, whereas Excel gives null.
            get { return ws.ColumnWidths.TryGetValue(c1, out double w) ? w : 8.43; }
            set { for (int c = c1; c <= c2 && c < WorksheetClass.MaxColumn; c++) { ws.ColumnWidths[c] = Convert.ToDouble(value); } }
        }

        // Looks of the cells: kept with the range, not written to the file.
        public dynamic HorizontalAlignment { get; set; }
        public dynamic VerticalAlignment { get; set; }
        public dynamic WrapText { get; set; }
        public Style Font { get; } = new Style();
        public Style Interior { get; } = new Style();
        public Style Borders { get; } = new Style();

        public void Merge()
        {
            // Only the address is recorded, so every cell in the range keeps its value, while
            // Excel's Merge keeps just the top-left value and clears the others.
            ws.Merges.Add(WorksheetClass.ColumnName(c1) + r1 + ":" + WorksheetClass.ColumnName(c2) + r2);
        }

        public void Select()
        {
            ws.Book.Active = ws;
            ws.SelectedRow = r1;
        }

        /// <summary>A cell holds one comment: adding a second fails, as in Excel.</summary>
        public dynamic AddComment(object Text = null)
        {
            Cell c = ws.Get(r1, c1, true);
            if (c.Comment != null) { throw new InvalidOperationException("The cell already has a comment."); }
            c.Comment = Convert.ToString(Text);
            return c.Comment;
        }

        /// <summary>
        /// The first cell whose text matches What (* and ? as wildcards), searched by rows or by
        /// columns, forward or backward; null when none matches.
        /// </summary>
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null, object SearchFormat = null)
        {
            // After, LookIn and LookAt are ignored here. The text must always match as a whole,
            // and the search does not begin after the After cell and wrap round as Excel's does.
            // Excel can also match part of a cell's text when LookAt is xlPart.
            var pattern = new Regex("^" + Regex.Escape(Convert.ToString(What)).Replace(@"\*", ".*").Replace(@"\?", ".") + "$",
                MatchCase is bool b && b ? RegexOptions.None : RegexOptions.IgnoreCase);
            bool byColumns = SearchOrder is XlSearchOrder o && o == XlSearchOrder.xlByColumns;
            var hits = Existing().Where(k =>
            {
                Cell c = ws.Get(k.row, k.col, false);
                string text = c.Formula ?? Convert.ToString(c.Value, CultureInfo.CurrentCulture);
                return !string.IsNullOrEmpty(text) && pattern.IsMatch(text);
            });
            var ordered = byColumns ? hits.OrderBy(k => k.col).ThenBy(k => k.row) : hits.OrderBy(k => k.row).ThenBy(k => k.col);
            var found = SearchDirection == XlSearchDirection.xlPrevious ? ordered.LastOrDefault() : ordered.FirstOrDefault();
            return found.row == 0 ? null : new RangeClass(ws, found.row, found.col, found.row, found.col, 'C');
        }
    }

    /// <summary>Font, Interior or Borders of a range: the values set are kept.</summary>
    public class Style
    {
        public dynamic Size { get; set; }
        public dynamic Color { get; set; }
        public dynamic LineStyle { get; set; }
    }

    /// <summary>A list of choices on cells (the list itself is kept on each cell).</summary>
    public class ValidationClass : Validation
    {
        private readonly WorksheetClass ws;
        private readonly List<(int row, int col)> cells;

        internal ValidationClass(WorksheetClass sheet, IEnumerable<(int row, int col)> range) { ws = sheet; cells = range.ToList(); }

        public bool IgnoreBlank { get; set; } = true;
        public bool InCellDropdown { get; set; } = true;

        public void Add(XlDVType Type, object AlertStyle = null, object Operator = null, object Formula1 = null, object Formula2 = null)
        {
            foreach (var k in cells)
            {
                Cell c = ws.Get(k.row, k.col, true);
                if (c.ListFormula != null) { throw new InvalidOperationException("The cell already has a validation."); }
                // Type, AlertStyle, Operator and Formula2 are ignored, and Formula1 is kept on
                // each cell as a list of choices, whereas Excel builds the kind of rule that Type
                // names.
                c.ListFormula = Convert.ToString(Formula1);
            }
        }

        public void Delete()
        {
            foreach (var k in cells) { Cell c = ws.Get(k.row, k.col, false); if (c != null) { c.ListFormula = null; } }
        }
    }
}
