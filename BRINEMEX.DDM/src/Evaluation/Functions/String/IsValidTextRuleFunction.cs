/*
 * Exposes text-rule XPath functions whose name is set per instance; only isValidNEQ is registered.
 * Invoke dispatches on FunctionName to Check_NEQ and returns its ValidRuleErrorCode as an int.
 * Check_NEQ repeats the checksum of RuleCollection.NEQ and adds a format test on the first two
 * characters.
 */
using System.Diagnostics;
using System.Xml.XPath;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure.Extensions;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class IsValidTextRuleFunction : BaseFunction
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly string _FunctionName;
        const string _FNisValidNEQ = "isValidNEQ";

        protected IsValidTextRuleFunction(string fnName, params XPathResultType[] args) : base(args)
        {
            _FunctionName = fnName;
        }

        public override string FunctionName
        {
            get { return _FunctionName; }
        }

        /// <summary>
        /// Never assigned, so it keeps the enum default, XPathResultType.Number, which fits the int
        /// result.
        /// </summary>
        public override XPathResultType ReturnType { get; }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            var returnValue = int.MinValue;
            var line = ConvertToString(args[0]);
            
            // Any other function name throws NotImplementedException, so each name added to
            // Overloads needs a branch here.
            if (FunctionName == _FNisValidNEQ)
            {
                returnValue = Check_NEQ(line);
            }
            else
            {
                throw new System.NotImplementedException();
            }
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, returnValue);
            return returnValue;
        }

        protected static int Check_NEQ(string line)
        {
            // The value must be exactly ten characters, all counted by Span as digits; otherwise
            // the result is WrongLength.
            if (line == null || line.Length != 10 || line.Span(x => char.IsDigit(x)) != 10)
                return (int)ValidRuleErrorCode.WrongLength;
            int i,
                j = 0;
            // Only indexes 2 to 8 enter the sum. Even indexes are doubled, and a doubled value of
            // 10 or more contributes its digit sum. Example 1112345674: 2+2+6+4+(1+0)+6+(1+4) = 26
            // and 10 - 6 = 4, which matches the last digit.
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
                return (int)ValidRuleErrorCode.CheckDigitFailed;
            // The format test runs only after the checksum passes, so a value failing both reports
            // CheckDigitFailed. The first two characters must be equal and, per StartsWithAny,
            // begin with 1, 2 or 3.
            if ((line[0] != line[1]) || !line.StartsWithAny(new[] { '1', '2', '3' }))
                return (int)ValidRuleErrorCode.WrongFormat;
            return (int)ValidRuleErrorCode.Success;
        }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[]
            {
                new IsValidTextRuleFunction(_FNisValidNEQ, XPathResultType.Navigator), 
                new IsValidTextRuleFunction(_FNisValidNEQ, XPathResultType.NodeSet) 
            };
    }
}
