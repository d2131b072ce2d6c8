/*
 * Computes the whole years from a first date to a second, and returns null when either argument
 * does not convert to a date.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    class AgeOnFunction : BaseFunction
    {
        #region public
        internal AgeOnFunction(params XPathResultType[] args) : base(args) { }

        /// <summary>
        /// Either date may be a node set or a navigator, in any pairing.
        /// </summary>
        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new AgeOnFunction(XPathResultType.NodeSet, XPathResultType.Navigator),
            new AgeOnFunction(XPathResultType.Navigator, XPathResultType.Navigator),
            new AgeOnFunction(XPathResultType.NodeSet, XPathResultType.NodeSet),
            new AgeOnFunction(XPathResultType.Navigator, XPathResultType.NodeSet)
        };

        public override string FunctionName { get => "ageOn"; }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            int? result = null;

            DateTime? date = BaseFunction.ConvertToDate(args[0]);
            DateTime? comparison =BaseFunction.ConvertToDate(args[1]);

            if (date.HasValue && comparison.HasValue)
            {
                // Start from the difference in years and subtract one if the birthday has not yet
                // come. For 2000-06-15 against 2020-06-14, age is 20, and 2020-06-14 minus 20
                // years is 2000-06-14. The date is later, so the result is 19. Against 2020-06-15
                // the dates are equal and 20 stands.
                int age = comparison.Value.Year - date.Value.Year;
                if (date.Value > comparison.Value.AddYears(-age))
                    age--;

                result = age;
            }

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        public override XPathResultType ReturnType { get => XPathResultType.Number; }
        #endregion public
    }
}
