/*
 * Reads applicant IDs from the locations of document navigators. InvokeAllImpl gathers the
 * distinct IDs of a node set or of a single navigator in ascending order. InvokeImpl, and through
 * it the appID function, reduces that list to the smallest ID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Evaluation.Functions.Domain
{
    class ApplicantIDFunction : BaseFunction
    {
        #region public
        public override string FunctionName { get; } = "appID";

        protected ApplicantIDFunction(params XPathResultType[] args) : base(args) { }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new ApplicantIDFunction(XPathResultType.NodeSet)
        };

        /// <summary>
        /// Never assigned, so it reads as default(XPathResultType), which is Number.
        /// </summary>
        public override XPathResultType ReturnType { get; }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            int? result = InvokeImpl(args[0]);
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }
        #endregion public

        internal static int? InvokeImpl(object arg)
        {
            // The sequence is sorted ascending, so this is the smallest ID; with no IDs,
            // the result is null.
            return InvokeAllImpl(arg).Cast<int?>().FirstOrDefault();
        }

        /// <summary>
        /// Only navigators that implement IDDMDocumentNavigator count, and others are skipped. Null
        /// locations or IDs are dropped, and the set removes duplicates, so nodes with IDs 2, 1, 2
        /// and none give 1, 2.
        /// </summary>
        internal static IEnumerable<int> InvokeAllImpl(object arg)
        {
            HashSet<int> results = new HashSet<int>();

            short? applicantID;
            int? appN;

            XPathNodeIterator nodes = arg as XPathNodeIterator;
            if ( nodes != null )
            {
                foreach (IDDMDocumentNavigator nav in nodes.OfType<IDDMDocumentNavigator>())
                {
                    applicantID = nav.GetCurrentLocation()?.ApplicantID;
                    // Widens the short ID to int and keeps null as null.
                    appN = applicantID == null ? default(int?) : (int)applicantID;
                    CheckedAdd(results, appN);
                }
            }
            else
            {
                // A lone navigator that is not wrapped in an iterator adds at most one ID.
                IDDMDocumentNavigator nav = arg as IDDMDocumentNavigator;
                if ( nav != null)
                {
                    applicantID = nav.GetCurrentLocation()?.ApplicantID;
                    appN = applicantID == null ? default(int?) : (int)applicantID;
                    CheckedAdd(results, appN);
                }
            }

            return results.OrderBy(id => id);
        }

        /// <summary>
        /// Adds only when the item has a value and the collection exists; otherwise it does
        /// nothing.
        /// </summary>
        private static void CheckedAdd<T>(ISet<T> collection, T? item)
            where T : struct
        {
            if (item.HasValue && (collection != null))
                collection.Add(item.Value);
        }
    }
}
