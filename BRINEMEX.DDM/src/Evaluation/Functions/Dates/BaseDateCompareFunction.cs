/*
 * Shared base for boolean date tests: Invoke converts both arguments to nullable dates, logs them,
 * and returns whatever the subclass's InvokeImpl decides about them.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    abstract class BaseDateCompareFunction : BaseFunction
    {
        #region public
        protected BaseDateCompareFunction(params XPathResultType[] args) : base(args) { }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DateTime? arg0 = BaseFunction.ConvertToDate(args[0]);
            DateTime? arg1 = BaseFunction.ConvertToDate(args[1]);

            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);

            DataDiagnosticsManager.Trace.WriteVerbose(0, "--> {0}({1},{2})", FunctionName, arg0, arg1);

            bool result = InvokeImpl(arg0, arg1);

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        /// <summary>
        /// Receives null for any argument that did not convert.
        /// </summary>
        public abstract bool InvokeImpl(DateTime? arg0, DateTime? arg1);

        /// <summary>
        /// Puts missing dates first. A null first argument gives -1 even when the second is also
        /// null, and a null second gives 1. Two present dates compare by time.
        /// </summary>
        public static int Compare(DateTime? arg0, DateTime? arg1)
        {
            if (!arg0.HasValue)
                return -1;
            if (!arg1.HasValue)
                return 1;

            return DateTime.Compare(arg0.Value, arg1.Value);
        }

        public override XPathResultType ReturnType { get => XPathResultType.Boolean; }
        #endregion public
    }
}
