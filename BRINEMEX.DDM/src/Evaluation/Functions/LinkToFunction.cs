/*
 * Implements linkTo, which builds a location through a location builder and returns it serialized
 * by AsXmlString. Each overload instance sets the GetApplicantID and GetPath delegates to choose
 * which arguments it reads. Invoke first fills the builder from the parsed path, then applies an
 * explicit applicant ID on top.
 */
using System;
using System.Xml.XPath;
using System.Xml.Xsl;
using BRINEMEX.DDM.Evaluation.Diagnostics;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.DDM.Evaluation.Functions
{
    internal class LinkToFunction : BaseFunction
    {
        public override string FunctionName { get; } = "linkTo";

        /// <summary>
        /// These defaults return null, so an overload that does not replace a delegate contributes
        /// no applicant or no path.
        /// </summary>
        protected Func<IDDMEvaluationContext, object[], short?> GetApplicantID = (context, args) => null;
        protected Func<IDDMEvaluationContext, object[], string> GetPath = (context, args) => null;

        public override XPathResultType ReturnType { get; } = XPathResultType.Navigator;

        protected LinkToFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            string result = null;
            // The cast gives null when the context is not an IDDMEvaluationContext; the delegates
            // set in Overloads ignore the context, so null does no harm there.
            var evaluationContext = xsltContext as IDDMEvaluationContext;
            ILocationBuilder builder = DiagnosticLocationBuilder.Builder;
            short? applicantid = GetApplicantID(evaluationContext, args);
            var path = GetPath(evaluationContext, args);

            // A null or empty path, or one that IDT.ParseLocation returns null for, leaves the
            // builder without applicant, TOC path or fix link from the path.
            if (!string.IsNullOrEmpty(path))
            {
                ILocation location = IDT.ParseLocation(path);
                if (location != null)
                {
                    builder.SetApplicantID(location.ApplicantID);
                    builder.SetTocPath(location.GetTocPath);
                    builder.SetFixLink(location.GetFieldPath);
                }
            }

            // This runs after the path step so an explicit applicant overrides the parsed one; for
            // example, linkTo(2, path) where the path carries applicant 1 links to applicant 2.
            if (applicantid.HasValue)
            {
                builder.SetApplicantID(applicantid.Value);
            }

            result = XmlEvaluationResult.XmlLocation.BuildFrom(builder.BuildLocation()).AsXmlString();

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        private static short _GetAppFromContext(IDDMEvaluationContext context)
        {
            if (context == null)
            {
                return 1;
            }

            return context.CurrentApplicant;
        }

        private static short _GetAppFromArg(object arg)
        {
            // A missing number falls back to applicant 1; a value outside the short range makes
            // Convert.ToInt16 throw.
            return Convert.ToInt16(ConvertToNumber(arg) ?? 1);
        }

        private static string _GetPathFromArg(object arg)
        {
            return ConvertToString(arg);
        }

        /// <summary>
        /// Arguments are positional: the one-argument form takes only the path, and the
        /// two-argument form takes the applicant number first and then the path.
        /// </summary>
        internal static readonly BaseFunction[] Overloads = new BaseFunction[]
        {
            new LinkToFunction(
                XPathResultType.Navigator)
            {
                GetPath = (context, args) => _GetPathFromArg(args[0])
            },
            new LinkToFunction(
                XPathResultType.Number,
                XPathResultType.Navigator)
            {
                GetApplicantID = (context, args) => _GetAppFromArg(args[0]),
                GetPath = (context, args) => _GetPathFromArg(args[1])
            }
        };
    }
}
