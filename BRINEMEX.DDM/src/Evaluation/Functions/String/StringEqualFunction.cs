/*
 * Exposes two XPath functions from one class, strequal and striequal, which return true when two
 * strings are equal. The instance's name selects whether case is ignored.
 */
using System.Diagnostics;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class StringEqualFunction : BaseFunction
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly string _FunctionName;

        const string _FNstrequal = "strequal";
        const string _FNstriequal = "striequal";

        StringEqualFunction(string fnName, params XPathResultType[] args) : base(args)
        {
            _FunctionName = fnName;
        }

        public override string FunctionName => _FunctionName;

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);

            var arg0 = ConvertToString(args[0]);
            var arg1 = ConvertToString(args[1]);
            // A new name added to Overloads without changing this test would compare
            // case-sensitively.
            bool ignoreCase = FunctionName == _FNstriequal;
            // String.Compare with a bool uses the current culture's rules. Two null strings
            // compare equal, and null against a non-null string does not.
            var bool_result = System.String.Compare(arg0, arg1, ignoreCase) == 0;
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, bool_result);
            return bool_result;
        }

        public override XPathResultType ReturnType => XPathResultType.Boolean;

        internal static readonly BaseFunction[] Overloads = new BaseFunction[]
        {
            new StringEqualFunction(_FNstrequal, XPathResultType.Navigator, XPathResultType.Navigator),
            new StringEqualFunction(_FNstriequal, XPathResultType.Navigator, XPathResultType.Navigator),
        };

    }
}
