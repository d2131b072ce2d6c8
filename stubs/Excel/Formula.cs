// Stand-in for Excel (see Interop.cs): works out the formulas a sheet holds. It knows numbers,
// "text", cell references and ranges (B3, E3:F3), + - * /, comparisons, and the functions
// SUM, PRODUCT, ROW, IF, OR and AND; anything else gives #VALUE!, as a bad formula does in Excel.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Recursive descent: Evaluate tokenizes the text after the leading =, then Compare, Sum,
    /// Product, Unary and Primary each take one precedence level, and cells read through the sheet
    /// may evaluate their own formulas, counted in depth.
    /// </summary>
    internal class Formula
    {
        private readonly WorksheetClass ws;
        private readonly int row;
        private List<string> tokens;
        private int pos;
        [ThreadStatic] private static int depth;

        internal Formula(WorksheetClass sheet, int cellRow) { ws = sheet; row = cellRow; }

        internal object Evaluate(string formula)
        {
            if (depth > 100) { return "#REF!"; }
            depth++;
            try
            {
                tokens = Regex.Matches(formula.Substring(1), @"\s*(""[^""]*""|\$?[A-Za-z]+\$?\d+|[A-Za-z]+|\d+(\.\d+)?|<>|<=|>=|[-+*/(),:=<>])")
                    .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
                pos = 0;
                object v = Compare();
                return pos == tokens.Count ? v : "#VALUE!";
            }
            catch (Exception) { return "#VALUE!"; }
            finally { depth--; }
        }

        private string Peek => pos < tokens.Count ? tokens[pos] : null;
        private string Next() => tokens[pos++];

        private object Compare()
        {
            object a = Sum();
            if (Peek == "=" || Peek == "<>" || Peek == "<" || Peek == ">" || Peek == "<=" || Peek == ">=")
            {
                string op = Next();
                object b = Sum();
                int c = a is string || b is string
                    ? string.Compare(Convert.ToString(a), Convert.ToString(b), StringComparison.OrdinalIgnoreCase)
                    : Num(a).CompareTo(Num(b));
                return op == "=" ? c == 0 : op == "<>" ? c != 0 : op == "<" ? c < 0 : op == ">" ? c > 0 : op == "<=" ? c <= 0 : c >= 0;
            }
            return a;
        }

        private object Sum()
        {
            object a = Product();
            while (Peek == "+" || Peek == "-") { a = Next() == "+" ? Num(a) + Num(Product()) : Num(a) - Num(Product()); }
            return a;
        }

        private object Product()
        {
            object a = Unary();
            while (Peek == "*" || Peek == "/")
            {
                string op = Next();
                double b = Num(Unary());
                // Division by zero ends as #VALUE! in this stub, where Excel gives #DIV/0!.
                if (op == "/" && b == 0) { throw new DivideByZeroException(); }
                a = op == "*" ? Num(a) * b : Num(a) / b;
            }
            return a;
        }

        private object Unary()
        {
            if (Peek != "-") { return Primary(); }
            Next();
            return -Num(Unary());
        }

        private object Primary()
        {
            string t = Next();
            if (t == "(") { object v = Compare(); Expect(")"); return v; }
            if (t.StartsWith("\"")) { return t.Trim('"'); }
            if (char.IsDigit(t[0])) { return double.Parse(t, CultureInfo.InvariantCulture); }
            if (Peek == "(" && Regex.IsMatch(t, "^[A-Za-z]+$")) { Next(); return Function(t.ToUpperInvariant()); }
            var a = WorksheetClass.ParseCell(t);
            if (Peek != ":") { return ws.ValueOf(a.row, a.col); }
            Next();
            var b = WorksheetClass.ParseCell(Next());
            var list = new List<object>();
            for (int r = a.row; r <= b.row; r++) { for (int c = a.col; c <= b.col; c++) { list.Add(ws.ValueOf(r, c)); } }
            return list;
        }

        private object Function(string name)
        {
            var args = new List<object>();
            while (Peek != ")") { args.Add(Compare()); if (Peek == ",") { Next(); } }
            Expect(")");
            // In SUM and PRODUCT, text and empty cells of a range are skipped.
            IEnumerable<double> numbers = args.SelectMany(x => x is List<object> l ? l.Where(v => v is double || v is DateTime || v is bool).Select(Num) : new[] { Num(x) });
            switch (name)
            {
                case "SUM": return numbers.Sum();
                case "PRODUCT": return numbers.Any() ? numbers.Aggregate(1.0, (p, n) => p * n) : 0.0;
                // ROW ignores any argument here and gives the formula's own row, while Excel gives
                // the row of a reference passed to it.
                case "ROW": return (double)row;
                case "IF": return Num(args[0]) != 0 ? args[1] : args.Count > 2 ? args[2] : false;
                case "OR": return args.Any(x => Num(x) != 0);
                case "AND": return args.All(x => Num(x) != 0);
            }
            // An unknown function name gives #VALUE! here, while Excel gives #NAME?.
            throw new NotSupportedException(name);
        }

        private void Expect(string t) { if (Next() != t) { throw new FormatException(t); } }

        private static double Num(object v)
        {
            switch (v)
            {
                case null: return 0;
                case double d: return d;
                case bool b: return b ? 1 : 0;
                case DateTime dt: return dt.ToOADate();
                case string s when s.Length == 0: return 0;
                case string s: return double.Parse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture);
            }
            throw new FormatException();
        }
    }
}
