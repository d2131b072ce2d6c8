/*
 * Exposes isValidMod10, a check-digit test over a nine-digit number. Invoke converts its single
 * argument to a string, traces the call and returns InvokeImpl's result. RuleCollection.BusNum
 * also calls InvokeImpl directly.
 */
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure.Extensions;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class IsValidMod10Function : BaseFunction
    {
        internal IsValidMod10Function(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get { return "isValidMod10";}
        }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            var input = ConvertToString(args[0]);
            var returnValue = InvokeImpl(input);
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, returnValue);
            return returnValue;
        }

        internal static bool InvokeImpl(string input)
        {
            var processedData = false;
            if (input != null)
            {
                // Non-digit characters are dropped first, so separators such as spaces or dashes
                // do not count toward the length.
                var tempInput = new string(input.Where(c => char.IsDigit(c)).ToArray());
                var len = tempInput.Span(x => char.IsDigit(x));
                // Any other length returns false, and so does a null input, which never reaches
                // this point.
                if (len == 9)
                {
                    int sum = 0,
                        temp = 0,
                        ctr = 0;
                    int[] val = tempInput.Substring(0, 9).ToDigitArray();

                    //loop: 0 to 7
                    for (ctr = 0; ctr < 8; ctr++)
                    {
                        temp = val[ctr];
                        //check every odd position[1,3,5,7] i.e., [2,4,6,8] for odd position array
                        if (ctr%2 != 0)
                        {
                            // Digits at indexes 1, 3, 5 and 7 are doubled. A product of 10 or more
                            // adds 1 plus the product minus 10, which is its digit sum, so 8
                            // doubled contributes 1 + 6.
                            temp *= 2;
                            //if product>9 then update sum
                            if (temp >= 10)
                            {
                                sum++;
                                temp -= 10;
                            }
                        }
                        //add temp to sum
                        sum += temp;
                    }

                    // Worked example for 046454286: 0+8+6+8+5+8+2+(1+6) = 44, 44 % 10 = 4 and 10 -
                    // 4 = 6, which equals the ninth digit, so the result is true. A sum ending in
                    // 0 gives 10, which becomes 0 below.
                    sum = sum % 10;
                    //perform subtraction
                    sum = 10 - sum;
                    //check checkdigit condition
                    if (sum >= 10)
                        sum = 0;

                    if (sum == val[8])
                    {
                        processedData = true;
                    }
                }
            }

            return processedData;
        }

        public override XPathResultType ReturnType
        {
            get { return XPathResultType.Boolean; }
        }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[]
            {
                new IsValidMod10Function(XPathResultType.Navigator)
                
            };
    }
}
