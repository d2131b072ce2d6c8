/*
 * Holds the registry of named text rules used by isValidRule and isValidRuleEx, together with the
 * rule classes themselves. A static dictionary maps each rule's RuleName to one shared instance.
 * GetImplementation returns that instance, or a new TextRuleNotImplemented for an unknown name.
 * BusNum and BusNumQ extract digits with SpanDigits and hand the checksum to IsValidMod10Function
 * and IsValidMod11Function.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BRINEMEX.Infrastructure.Extensions;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
      public class RuleCollection
    {
        /// <summary>
        /// Built once when the type initializes; ToDictionary throws if two rules share a RuleName.
        /// Lookups use the default case-sensitive string comparer.
        /// </summary>
        private static IDictionary<string, TextRuleFunction> _Implementations = 
            (new List<TextRuleFunction>()
            {
                new AlbertaAccount(),
                new BusNum(),
                new BusNumQ(),
                new NEQ()
            }).ToDictionary(x => x.RuleName);

        /// <summary>
        /// A null rule name makes the dictionary throw ArgumentNullException, here and in
        /// GetImplementation.
        /// </summary>
        public static bool IsImplemented(string rule)
        {
            return _Implementations.ContainsKey(rule);
        }

        public static TextRuleFunction GetImplementation(string rule)
        {
            TextRuleFunction funcImpl = null;
            if(_Implementations.TryGetValue(rule, out funcImpl) && funcImpl != null)
            {
                return funcImpl;
            }
            else
            {
                // A fresh object on each call carries the requested name, so callers always get a
                // non-null rule that reports RuleNotImplemented.
                return new TextRuleNotImplemented(rule); 
            }
        }


        /// <summary>
        /// Returns only the leading digits: "123456789RT0001" gives "123456789", "A123" gives an
        /// empty string, and null stays null.
        /// </summary>
        protected static string SpanDigits(string input)
        {
            return (input != null) ? new string(input.ToCharArray().TakeWhile(c => char.IsDigit(c)).ToArray()) : null;
        }

        /// <summary>
        /// Collects up to count digits, skipping any character that is neither digit nor letter and
        /// stopping at the first letter. With count 10, "123 456-7892" gives "1234567892" and
        /// "12-34A56" gives "1234".
        /// </summary>
        protected static string SpanDigits(string input, int count)
        {
            if (input != null)
            {
                var sb = new StringBuilder();
                for (var i = 0; i < input.Length && sb.Length < count; ++i)
                {
                    char c = input[i];
                    if (char.IsDigit(c))
                        sb.Append(c);
                    else if (char.IsLetter(c))
                        break;
                }
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        internal class AlbertaAccount : TextRuleFunction
        {

            internal AlbertaAccount() : base("AlbertaAccount") { }

            public override ValidRuleErrorCode Validate(string line)
            {
                // Leading spaces and dashes are dropped before the length test; a null line throws
                // at TrimStart.
                line = line.TrimStart(' ');
                line = line.RemoveAll(new[] { '-' });
                if (line.Length != 9 && line.Length != 10)
                {
                    return ValidRuleErrorCode.WrongLength;
                }

                // k aligns the doubling from the right. For ten characters the even indexes are
                // doubled, for nine the odd ones, so the digit just before the check digit is
                // always doubled.
                int sum = 0,
                    k = (line.Length == 9) ? 1 : 0;
                for (var i = 0; i < line.Length; ++i)
                {
                    // Every character, the check digit included, must be a digit; the first
                    // non-digit returns WrongFormat.
                    if (!char.IsDigit(line[i]))
                    {
                        return ValidRuleErrorCode.WrongFormat;
                    }

                    var v = line[i] - '0';
                    if ((i + 1) < line.Length)
                    {
                        var c = (((i + k) % 2) > 0) ? v : (v + v);
                        if (c >= 10)
                        {
                            // A doubled value of 10 or more is replaced by its digit sum, so 16
                            // becomes 7. For 046454286 the sum is 44 and 10 - 4 = 6, which matches
                            // the last digit, so the result is Success.
                            c = 1 + (c % 10);
                        }
                        sum += c;
                    }
                }
                var csum = sum % 10;
                csum = 10 - csum;
                if (csum == 10)
                {
                    csum = 0;
                }
                if (csum != (line.Last() - '0'))
                {
                    return ValidRuleErrorCode.CheckDigitFailed;
                }

                return ValidRuleErrorCode.Success;
            }

        }




        internal class BusNum : TextRuleFunction
        {

            internal BusNum() : base("BusNum") { }

            public override ValidRuleErrorCode Validate(string line)
            {
                // Only the leading run of digits counts, and it must be exactly nine digits long.
                // A null or empty line, or a longer run, gives WrongLength.
                var s_line = SpanDigits(line);

                if (!string.IsNullOrEmpty(s_line) && s_line.Length == 9)
                {
                    // The nine digits are checked again by the mod-10 routine, which returns false
                    // for any checksum mismatch.
                    if (!IsValidMod10Function.InvokeImpl(s_line))
                    {
                        return ValidRuleErrorCode.CheckDigitFailed;
                    }

                    return ValidRuleErrorCode.Success;
                }
                else
                {
                    return ValidRuleErrorCode.WrongLength;
                }
            }

        }


        internal class BusNumQ : TextRuleFunction
        {
            internal BusNumQ() : base("BusNumQ") { }

            public override ValidRuleErrorCode Validate(string line)
            {
                // Unlike BusNum, digits may be separated by spaces or punctuation, and anything
                // past the tenth digit is ignored. Fewer than ten digits before a letter or the
                // end gives WrongLength.
                var s_line = SpanDigits(line, 10);
                if (!string.IsNullOrWhiteSpace(s_line) && s_line.Length == 10)
                {
                    // Example: 1234567892 passes the weighted mod-11 check, so the result is
                    // Success.
                    if (!IsValidMod11Function.InvokeImpl(s_line))
                    {
                        return ValidRuleErrorCode.CheckDigitFailed;
                    }

                    return ValidRuleErrorCode.Success;
                }
                else
                {
                    return ValidRuleErrorCode.WrongLength;
                }
            }


        }


        internal class NEQ : TextRuleFunction
        {

            internal NEQ() : base("NEQ") { }

            public override ValidRuleErrorCode Validate(string line)
            {
                // Same checksum as Check_NEQ in IsValidTextRuleFunction, but without its test on
                // the first two characters.
                if (line == null || line.Length != 10 || (line.Span(x => char.IsDigit(x)) != 10))
                    return ValidRuleErrorCode.WrongLength;
                int i, j = 0;
                for (i = 2; i < 9; i++)
                {
                    var c = line[i] - '0';
                    if ((i == 8) || (i == 6) || (i == 4) || (i == 2))
                    {
                        c += c;
                        if (c >= 10)
                        {
                            j += 1;
                            c -= 10;
                        }
                    }
                    j += c;
                }
                j %= 10;
                j = 10 - j;
                if (j == 10)
                {
                    j = 0;
                }
                if (j + '0' != line[9])
                    return ValidRuleErrorCode.CheckDigitFailed;
                return ValidRuleErrorCode.Success;
            }
        }


    }
}
