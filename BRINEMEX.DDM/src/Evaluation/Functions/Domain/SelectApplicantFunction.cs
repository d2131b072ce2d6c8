/*
 * Filters the document's applicants by ID. Each overload carries its own pair of delegates: one
 * gathers the requested IDs from a node set or from numeric arguments, and the other decides
 * whether an applicant is kept. Invoke takes every A child of the root from AllApplicantsFunction
 * and looks up each one's ID with ApplicantIDFunction. It applies the predicate and wraps the
 * applicants that pass in a DDMDocumentIterator. The include name keeps applicants whose ID was
 * listed, and the exclude name keeps the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Evaluation.Functions.Domain
{
    class SelectApplicantFunction : BaseFunction
    {
        #region public
        /// <summary>
        /// The name is passed in, so one class can serve both the include and the exclude function.
        /// </summary>
        protected SelectApplicantFunction(string fnName, params XPathResultType[] args) : base(args)
        {
            _FunctionName = fnName;
        }

        public override string FunctionName { get => _FunctionName; }
        public override XPathResultType ReturnType { get; } = XPathResultType.NodeSet;

        /// <summary>
        /// Each name gets a node-set form, whose IDs come from the nodes' locations, and numeric
        /// forms that take one to five IDs.
        /// </summary>
        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new SelectApplicantFunction(_FNSelectIncludeApplicant, XPathResultType.NodeSet)
            {
                // Only args[0] is read here. A first argument that is not an iterator becomes
                // null, which InvokeAllImpl turns into no IDs.
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromNodes(args[0] as XPathNodeIterator),
                IsSelected = SelectApplicantFunction.IsIncluded
            },
            new SelectApplicantFunction(_FNSelectIncludeApplicant, XPathResultType.Number)
            {
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromArgs(args),
                IsSelected = SelectApplicantFunction.IsIncluded
            },
            new SelectApplicantFunction(_FNSelectIncludeApplicant, XPathResultType.Number, XPathResultType.Number)
            {
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromArgs(args),
                IsSelected = SelectApplicantFunction.IsIncluded
            },
            new SelectApplicantFunction(_FNSelectIncludeApplicant, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number)
            {
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromArgs(args),
                IsSelected = SelectApplicantFunction.IsIncluded
            },
            new SelectApplicantFunction(_FNSelectIncludeApplicant, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number)
            {
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromArgs(args),
                IsSelected = SelectApplicantFunction.IsIncluded
            },
            new SelectApplicantFunction(_FNSelectIncludeApplicant, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number)
            {
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromArgs(args),
                IsSelected = SelectApplicantFunction.IsIncluded
            },
            new SelectApplicantFunction(_FNSelectExcludeApplicant, XPathResultType.NodeSet)
            {
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromNodes(args[0] as XPathNodeIterator),
                IsSelected = SelectApplicantFunction.IsNotExcluded
            },
            new SelectApplicantFunction(_FNSelectExcludeApplicant, XPathResultType.Number)
            {
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromArgs(args),
                IsSelected = SelectApplicantFunction.IsNotExcluded
            },
            new SelectApplicantFunction(_FNSelectExcludeApplicant, XPathResultType.Number, XPathResultType.Number)
            {
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromArgs(args),
                IsSelected = SelectApplicantFunction.IsNotExcluded
            },
            new SelectApplicantFunction(_FNSelectExcludeApplicant, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number)
            {
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromArgs(args),
                IsSelected = SelectApplicantFunction.IsNotExcluded
            },
            new SelectApplicantFunction(_FNSelectExcludeApplicant, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number)
            {
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromArgs(args),
                IsSelected = SelectApplicantFunction.IsNotExcluded
            },
            new SelectApplicantFunction(_FNSelectExcludeApplicant, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number)
            {
                GetApplicants = (args, docContext) => SelectApplicantFunction.GetApplicantsFromArgs(args),
                IsSelected = SelectApplicantFunction.IsNotExcluded
            }
        };

        /// <summary>
        /// These defaults apply when an overload sets neither delegate: no requested IDs and the
        /// include rule, which together select nobody.
        /// </summary>
        private Func<object[], XPathNavigator, IEnumerable<int>> GetApplicants = (args, docContext) => Enumerable.Empty<int>();
        private Func<int[], int?, bool> IsSelected = IsIncluded;
        /// <summary>
        /// Example: with IDs 1 and 3 requested and applicants 1, 2 and 3 in the document, the
        /// include form returns applicants 1 and 3 and the exclude form returns applicant 2.
        /// </summary>
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            // The requested IDs are gathered into an array once per call, before the query. Each
            // applicant node is then paired with its own ID, which is null when its location has
            // no ID, and the pairs are filtered by IsSelected before the nodes are wrapped.
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);

            // Get selected applicant IDs
            int[] applicantIDs = GetApplicants(args, docContext).ToArray();
            // Get all applicant IDs, filter, and return as a proper node iterator
            XPathNodeIterator result = new DDMDocumentIterator(
                                            AllApplicantsFunction
                                                .InvokeImpl(docContext)
                                                .OfType<XPathNavigator>()
                                                .Select(x => new { x, appN = ApplicantIDFunction.InvokeImpl(x) })
                                                .Where(a => IsSelected(applicantIDs, a.appN))
                                                .Select(a => (a.x as IDDMDocumentNavigator)));

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }
        #endregion public

        /// <summary>
        /// Reuses ApplicantIDFunction, so node-set arguments yield the same distinct, sorted IDs
        /// that appID sees.
        /// </summary>
        private static IEnumerable<int> GetApplicantsFromNodes(XPathNodeIterator nodes)
        {
            return ApplicantIDFunction.InvokeAllImpl(nodes);
        }
        /// <summary>
        /// Converts each argument to an integer, drops those that do not convert, removes
        /// duplicates and sorts, so arguments 3, 1 and 3 give 1, 3.
        /// </summary>
        private static IEnumerable<int> GetApplicantsFromArgs(object[] args)
        {
            HashSet<int?> results = new HashSet<int?>();

            args.ToList().ForEach(a => results.Add(BaseFunction.ConvertToInteger(a)));

            return results
                        .ToList()
                        .Where(a => a.HasValue)
                        .Select(a => a.Value)
                        .OrderBy(a => a);
        }
        /// <summary>
        /// An applicant without an ID is never included.
        /// </summary>
        private static bool IsIncluded(int[] applicantIDs, int? appN)
        {
            return appN.HasValue && applicantIDs.Contains(appN.Value);
        }
        /// <summary>
        /// An applicant without an ID is dropped here too, so it never appears under either name.
        /// </summary>
        private static bool IsNotExcluded(int[] applicantIDs, int? appN)
        {
            return appN.HasValue && !applicantIDs.Contains(appN.Value);
        }

        #region private
        /// <summary>
        /// Names used by the Overloads entries; each names six of them.
        /// </summary>
        private const string _FNSelectIncludeApplicant = "selectIncludeApplicant";
        private const string _FNSelectExcludeApplicant = "selectExcludeApplicant";
        /// <summary>
        /// Set once by the constructor and returned as FunctionName.
        /// </summary>
        private readonly string _FunctionName;
        #endregion private
    }
}
