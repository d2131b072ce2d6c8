/*
 * Exposes isValidMod11, a weighted modulus-11 check over a ten-digit number. Invoke converts its
 * argument to a string, traces the call and returns InvokeImpl's result. RuleCollection.BusNumQ
 * also calls InvokeImpl directly.
 */
using System;
using System.Xml.XPath;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure.Extensions;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class IsValidMod11Function : BaseFunction
    {
        internal IsValidMod11Function(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get { return "isValidMod11";}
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
                // Unlike the mod-10 check, separators are not stripped first, so the Span result
                // on the raw string must be exactly 10.
                var len = input.Span(x => char.IsDigit(x));
                if (len == 10)
                {

                    var val = input.Substring(0, 10).ToDigitArray();
                    // Weights for the first nine digits; the tenth digit is the check digit.
                    int[] a = { 4, 3, 2, 7, 6, 5, 4, 3, 2 }; //[A]
                    var sum = 0;
                  
                    for (var i = 0; i < 9; i++)
                    {
                        sum += val[i] * a[i]; //(sum Formula) - [A]
                    }
                    // Example: 1234567892 gives 4+6+6+28+30+30+28+24+18 = 174, 174 % 11 = 9 and 11
                    // - 9 = 2, which matches the last digit. Remainders 0 and 1 give 11 and 10,
                    // which reduce to 1 and 0.
                    var result = (sum % 11);
                    var diff = 11 - result;
                    if (diff > 9)
                        diff -= 10;

                    if (diff == val[9])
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
                new IsValidMod11Function(XPathResultType.Navigator)
                
            };
    }
}
