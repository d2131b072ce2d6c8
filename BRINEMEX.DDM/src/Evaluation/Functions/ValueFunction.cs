/*
 * Implements XPath extension functions that read one typed value (currency amount, date, text,
 * enum code, float or integer) from a node set, with an optional fallback argument. Invoke
 * computes the fallback through GetDefaultValue, then dispatches on the function name to a reader.
 * Each reader scans the nodes that implement IDDMDocumentNavigator and keeps the first value
 * found. If no node yields a value and a fallback exists, the reader converts and uses the
 * fallback instead. Overloads registers two instances per name: a one-argument form with no
 * fallback and a two-argument form whose fallback is the second argument.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Evaluation.Functions
{
    internal class ValueFunction : BaseFunction
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _FunctionName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly XPathResultType _ReturnType;

        /// <summary>
        /// Yields the fallback for a call. The initial delegate returns null, so readers skip the
        /// fallback branch. Two-argument overloads replace it with args=&gt;args[1] through an
        /// object initializer that runs after the constructor.
        /// </summary>
        protected Func<object[], object> GetDefaultValue = new Func<object[], object>(a => null);

        #region Constant

        /// <summary>
        /// Both the Invoke switch and Overloads use these names, so they must stay identical for
        /// dispatch to find a case.
        /// </summary>
        private const string _FNAmount = "amount";
        private const string _FNDate = "date";
        private const string _FNDescription = "description";
        private const string _FNEnum = "enum";
        private const string _FNFloat = "float";
        private const string _FNInteger = "integer";

        #endregion

        /// <summary>
        /// Only the instances in Overloads are built through this constructor. The args array is
        /// passed to the base class as the declared argument types.
        /// </summary>
        protected ValueFunction(string fnName, XPathResultType returnType, params XPathResultType[] args)
            : base(args)
        {
            _FunctionName = fnName;
            _ReturnType = returnType;
        }

        #region BaseFunction

        public override string FunctionName => _FunctionName;

        /// <summary>
        /// The first argument is cast with 'as', so anything that is not an XPathNodeIterator
        /// becomes null. The reader then goes straight to the fallback.
        /// </summary>
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);

            object r = null;

            // The fallback is evaluated on every call, even when a node later supplies the value.
            object d = GetDefaultValue(args);

            switch (FunctionName)
            {
                case _FNAmount:
                    r = ConvertToNumber(InvokeAmount(args[0] as XPathNodeIterator, d));
                    break;
                case _FNDate:
                    // When neither the nodes nor the fallback give a date, the result is an empty
                    // string rather than null.
                    r = InvokeDate(args[0] as XPathNodeIterator, d) ?? string.Empty;
                    break;
                case _FNDescription:
                    r = InvokeDescription(args[0] as XPathNodeIterator, d) ?? string.Empty;
                    break;
                case _FNEnum:
                    r = ConvertToNumber(InvokeEnum(args[0] as XPathNodeIterator, d));
                    break;
                case _FNFloat:
                    r = ConvertToNumber(InvokeFloat(args[0] as XPathNodeIterator, d));
                    break;
                case _FNInteger:
                    r = ConvertToNumber(InvokeInteger(args[0] as XPathNodeIterator, d));
                    break;
                // Unreachable for the registered Overloads, because each of them uses one of the
                // six constants.
                default:
                    throw new NotSupportedException(FunctionName);
            }

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, r);

            return r;
        }

        /// <summary>
        /// Takes the first node whose GetCurrencyValue has a value. For example, nodes yielding
        /// null, 12.5 and 3 give 12.5. An empty or null iterator leaves r null, and FirstOrDefault
        /// on a nullable value returns null.
        /// </summary>
        private static decimal? InvokeAmount(XPathNodeIterator nodes, object defaultValue)
        {
            decimal? r = null;
            if (nodes != null)
            {
                r = nodes.OfType<IDDMDocumentNavigator>().Select(x => new { i = x, v = x.GetCurrencyValue() }).Where(a => a.v.HasValue).Select(a=>a.v).FirstOrDefault();
            }
            // The fallback applies only when no node produced a value. A fallback that
            // ConvertToDecimal cannot turn into a value leaves the result null.
            if (!r.HasValue && defaultValue != null)
            {
                r = ConvertToDecimal(defaultValue);
                if (r.HasValue)
                {
                    DataDiagnosticsManager.Trace.WriteVerbose(0, $"Applying default value: '{r.Value}'.");
                }
            }
            return r;
        }

        /// <summary>
        /// Reads the date as DateTime? and returns it as a string through ConvertToString, whether
        /// it came from a node or the fallback.
        /// </summary>
        private static string InvokeDate(XPathNodeIterator nodes, object defaultValue)
        {
            DateTime? r = null;
            if (nodes != null)
            {
                r = nodes.OfType<IDDMDocumentNavigator>().Select(x => new { i = x, v = x.GetDateValue() }).Where(a => a.v.HasValue).Select(a => a.v).FirstOrDefault();
            }
            if (!r.HasValue && defaultValue != null)
            {
                r = ConvertToDate(defaultValue);
                if (r.HasValue)
                {
                    DataDiagnosticsManager.Trace.WriteVerbose(0, $"Applying default value: '{r.Value}'.");
                }
            }
            return ConvertToString(r);
        }

        /// <summary>
        /// Nodes whose string value is null, empty or whitespace are skipped. For example, "  "
        /// then "abc" gives "abc".
        /// </summary>
        private string InvokeDescription(XPathNodeIterator nodes, object defaultValue)
        {
            string r = null;
            if (nodes != null)
            {
                r = nodes.OfType<IDDMDocumentNavigator>().Select(x => new { i = x, v = x.GetStringValue() }).Where(a => !string.IsNullOrWhiteSpace(a.v)).Select(a => a.v).FirstOrDefault();
            }
            // A fallback that ConvertToString turns into null leaves the result null. Invoke then
            // maps that null to an empty string.
            if (r == null && defaultValue != null)
            {
                r = ConvertToString(defaultValue);
                if (r != null)
                {
                    DataDiagnosticsManager.Trace.WriteVerbose(0, $"Applied default value '{r}'.");
                }
            }
            return r;
        }

        /// <summary>
        /// The fallback is converted to int and then narrowed with Convert.ToUInt16. That call
        /// throws OverflowException for values outside 0..65535, such as -1 or 70000.
        /// </summary>
        private static ushort? InvokeEnum(XPathNodeIterator nodes, object defaultValue)
        {
            ushort? r = null;
            if (nodes != null)
            {
                r = nodes.OfType<IDDMDocumentNavigator>().Select(x => new { i = x, v = x.GetEnumValue() }).Where(a => a.v.HasValue).Select(a => a.v).FirstOrDefault();
            }
            if (!r.HasValue && defaultValue != null)
            {
                var v = ConvertToInteger(defaultValue);
                if (v.HasValue)
                {
                    r = Convert.ToUInt16(v.Value);
                    if (r.HasValue)
                    {
                        DataDiagnosticsManager.Trace.WriteVerbose(0, $"Applying default value: '{r.Value}'.");
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Reads a double. A fallback is run through ConvertToNumber, the same helper Invoke
        /// applies to every numeric result.
        /// </summary>
        private static double? InvokeFloat(XPathNodeIterator nodes, object defaultValue)
        {
            double? r = null;
            if (nodes != null)
            {
                r = nodes.OfType<IDDMDocumentNavigator>().Select(x => new { i = x, v = x.GetFloatValue() }).Where(a => a.v.HasValue).Select(a => a.v).FirstOrDefault();
            }
            if (!r.HasValue && defaultValue != null)
            {
                r = ConvertToNumber(defaultValue);
                if (r.HasValue)
                {
                    DataDiagnosticsManager.Trace.WriteVerbose(0, $"Applying default value: '{r.Value}'.");
                }
            }
            return r;
        }

        /// <summary>
        /// Reads an int. The fallback is converted with ConvertToInteger, and a non-convertible
        /// fallback leaves the result null.
        /// </summary>
        private static int? InvokeInteger(XPathNodeIterator nodes, object defaultValue)
        {
            int? r = null;
            if (nodes != null)
            {
                r = nodes.OfType<IDDMDocumentNavigator>().Select(x => new { i = x, v = x.GetIntegerValue() }).Where(a => a.v.HasValue).Select(a => a.v).FirstOrDefault();
            }
            if (!r.HasValue && defaultValue != null)
            {
                r = ConvertToInteger(defaultValue);
                if (r.HasValue)
                {
                    DataDiagnosticsManager.Trace.WriteVerbose(0, $"Applying default value: '{r.Value}'.");
                }
            }
            return r;
        }

        /// <summary>
        /// Set per instance from the constructor: Number for the numeric kinds, Navigator for date
        /// and description.
        /// </summary>
        public override XPathResultType ReturnType => _ReturnType;

        #endregion

        /// <summary>
        /// For each name, the second entry declares one more argument, of the same type as the
        /// return type. Its delegate returns args[1], so that argument becomes the fallback.
        /// </summary>
        internal static readonly BaseFunction[] Overloads =
        {
            new ValueFunction(_FNAmount, XPathResultType.Number, XPathResultType.NodeSet),
            new ValueFunction(_FNAmount, XPathResultType.Number, XPathResultType.NodeSet, XPathResultType.Number) {GetDefaultValue = args=>args[1]},
            new ValueFunction(_FNDate, XPathResultType.Navigator, XPathResultType.NodeSet),
            new ValueFunction(_FNDate, XPathResultType.Navigator, XPathResultType.NodeSet, XPathResultType.Navigator) {GetDefaultValue = args=>args[1]},
            new ValueFunction(_FNDescription, XPathResultType.Navigator, XPathResultType.NodeSet),
            new ValueFunction(_FNDescription, XPathResultType.Navigator, XPathResultType.NodeSet, XPathResultType.Navigator){GetDefaultValue = args=>args[1]},
            new ValueFunction(_FNEnum, XPathResultType.Number, XPathResultType.NodeSet),
            new ValueFunction(_FNEnum, XPathResultType.Number, XPathResultType.NodeSet, XPathResultType.Number){GetDefaultValue = args=>args[1]},
            new ValueFunction(_FNFloat, XPathResultType.Number, XPathResultType.NodeSet),
            new ValueFunction(_FNFloat, XPathResultType.Number, XPathResultType.NodeSet, XPathResultType.Number) {GetDefaultValue = args=>args[1]},
            new ValueFunction(_FNInteger, XPathResultType.Number, XPathResultType.NodeSet),
            new ValueFunction(_FNInteger, XPathResultType.Number, XPathResultType.NodeSet, XPathResultType.Number) {GetDefaultValue = args=>args[1]}
        };
    }
}
