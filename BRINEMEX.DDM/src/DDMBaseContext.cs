/*
 * Holds one process-wide table of every built-in XPath extension function overload and resolves
 * function calls in XPath expressions against it. The static constructor gathers each function
 * class's Overloads into one list, traces them, groups them by FunctionName and rejects the whole
 * table if any name has duplicate overloads. At resolution time the prefix is mapped to a
 * namespace, and the first overload whose IsMatch accepts that namespace, name and argument types
 * is returned. Derived contexts supply variable handling, while this base fixes document ordering
 * and whitespace behaviour.
 */
using System.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.DDM.Evaluation.Functions;
using BRINEMEX.DDM.Evaluation.Functions.Dates;
using BRINEMEX.DDM.Evaluation.Functions.Debug;
using BRINEMEX.DDM.Evaluation.Functions.Math;
using BRINEMEX.DDM.Evaluation.Functions.String;
using BRINEMEX.DDM.Evaluation.Functions.Versions;
using BRINEMEX.DDM.Evaluation.Functions.Domain;

namespace BRINEMEX.DDM
{
    /// <summary>
    /// Abstract because ResolveVariable, which XsltContext leaves abstract, is left to subclasses
    /// such as the compilation context.
    /// </summary>
    internal abstract class DDMBaseContext : XsltContext
    {
        #region Properties
        /// <summary>
        /// Shared by every context instance and keyed by function name, so overloads with the same
        /// name sit in one group and are told apart only by IsMatch.
        /// </summary>
        protected static readonly ILookup<string, BaseFunction> _Functions;
        #endregion
        #region Constructors
        /// <summary>
        /// Runs once per process before first use; if it throws, type initialization fails and
        /// every later use of this class or its subclasses throws TypeInitializationException.
        /// </summary>
        static DDMBaseContext()
        {
            var functions = new List<BaseFunction>();
            functions.AddRange(AddDiagFunction.Overloads);
            functions.AddRange(SelectFunction.Overloads);
            functions.AddRange(HasValueFunction.Overloads);
            functions.AddRange(ValueFunction.Overloads);
            functions.AddRange(SumValueFunction.Overloads);
            functions.AddRange(CountEnumInstanceFunction.Overloads);
            functions.AddRange(CountEnumInstanceNotFunction.Overloads);
            functions.AddRange(GetSettingFunction.Overloads);
            functions.AddRange(SelectEnumFunction.Overloads);
            functions.AddRange(LinkToFunction.Overloads);
            functions.AddRange(AgeFunction.Overloads);
            functions.AddRange(AgeOnFunction.Overloads);
            functions.AddRange(DateGetDayFunction.Overloads);
            functions.AddRange(DateGetMonthFunction.Overloads);
            functions.AddRange(DateGetYearFunction.Overloads);
            functions.AddRange(DateGreaterThanFunction.Overloads);
            functions.AddRange(DateGreaterThanOrEqualFunction.Overloads);
            functions.AddRange(DateLessThanFunction.Overloads);
            functions.AddRange(DateLessThanOrEqualFunction.Overloads);
            functions.AddRange(DateTodayFunction.Overloads);
            functions.AddRange(MaxDateFunction.Overloads);
            functions.AddRange(MinDateFunction.Overloads);
            functions.AddRange(NewDateFunction.Overloads);
            functions.AddRange(DateAddDaysFunction.Overloads);
            functions.AddRange(GetDaysSinceFunction.Overloads);
            functions.AddRange(BreakFunction.Overloads);
            functions.AddRange(ForceBreakFunction.Overloads);
            functions.AddRange(TraceFunction.Overloads);
            functions.AddRange(AbsFunction.Overloads);
            functions.AddRange(ZFunction.Overloads);
            functions.AddRange(MaxFunction.Overloads);
            functions.AddRange(MinFunction.Overloads);
            functions.AddRange(RatioFunction.Overloads);
            functions.AddRange(IsRegexMatchFunction.Overloads);
            functions.AddRange(IsValidMod10Function.Overloads);
            functions.AddRange(IsValidMod11Function.Overloads);
            functions.AddRange(IsValidRuleFunction.Overloads);
            functions.AddRange(IsValidRuleExFunction.Overloads);
            functions.AddRange(IsValidTextEmailFunction.Overloads);
            functions.AddRange(IsValidTextPathFunction.Overloads);
            functions.AddRange(IsValidTextPhoneFunction.Overloads);
            functions.AddRange(IsValidTextPostalFunction.Overloads);
            functions.AddRange(IsValidTextUrlFunction.Overloads);
            functions.AddRange(StringEqualFunction.Overloads);
            functions.AddRange(IsValidTextRuleFunction.Overloads);
            functions.AddRange(VersionCompareFunction.Overloads);
            functions.AddRange(NewVersionFunction.Overloads);
            functions.AddRange(VersionGetMajorFunction.Overloads);
            functions.AddRange(VersionGetMinorFunction.Overloads);
            functions.AddRange(VersionGetBuildFunction.Overloads);
            functions.AddRange(VersionGetRevisionFunction.Overloads);
            functions.AddRange(ApplicantIDFunction.Overloads);
            functions.AddRange(SelectApplicantFunction.Overloads);
            functions.AddRange(AllApplicantsFunction.Overloads);
            // The trace runs before the duplicate check, so the full registered list is visible
            // even when registration then fails.
            DataDiagnosticsManager.Trace.DumpRegisteredFunctions(functions);
            _Functions = functions.ToLookup(x => x.FunctionName);
            foreach (var function in _Functions)
            {
                // GetDuplicates is applied to one name's group at a time, and the first duplicate
                // found aborts registration with its name and argument types.
                var duplicates = function.GetDuplicates(null).FirstOrDefault();
                if (duplicates != null)
                {
                    throw new DuplicateFunctionException(duplicates.FunctionName, duplicates.ArgTypes);
                }
            }
        }
        #endregion
        #region XsltContext Membersoverride
        /// <summary>
        /// Returning 0 treats all documents as equal in order.
        /// </summary>
        public override int CompareDocument(string baseUri, string nextbaseUri)
        {
            return 0;
        }
        public override bool PreserveWhitespace(XPathNavigator node)
        {
            return false;
        }
        /// <summary>
        /// An unknown name gives an empty group from the lookup indexer rather than an exception,
        /// so the query yields null; the miss is traced and null is handed back to the XPath
        /// engine.
        /// </summary>
        public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] ArgTypes)
        {
            string ns = LookupNamespace(prefix);
            // Overloads are tried in registration order, so when several match, the one registered
            // first wins.
            BaseFunction function = (from x in _Functions[name] where x.IsMatch(ns, name, ArgTypes) select x).FirstOrDefault();
            if (function == null)
            {
                DataDiagnosticsManager.Trace.FailedToResolveFunction(prefix, name, ArgTypes);
            }
            return function;
        }
        public override bool Whitespace => false;
        #endregion
    }
}
