/*
 * Implements newVersion, which builds a version string from two to four numeric arguments.
 * Arguments are converted to integers in order, stopping at the first that does not convert. For
 * example, (1, 2, 'x', 4) keeps [1, 2] and returns "1.2". Fewer than two parts, or a part that
 * System.Version rejects (such as a negative number), yields an empty string.
 */
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.Versions
{
    internal class NewVersionFunction : BaseFunction
    {
        internal NewVersionFunction(params XPathResultType[] args):base(args) { }

        #region BaseFunction

        public override string FunctionName => "newVersion";

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);

            object r = null;

            System.Version v = null;
            // TakeWhile cuts at the first failed conversion, so later valid arguments are ignored
            // rather than shifted forward.
            int[] parts = args.Select(x=> ConvertToInteger(x)).TakeWhile(x=>x.HasValue).Select(x=>x.Value).ToArray();
            try
            {
                switch (parts.Length)
                {
                    case 4: v = new System.Version(parts[0], parts[1], parts[2], parts[3]); break;
                    case 3: v = new System.Version(parts[0], parts[1], parts[2]); break;
                    case 2: v = new System.Version(parts[0], parts[1]); break;
                }
            }
            catch { }

            // ToString(parts.Length) prints exactly as many fields as were supplied. For example,
            // parts [1, 2, 3] give "1.2.3".
            r = v != null ? v.ToString(parts.Length) : string.Empty;

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, r);

            return r;
        }

        public override XPathResultType ReturnType => XPathResultType.Navigator;

        #endregion

        /// <summary>
        /// The arrays only fix the argument count at 2, 3 and 4. Their elements are the enum's
        /// default value.
        /// </summary>
        internal static readonly BaseFunction[] Overloads =
        {
            new NewVersionFunction(new XPathResultType[2]),
            new NewVersionFunction(new XPathResultType[3]),
            new NewVersionFunction(new XPathResultType[4]),
        };

    }
}
