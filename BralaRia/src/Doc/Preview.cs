/*
 * Turns a letter written in the editor's letter language, plus one sample's field values, into a
 * list of standalone HTML pages. Read_Sample builds the field dictionary from a sample file.
 * Render then walks the letter line by line, tracking %IF nesting, the margins, the open paragraph
 * and the open page. Each text line goes through Render_Line, which HTML-encodes plain text and
 * turns tags, fields, %NL and images into markup. Condition is a small recursive-descent parser
 * used only to evaluate %IF lines against the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace BralaRia.Doc
{
    /// <summary>
    /// Renders a letter for a sample client into HTML pages, following the letter language the
    /// editor writes (Gestion/Menus, Keys, Colorer): "%*" comments are not printed; %TM %BM %LM
    /// %RM N set the margins in inches; %NP starts a page, %NL a line; %CP N (a conditional page
    /// break) needs the printed layout and is not applied; text lines flow into paragraphs that a
    /// blank line ends; &lt;B&gt; &lt;I&gt; &lt;U&gt; set bold, italic, underline; %123 prints
    /// the sample's field 123; {image path} shows the bitmap; %IF (condition) / %ELSE / %ENDIF
    /// lines keep or drop the lines between them.
    /// </summary>
    internal static class Preview
    {
        /// <summary>
        /// The whole pattern is one capturing group, so Regex.Split returns the matched pieces as
        /// well as the text between them.
        /// </summary>
        static readonly Regex INLINE = new Regex(@"(</?[BIUbiu]>|%NL|%\d+|\{image[^}]*\})");

        /// <summary> The sample's values: lines "%123=value", as the variable menus insert them </summary>
        public static Dictionary<string, string> Read_Sample(string text)
        {
            var values = new Dictionary<string, string>();
            foreach (string line in text.Replace("\r", "").Split('\n'))
            {
                // "%12 = yes" stores key "12" with value "yes". Lines that do not match are
                // ignored, and a repeated field number keeps its last value.
                var m = Regex.Match(line, @"^%(\d+)\s*=(.*)$");
                if (m.Success)
                    values[m.Groups[1].Value] = m.Groups[2].Value.Trim();
            }
            return values;
        }

        public static List<string> Render(string letter, Dictionary<string, string> values)
        {
            var pages = new List<string>();
            // Defaults in inches. The dictionary is never reset, so a margin set on one page
            // carries over to every later page.
            var margins = new Dictionary<string, string> { { "TM", ".75" }, { "BM", ".75" }, { "LM", "1.0" }, { "RM", "1.0" } };
            var page = new StringBuilder();
            var paragraph = new StringBuilder();
            // One entry per open %IF: whether the lines around it are printed, and its condition.
            var conditions = new Stack<bool[]>();
            // False while any enclosing %IF or %ELSE branch is being dropped.
            bool active = true;

            foreach (string raw in letter.Replace("\r", "").Split('\n'))
            {
                string line = raw;
                int comment = line.IndexOf("%*", StringComparison.Ordinal);
                if (comment > -1)
                {
                    // A line holding only a comment is skipped outright, so it does not count as a
                    // blank line and does not end a paragraph.
                    if (line.Substring(0, comment).Trim() == string.Empty)
                        continue;
                    line = line.Substring(0, comment);
                }
                string t = line.Trim();
                // The %IF, %ELSE and %ENDIF checks come before the active test, so they are still
                // seen inside dropped branches and the nesting stays balanced.
                if (t.StartsWith("%IF"))
                {
                    // The condition is everything after "%IF", e.g. " (%12 = yes)".
                    bool test = Condition.Eval(t.Substring(3), values);
                    conditions.Push(new[] { active, test });
                    // A nested %IF inside a dropped branch stays dropped whatever its own test
                    // gives.
                    active = active && test;
                    continue;
                }
                if (t.StartsWith("%ELSE"))
                {
                    if (conditions.Count > 0)
                        active = conditions.Peek()[0] && !conditions.Peek()[1];
                    continue;
                }
                if (t.StartsWith("%ENDIF"))
                {
                    if (conditions.Count > 0)
                        active = conditions.Pop()[0];
                    continue;
                }
                // Dropped lines include margin commands and %NP, so neither takes effect inside a
                // false branch.
                if (!active || t.StartsWith("%CP"))
                    continue;
                var margin = Regex.Match(t, @"^%(TM|BM|LM|RM)\s+(\S+)");
                if (margin.Success)
                {
                    // Kept as text; Inches checks it only when the page is built.
                    margins[margin.Groups[1].Value] = margin.Groups[2].Value;
                    continue;
                }
                if (t == string.Empty || t.StartsWith("%NP"))
                {
                    End_Paragraph(page, paragraph);
                    if (t.StartsWith("%NP"))
                    {
                        // The page uses the margins as they stand when it closes, so the last
                        // margin command before %NP applies to the whole page.
                        pages.Add(Page(page, margins, pages.Count + 1));
                        page.Clear();
                    }
                    continue;
                }
                // Lines of a paragraph are joined with spaces; End_Paragraph trims the trailing
                // one.
                paragraph.Append(Render_Line(t, values)).Append(' ');
            }
            End_Paragraph(page, paragraph);
            // An empty letter still yields one page, and a final %NP does not add an empty extra
            // page.
            if (page.Length > 0 || pages.Count == 0)
                pages.Add(Page(page, margins, pages.Count + 1));
            return pages;
        }

        static void End_Paragraph(StringBuilder page, StringBuilder paragraph)
        {
            if (paragraph.Length > 0)
                page.Append("<p>").Append(paragraph.ToString().Trim()).Append("</p>\n");
            paragraph.Clear();
        }

        static string Page(StringBuilder body, Dictionary<string, string> m, int number)
        {
            // CSS padding order is top, right, bottom, left. The body is inserted as is because
            // Render_Line has already encoded its text.
            return "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"><title>" + number + "</title></head>\n" +
                "<body style=\"background:#ddd\"><div style=\"background:#fff;width:8.5in;min-height:11in;box-sizing:border-box;font:12pt serif;padding:" +
                Inches(m["TM"]) + " " + Inches(m["RM"]) + " " + Inches(m["BM"]) + " " + Inches(m["LM"]) + "\">\n" + body + "</div></body></html>\n";
        }

        static string Inches(string n)
        {
            // ".75" gives "0.75in"; text that does not parse falls back to "1in".
            return (decimal.TryParse(n, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d) ? d : 1m).ToString(CultureInfo.InvariantCulture) + "in";
        }

        static string Render_Line(string line, Dictionary<string, string> values)
        {
            var sb = new StringBuilder();
            // For example, "Dear <B>%12</B>" splits into "Dear ", "<B>", "", "%12", "", "</B>",
            // "".
            string[] parts = INLINE.Split(line);
            for (int i = 0; i < parts.Length; i++)
            {
                string p = parts[i];
                // Split puts the matched pieces at the odd places.
                if (i % 2 == 0)
                    sb.Append(WebUtility.HtmlEncode(p));
                else if (p.StartsWith("<"))
                    sb.Append(p.ToLowerInvariant());
                else if (p == "%NL")
                    sb.Append("<br>");
                else if (p.StartsWith("%"))
                    sb.Append(WebUtility.HtmlEncode(values.TryGetValue(p.Substring(1), out string v) ? v : string.Empty));
                else
                    sb.Append("<img src=\"").Append(WebUtility.HtmlEncode(p.Substring(6, p.Length - 7).Trim())).Append("\">");
            }
            return sb.ToString();
        }

        /// <summary>
        /// A %IF condition: fields %123, numbers and words, + - * / ( ), the comparisons = != &lt;
        /// &gt; &lt;= &gt;= and %AND, %OR. Numbers compare as numbers, words ignoring case; a
        /// field the sample lacks is empty. A condition that cannot be read is false.
        /// </summary>
        class Condition
        {
            static readonly Regex TOKEN = new Regex(@"%AND|%OR|%\d+|<=|>=|!=|[-+*/()=<>]|[^\s()=<>!+*/-]+");
            readonly List<string> tokens = new List<string>();
            readonly Dictionary<string, string> values;
            int pos;

            Condition(string text, Dictionary<string, string> values)
            {
                this.values = values;
                foreach (Match m in TOKEN.Matches(text))
                    tokens.Add(m.Value);
            }

            /// <summary>
            /// Precedence runs from %OR, the loosest, through %AND, one comparison, + and -, down
            /// to * and /.
            /// </summary>
            public static bool Eval(string text, Dictionary<string, string> values)
            {
                var c = new Condition(text, values);
                try
                {
                    object v = c.Or();
                    // Leftover tokens make the condition false. Running out of tokens makes Factor
                    // index past the end, which the catch turns into false, e.g. "%12 =".
                    return c.pos == c.tokens.Count && Truth(v);
                }
                catch (ArgumentOutOfRangeException) { return false; }
            }

            bool Next(string token)
            {
                if (pos < tokens.Count && tokens[pos] == token) { pos++; return true; }
                return false;
            }

            object Or()
            {
                object v = And();
                // Both sides are always evaluated; there is no short-circuit.
                while (Next("%OR")) { bool r = Truth(And()); v = Truth(v) || r; }
                return v;
            }

            object And()
            {
                object v = Compare();
                while (Next("%AND")) { bool r = Truth(Compare()); v = Truth(v) && r; }
                return v;
            }

            object Compare()
            {
                object v = Sum();
                foreach (string op in new[] { "<=", ">=", "!=", "=", "<", ">" })
                    if (Next(op))
                    {
                        object r = Sum();
                        if (op == "=" || op == "!=")
                            return (IsNum(v) && IsNum(r) ? Num(v) == Num(r) : string.Equals(v.ToString(), r.ToString(), StringComparison.OrdinalIgnoreCase)) == (op == "=");
                        decimal a = Num(v), b = Num(r);
                        return op == "<" ? a < b : op == ">" ? a > b : op == "<=" ? a <= b : a >= b;
                    }
                return v;
            }

            object Sum()
            {
                object v = Term();
                for (bool plus; (plus = Next("+")) || Next("-");)
                    v = plus ? Num(v) + Num(Term()) : Num(v) - Num(Term());
                return v;
            }

            object Term()
            {
                object v = Factor();
                for (bool times; (times = Next("*")) || Next("/");)
                {
                    decimal r = Num(Factor());
                    // Division by zero yields 0 instead of throwing.
                    v = times ? Num(v) * r : r == 0 ? 0 : Num(v) / r;
                }
                return v;
            }

            object Factor()
            {
                string t = tokens[pos++];
                if (t == "(")
                {
                    object v = Or();
                    // A missing closing parenthesis is tolerated.
                    Next(")");
                    return v;
                }
                if (t == "-")
                    return -Num(Factor());
                if (t.StartsWith("%"))
                    return values.TryGetValue(t.Substring(1), out string v) ? v : string.Empty;
                return t;
            }

            static bool IsNum(object v)
            {
                // Decimals and booleans count as numbers, and so does the empty string.
                return !(v is string s) || s == string.Empty || decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out _);
            }

            static decimal Num(object v)
            {
                if (v is bool b) return b ? 1 : 0;
                if (v is decimal d) return d;
                // A word that fails to parse leaves d at 0, so words count as 0 in arithmetic and
                // in < and >.
                decimal.TryParse((string)v, NumberStyles.Number, CultureInfo.InvariantCulture, out d);
                return d;
            }

            static bool Truth(object v)
            {
                // A word is true. A number, or an empty or missing field, is true only when
                // nonzero, so "%IF %12" is false for an absent field.
                return v is string s && !IsNum(s) ? true : Num(v) != 0;
            }
        }
    }
}
