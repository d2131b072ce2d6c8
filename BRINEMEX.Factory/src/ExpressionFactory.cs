/*
 * Parses expression text into a tree of IExpressionPart objects and wraps it in an ExpressionRoot.
 * InnerBlocks first cuts the text into top-level NAME(...) statements, and IF bodies in braces are
 * rewritten as then(...) and else(...) parameters. Each statement then goes through
 * CreateExpressionPart. It tries, in turn, a known method or function call, a split on top-level
 * && and ||, a split on one comparison operator, and finally an object reference or a literal.
 * Every stage recurses on its pieces, so nesting follows the parentheses. All members are static,
 * and nothing is kept between calls apart from the fixed lookup arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using BRINEMEX.Portable;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Utilities;

using BRINEMEX.Factory.Expressions;

namespace BRINEMEX.Factory
{
    public static class ExpressionFactory
    {
        static readonly char[] parenthesis = new char[] { '(', ')' };
        /// <summary>
        /// Only decides whether the logical split runs. The scan below cuts on both &amp;&amp; and
        /// || whichever entry matched, and inside it a local list of the same name holds the
        /// delimiters found.
        /// </summary>
        static readonly string[] delimiters = new string[2] { "&&", "||" };
        static readonly char[] singles = new char[] { '>', '<' };
        /// <summary>
        /// Two-character comparison tokens. The operator scan tests these before singles so that
        /// '&gt;=' is not read as '&gt;' followed by '='.
        /// </summary>
        static readonly string[] doubles = new string[] { "==", "!=", "<>", ">=", "<=" };
        /// <summary>
        /// Used only to decide whether the comparison split runs. A match anywhere, even inside
        /// parentheses, enters it, and a match that is not at top level then makes the
        /// three-element check throw.
        /// </summary>
        static readonly string[] operators = new string[] { "==", "!=", "<>", ">", "<", ">=", "<=" };

        /// <summary>
        /// Returns null for null or empty text. Otherwise the parsed block is handed to
        /// ExpressionRoot together with id and the subscribe flag.
        /// </summary>
        public static IExpression CreateExpression(string id, string source, bool subscribe = true)
        {
            if (String.IsNullOrEmpty(source))
                return null;
            var p = CreateBlockExpression(source);
            return new ExpressionRoot(id, p, subscribe);
        }

        public static IExpressionValue CreateValue(ValType type, object value)
        {
            return new ExpressionValue(type, value);
        }

        /// <summary>
        /// Parses each top-level statement found by InnerBlocks and returns the single part
        /// directly, several parts in an ExpressionContainer, or an empty container. Text with no
        /// '(' at all yields no statements, so 'a == 1' alone gives the empty container.
        /// </summary>
        public static IExpressionPart CreateBlockExpression(string source)
        {
            var list = new List<IExpressionPart>();
            foreach (var block in InnerBlocks(source))
                list.Add(CreateExpressionPart(block));
            if (list.Count() > 1)
                return new ExpressionContainer(list);
            else if (!list.Any())
                return new ExpressionContainer(Enumerable.Empty<IExpressionPart>());
            else
                return list.First();
        }

        public static IExpressionPart CreateExpressionPart(string source)
        {
            var firstIndex = source.IndexOf('(');
            if (firstIndex >= 0)
            {
                var inner = getInnerParenthesis(source);
                // Call syntax is only considered when the first parenthesis group reaches the end
                // of the text. For 'SUM(a, b)' the first '(' is at 3 and inner is 'a, b', so 4 + 2
                // >= 9 - 3 holds. For 'SUM(a) + b', 1 + 2 >= 10 - 3 fails and the text falls
                // through to the splits below.
                if (inner != null && inner.Length + 2 >= source.Length - firstIndex)
                {
                    var first = source.Substring(0, firstIndex);
                    ExpressionMethods methodsType;
                    // The prefix before '(' must contain no whitespace and must parse,
                    // case-sensitively, as an ExpressionMethods name. Method names are tried
                    // before ExpressionFunctions, so a name present in both becomes a method.
                    if (!first.Any(x => char.IsWhiteSpace(x)) && Enum.TryParse(first, out methodsType))
                    {
                        var ps = InnerParameters(source);
                        // IF expects its parameters in the shape InnerBlocks produces: predicate,
                        // then(...), else(...). The first parameter is parsed as an ordinary part.
                        if (methodsType == ExpressionMethods.IF)
                        {
                            var predicate = CreateExpressionPart(ps.First());
                            IExpressionPart IF = null;
                            IExpressionPart ELSE = null;
                            int count = 0;
                            // Later parameters are told apart by position only: the first is the
                            // IF branch and any after it overwrite ELSE, and the word before '('
                            // is never checked. The text inside each outer parenthesis pair is
                            // parsed as a block, so a branch body must itself consist of NAME(...)
                            // statements. A missing branch stays null.
                            foreach (var p in ps.Skip(1))
                            {
                                count++;
                                var subF = p.IndexOf('(');
                                var subL = p.LastIndexOf(')');
                                if (count == 1)
                                    IF = CreateBlockExpression(p.Substring(subF + 1, subL - subF - 1));
                                else
                                    ELSE = CreateBlockExpression(p.Substring(subF + 1, subL - subF - 1));
                            }
                            return new ExpressionBlock(predicate, IF, ELSE);
                        }
                        else
                        {
                            // Every other method parses each comma-separated parameter
                            // recursively. An empty list such as 'X()' gives one empty parameter,
                            // which parses to null.
                            var parts = new List<IExpressionPart>();
                            foreach (var p in ps)
                                parts.Add(CreateExpressionPart(p));
                            return new ExpressionMethod(methodsType, parts);
                        }
                    }
                    else
                    {
                        ExpressionFunctions functionsType;
                        // Functions are built the same way as non-IF methods. A prefix matching
                        // neither enum leaves the text to the logical and comparison splits.
                        if (!first.Any(x => char.IsWhiteSpace(x)) && Enum.TryParse(first, out functionsType))
                        {
                            var parts = new List<IExpressionPart>();
                            foreach (var p in InnerParameters(source))
                                parts.Add(CreateExpressionPart(p));
                            return new ExpressionFunction(functionsType, parts);
                        }
                    }
                }
            }

            // Logical split: the whole text is scanned once and cut at every && or || found
            // outside parentheses, and the pieces and the delimiters between them are kept in
            // order.
            foreach (var item in delimiters)
            {
                if (source.Contains(item))
                {
                    var parts = new List<IExpressionPart>();
                    var delimiters = new List<ExpressionDelimiter>();
                    var predicates = new List<string>();

                    var parenthesis = 0;
                    var parenthesisClosed = 0;
                    var lastDelim = 0;
                    int i = 0;
                    var idx0 = ' ';
                    var idx1 = ' ';
                    string combo = null;
                    for (int length = source.Length; i < length - 1; ++i)
                    {
                        idx0 = source[i];
                        idx1 = source[i + 1];
                        combo = CharCombine(idx0, idx1);

                        switch (idx0)
                        {
                            case '(': parenthesis++; break;
                            case ')': parenthesisClosed++; break;
                        }

                        // Only delimiters at depth zero cut. For 'a == 1 && (b == 2 || c == 3)'
                        // this yields the pieces 'a == 1' and '(b == 2 || c == 3)' with one &&
                        // between them.
                        if (parenthesis == parenthesisClosed)
                        {
                            if (combo == "&&" || combo == "||")
                            {
                                predicates.Add(source.Substring(lastDelim, i - lastDelim).Trim());
                                delimiters.Add(ExpressionPort.StringDelimiter(combo));
                                // Skips both delimiter characters so that the next piece starts
                                // after them.
                                lastDelim = i + 2;
                            }
                        }
                    }
                    predicates.Add(source.Substring(lastDelim).Trim());
                    // With no top-level delimiter and no enclosing brackets to strip, the
                    // delimiter loop is left and the comparison split is tried. A single piece
                    // wrapped in one bracket pair, such as '(a && b)', goes on and comes back as a
                    // one-part predicate around its parsed inside.
                    if (predicates.Count == 1 && TrimBrackets(predicates[0]) == predicates[0])
                        break;

                    foreach (var p in predicates)
                    {
                        // Each piece loses one enclosing bracket pair before recursing. An empty
                        // piece, as in 'a &&', makes TrimBrackets throw from First().
                        var pr = TrimBrackets(p);
                        parts.Add(CreateExpressionPart(pr.Trim()));
                    }

                    return CreatePredicate(parts, delimiters);
                }
            }

            // Comparison split: the text, with one enclosing bracket pair stripped, must cut at
            // top level into exactly a left operand, an operator and a right operand.
            foreach (var item in operators)
            {
                if (source.Contains(item))
                {
                    source = source.Trim();
                    if (source[0] == '(' && source[source.Length - 1] == ')')
                        source = TrimBrackets(source);
                    var elements = new List<string>();
                    var parenthesis = 0;
                    var parenthesisClosed = 0;
                    var lastDelim = 0;
                    var i = new int();
                    var length = source.Length;
                    var idx0 = ' ';
                    var idx1 = ' ';

                    string combo = null;
                    for (i = 0; i < length - 1; ++i)
                    {
                        idx0 = source[i];
                        idx1 = source[i + 1];
                        combo = CharCombine(idx0, idx1);

                        switch (idx0)
                        {
                            case '(': parenthesis++; break;
                            case ')': parenthesisClosed++; break;
                        }

                        if (parenthesis == parenthesisClosed)
                        {
                            // Two-character operators are tested first, and on a match the extra
                            // increment skips the second character. For 'a >= 5' the pieces are
                            // 'a', '>=' and '5'.
                            if (doubles.Contains(combo))
                            {
                                elements.Add(source.Substring(lastDelim, i - lastDelim).Trim());
                                elements.Add(combo);
                                i++;
                                lastDelim = i + 1;
                            }
                            else if (singles.Contains(source[i]))
                            {
                                // A lone '>' or '<' that did not start a two-character operator.
                                elements.Add(source.Substring(lastDelim, i - lastDelim).Trim());
                                elements.Add(idx0.ToString());
                                lastDelim = i + 1;
                            }
                        }
                    }
                    elements.Add(source.Substring(lastDelim).Trim());

                    // Anything other than three pieces throws. For example, 'a == b == c' gives
                    // five pieces, and an operator found only inside parentheses gives one.
                    if (elements.Count() != 3)
                        throw new Exception("Not a valid equality expression: " + source);

                    var p1 = CreateExpressionPart(elements.ElementAt(0));
                    var opr = ExpressionPort.StringOperator(elements.ElementAt(1));
                    var p2 = CreateExpressionPart(elements.ElementAt(2));

                    return CreateEquality(p1, opr, p2);
                }
            }

            var s = source.Trim();
            // A leading symbol marks an object reference. Anything else is a literal value. Empty
            // text after trimming yields null.
            if (s.Length == 0)
                return null;
            switch (s[0])
            {
                // '+' and '-' are on this list, so text such as '-5' or '+1' is parsed as an
                // object reference, not as a literal.
                case '#': case '$': case '+': case '-': case '=': case '@': case '~':
                    return CreateObject(s);
            }
            return CreateValue(s);
        }

        /// <summary>
        /// Returns the text between the first '(' and its matching ')', or null when there is no
        /// '(' or the group never closes. For 'f(a(b))c' the scan stops at the second ')' and
        /// returns 'a(b)'. Escapes and quotes are not considered here.
        /// </summary>
        private static string getInnerParenthesis(string input)
        {
            var ind = input.IndexOf('(');
            if (ind < 0)
                return null;
            var ret = input.Substring(ind + 1);
            var idx = ' ';
            var parenthesis = 1;
            var parenthesisClosed = 0;
            int i = 0;
            for (int length = ret.Length; i < length; ++i)
            {
                idx = ret[i];
                if (idx == '(')
                    parenthesis++;
                else if (idx == ')')
                {
                    if (parenthesis == ++parenthesisClosed)
                    {
                        break;
                    }
                }
            }
            if (i == ret.Length)
                return null;
            else
                return ret.Substring(0, i);
        }

        static IExpressionPredicate CreatePredicate(IEnumerable<IExpressionPart> parts, IEnumerable<ExpressionDelimiter> delimiters)
        {
            return new ExpressionPredicate(parts, delimiters);
        }

        static IExpressionMethod CreateMethod(ExpressionMethods type, IEnumerable<IExpressionPart> parameters)
        {
            return new ExpressionMethod(type, parameters);
        }

        static IExpressionFunction CreateFunction(ExpressionFunctions type, IEnumerable<IExpressionPart> parameters)
        {
            return new ExpressionFunction(type, parameters);
        }

        /// <summary>
        /// An empty right operand parses to null. In that case the given operator is dropped and an
        /// IS test against null is built instead, so 'a ==' becomes a IS null.
        /// </summary>
        static IExpressionEquality CreateEquality(IExpressionPart part1, ExpressionOperator opr, IExpressionPart part2)
        {
            if (part2 is null)
                return new ExpressionEquality(part1, ExpressionOperator.IS, null);
            return new ExpressionEquality(part1, opr, part2);
        }

        /// <summary>
        /// Builds an object reference from dotted text. The first segment is the main path, and the
        /// remaining segments supply the key, the property and the property identifier.
        /// </summary>
        static IExpressionPart CreateObject(string source)
        {
            source = source.Trim();
            var objectType = ExpressionObjectType.V;
            // The kind follows whichever marker appears anywhere in the text, with '$' taking
            // precedence over '@' and '@' over '#'. Text with none of them, such as '~x' or '-5',
            // stays V.
            if (source.Contains("$"))
                objectType = ExpressionObjectType.D;
            else if (source.Contains("@"))
                objectType = ExpressionObjectType.S;
            else if (source.Contains("#"))
                objectType = ExpressionObjectType.G;

            var items = source.Split('.');
            var dIdent = IDT.ParsePath(items[0]);
            Identifier kIdent = null, pIden = null;
            ExpressionProperty? property = null;

            var count = items.Length;
            for (int idx = 1; idx < count; ++idx)
            {
                var item = items[idx];
                if (string.IsNullOrEmpty(item))
                    continue;
                ExpressionProperty p;
                // Only the first segment that exactly names an ExpressionProperty member and is
                // longer than one character counts as the property. The ToString comparison also
                // turns away numeric text, which Enum.TryParse would otherwise accept.
                if (item.Length > 1 && property == null && Enum.TryParse(item, out p) && p.ToString() == item)
                {
                    property = p;
                    continue;
                }
                // Segments before the property set the key and segments after it set the property
                // identifier, each overwriting the previous one. For '$d.k.P.q', with P a property
                // name, the key comes from 'k' and the property identifier from 'q'. Empty
                // segments from doubled dots are skipped.
                if (property == null)
                    kIdent = IDT.Parse(item);
                else
                    pIden = IDT.Parse(item);
            }
            
            // Without a property segment the property defaults to V.
            return new ExpressionObject(objectType, dIdent, kIdent, property ?? ExpressionProperty.V, pIden);
        }

        /// <summary>
        /// Every literal becomes a string value of type ValType.S. Escaped quotes are unescaped,
        /// and NULL or null becomes a null value; the quoted text 'it\'s' ends up as it's.
        /// </summary>
        static IExpressionValue CreateValue(string source)
        {
            // Removes all leading and trailing quote characters of both kinds rather than one
            // matched pair, so unbalanced or mixed quotes are stripped as well.
            source = source.Trim(new char[] { '\"', '\'' });
            if (source.Contains('\\'))
            {
                source = source.Replace("\\'", "'").Replace("\\\"", "\"");
            }
            if (source == "NULL" || source == "null")
                source = null;
            return CreateValue(ValType.S, source);
        }

        /// <summary>
        /// Removes one bracket pair only when the first '(' matches the final ')'. For '(a)(b)' the
        /// depth falls to zero inside, so the text is returned unchanged. For '((a)' the depth ends
        /// at 2 and an exception is thrown. Empty text makes First() throw.
        /// </summary>
        private static string TrimBrackets(string source)
        {
            if (source.First() == '(' && source.Last() == ')')
            {
                var o = 1;
                var p = source.Substring(1, source.Length - 2);
                foreach (var item in p)
                {
                    if (item == '(')
                        o++;
                    else if (item == ')')
                        o--;
                    if (o == 0)
                        return source;
                }
                if (o != 1)
                    throw new Exception("Bracket mismatch in predicate");
                return p;
            }
            return source;
        }

        public static string CharCombine(char c0, char c1)
        {
            return new string(new char[] { c0, c1 });
        }

        /// <summary>
        /// Splits the argument list between the first '(' and the last ')' at commas that sit at
        /// paren depth zero and outside single or double quotes. For F(a, G(b, c), 'x,y') the
        /// result is a, G(b, c) and 'x,y', each trimmed with its quotes kept. 'F()' yields one
        /// empty string.
        /// </summary>
        static IEnumerable<string> InnerParameters(string source)
        {
            var firstParen = source.IndexOf('(');
            var lastParen = source.LastIndexOf(')');
            source = source.Substring(firstParen + 1, lastParen - firstParen - 1);

            var ret = new List<string>();

            bool quote = false;
            bool dquote = false;

            var parenL = 0;
            var parenR = 0;
            var lastComma = 0;

            var p0 = ' ';
            var p1 = ' ';

            for (int index = 0; index < source.Length; ++index)
            {
                // p0 holds the previous character, so a quote or parenthesis preceded by a
                // backslash is not counted.
                p0 = p1;
                p1 = source[index];
                switch (p1)
                {
                    case '*': case '+': continue;
                    case '\'':
                        if (p0 == '\\')
                            continue;
                        quote = !quote;
                        continue;
                    case '"':
                        if (p0 == '\\')
                            continue;
                        dquote = !dquote;
                        continue;
                    case '(':
                        if (p0 == '\\')
                            continue;
                        parenL++;
                        continue;
                    case ')':
                        if (p0 == '\\')
                            continue;
                        parenR++;
                        continue;
                    case ',':
                        if (parenL == parenR && !quote && !dquote)
                        {
                            ret.Add(source.Substring(lastComma, index - lastComma).Trim());
                            lastComma = index + 1;
                        }
                        continue;
                    default:
                        continue;
                }
            }

            ret.Add(source.Substring(lastComma).Trim());
            return ret;
        }

        /// <summary>
        /// Cuts the text, in order, into top-level NAME(...) statements, each rebuilt as a string.
        /// An IF statement also takes the following {...} body and an optional ELSE {...},
        /// rewritten as extra then(...) and else(...) parameters, so 'IF(a == 1){F(x)}ELSE{G(x)}'
        /// becomes 'IF(a == 1, then(F(x)), else(G(x)))'. Semicolons between statements are dropped,
        /// and trailing text with no '(' is ignored.
        /// </summary>
        static IEnumerable<string> InnerBlocks(string source)
        {
            var ret = new List<string>();

            var sb = new StringBuilder();

            var parenL = 0;
            var parenR = 0;
            var i0 = 0;
            var i1 = 0;
            var idx = ' ';
            var initIf = true;
            // Each pass removes one statement from the front of source, and the loop ends once no
            // '(' remains.
            while (source.Contains('('))
            {
                var before = source;
                for (int i = 0; i < source.Length; i++)
                {
                    // idx survives between characters and between passes, so nc is the previous
                    // character seen. A character after a backslash is not counted as a
                    // parenthesis.
                    var nc = idx;
                    idx = source[i];
                    if (nc != '\\')
                    {
                        if (idx == '(')
                        {
                            parenL++;
                            if (parenL == 1)
                                i0 = i;
                            continue;
                        }
                        else if (idx == ')')
                        {
                            parenR++;
                            if (parenL == parenR && parenL > 0)
                            {
                                initIf = false;
                                i1 = i;
                                parenL = 0; parenR = 0; // Reset the parenthesis for next use
                                // Everything before the opening '(' becomes the name, trimmed. The
                                // remainder after ')' loses only its leading semicolons, and its
                                // whitespace is kept.
                                var function = source.Substring(0, i0).Trim();
                                var inner = source.Substring(i0 + 1, i1 - i0 - 1);
                                sb.Append(function + "(");
                                sb.Append(inner);
                                source = source.Substring(i1 + 1).TrimStart(';');
#region If Statement
                                // Braces are matched with the same counters, which were reset just
                                // above, and only the first balanced {...} after IF is taken as
                                // the then body.
                                if (function == "IF")
                                {
                                    for (int j = 0; j < source.Length; j++)
                                    {
                                        idx = source[j];
                                        if (idx == '{')
                                        {
                                            parenL++;
                                            if (parenL == 1)
                                                i0 = j;
                                            continue;
                                        }
                                        else if (idx == '}')
                                        {
                                            parenR++;
                                            if (parenL == parenR && parenL > 0)
                                            {
                                                i1 = j;
                                                parenL = 0; parenR = 0; // Reset the parenthesis for next use
                                                var thenVal = source.Substring(i0 + 1, i1 - i0 - 1);
                                                source = source.Substring(i1 + 1).TrimStart(';');
                                                sb.Append(", then(" + thenVal + ")");
                                                i0 = 0;
                                                i1 = 0;
                                                i = 0;
                                                break;
                                            }
                                            continue;
                                        }
                                        continue;
                                    }

                                    // ELSE is matched case-sensitively after leading whitespace,
                                    // and its body is taken from the first balanced {...} in the
                                    // same way as the then body.
                                    if (source.TrimStart().StartsWith("ELSE"))
                                    {
                                        for (int j = 0; j < source.Length; j++)
                                        {
                                            idx = source[j];
                                            if (idx == '{')
                                            {
                                                parenL++;
                                                if (parenL == 1)
                                                    i0 = j;
                                                continue;
                                            }
                                            else if (idx == '}')
                                            {
                                                parenR++;
                                                if (parenL == parenR && parenL > 0)
                                                {
                                                    i1 = j;
                                                    parenL = 0; parenR = 0; // Reset the parenthesis for next use
                                                    var elseVal = source.Substring(i0 + 1, i1 - i0 - 1);
                                                    source = source.Substring(i1 + 1).TrimStart(';');
                                                    sb.Append(", else(" + elseVal + ")");
                                                    
                                                    i0 = 0;
                                                    i1 = 0;
                                                    i = 0;
                                                    break;
                                                }
                                                continue;
                                            }
                                            continue;
                                        }
                                    }
                                }
#endregion

                                sb.Append(")");
                                ret.Add(sb.ToString().Trim());
                                sb.Clear();

                                i0 = 0;
                                i1 = 0;
                                i = 0;
                                break;
                            }
                            continue;
                        }
                        continue;
                    }
                }
                // Throws FormatException when no statement has closed yet or when a pass consumed
                // nothing, as with the unbalanced 'F(a'.
                if (initIf || source == before)
                    throw new System.FormatException();
            }
            return ret;
        }
    }
}
