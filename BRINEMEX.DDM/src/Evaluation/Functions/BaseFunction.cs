/*
 * Supplies the shared overload matching and argument conversion for custom XPath functions used
 * through an XsltContext. Each subclass fixes a name, a return type and an ordered list of
 * argument types. IsMatch compares a call's name and argument types against that list to pick an
 * overload, and Invoke turns raw XPath arguments into typed values with the protected conversion
 * helpers. Node-set arguments are read through the IDDMDocumentNavigator nodes they yield, taking
 * the first node that has a value of the wanted kind, while other values go through conversion
 * extensions. Numeric results are rounded to four decimals, and NaN and infinity become null.
 */
using System;
using System.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;
using BRINEMEX.DDM.Evaluation.Functions.Helpers;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Evaluation.Functions
{
    internal abstract class BaseFunction : IXsltContextFunction, IEquatable<BaseFunction>
    {
        #region Public Members

        public abstract string FunctionName { get; }

        public abstract object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext);

        public abstract XPathResultType ReturnType { get; }

        #endregion //Public Members

        #region Constructors

        /// <summary>
        /// Being private, this constructor makes subclasses supply their argument types through the
        /// protected constructor.
        /// </summary>
        private BaseFunction()
        { }

        /// <summary>
        /// Minargs and Maxargs both start at the number of declared types, so a call matches only
        /// with exactly that many arguments. A subclass can raise Maxargs through its protected
        /// setter to allow extra trailing arguments.
        /// </summary>
        protected BaseFunction(params XPathResultType[] args)
        {
            ArgTypes = args;
            Minargs = ArgTypes.Length;
            Maxargs = ArgTypes.Length;
        }

        #endregion //Constructors

        #region Properties

        public virtual string NamespaceUri => "urn:schemas-lanrano.ca:xpath";

        public XPathResultType[] ArgTypes { get; private set; }

        public int Maxargs { get; protected set; }

        public int Minargs { get; private set; }

        #endregion //Properties

        #region Public Members

        /// <summary>
        /// The ns argument is not compared; only the name and argument types decide. Example with
        /// ArgTypes (String, Any) and Maxargs raised to 4: a call typed (String, Number, Number,
        /// Number) passes the count check and takes the second branch. The String prefix matches
        /// and all three trailing types are Number, so it matches. A call typed (String, Number,
        /// String) fails.
        /// </summary>
        public bool IsMatch(string ns, string name, XPathResultType[] argTypes)
        {
            var isMatch = false;

            if (FunctionName.Equals(name)
                && argTypes.Length >= Minargs && argTypes.Length <= Maxargs)
            {
                var callArgs = argTypes.Length;
                var functionArgs = ArgTypes.Length;

                if (callArgs == functionArgs)
                {
                    isMatch = argTypes.SequenceEqual(ArgTypes, new XPathResultTypeEqualityComparer());
                }
                else if (callArgs > functionArgs && ArgTypes.Last() == XPathResultType.Any)
                {
                    // This branch is reached only when Maxargs exceeds ArgTypes.Length and the
                    // last declared type is Any. The leading types must match under the custom
                    // comparer. Every argument from the Any position on must have the same type,
                    // checked with default equality through Distinct.
                    var callStaticArgs = argTypes.Take(functionArgs - 1);
                    var functionStaticArgs = ArgTypes.Take(functionArgs - 1);
                    var callAnyArgs = argTypes.Skip(functionArgs - 1);
                    isMatch = callStaticArgs.SequenceEqual(functionStaticArgs, new XPathResultTypeEqualityComparer())
                        && callAnyArgs.Distinct().Count() == 1;
                }
            }

            return isMatch;
        }

        /// <summary>
        /// Two functions are equal when their names and declared argument types match in order.
        /// Minargs, Maxargs, ReturnType and the namespace play no part.
        /// </summary>
        public bool Equals(BaseFunction other)
        {
            return other != null
                && FunctionName == other.FunctionName
                && ArgTypes.SequenceEqual(other.ArgTypes);
        }

        #endregion //Public Members

        #region Conversions

        /// <summary>
        /// The argument is read as a string first, so for a node set the first node with a string
        /// value is parsed. Empty or unparseable text yields null instead of throwing.
        /// </summary>
        protected static Version ConvertToVersion(object arg)
        {
            var s = ConvertToString(arg);

            return string.IsNullOrEmpty(s) ? null : Version.TryParse(s, out var v) ? v : null;
        }

        /// <summary>
        /// For a node set, nodes that are not IDDMDocumentNavigator are skipped and the first
        /// non-null date wins. Any other value goes through ConvertToDateNull. A null argument, or
        /// a node set with no date, yields null.
        /// </summary>
        protected static DateTime? ConvertToDate(object arg)
        {
            DateTime? d = null;
            if (arg != null)
            {
                var it = arg as XPathNodeIterator;
                if (it != null)
                {
                    d = it.OfType<IDDMDocumentNavigator>()
                        .Select(x => x.GetDateValue())
                        .FirstOrDefault(x => x.HasValue);
                }
                else
                {
                    d = arg.ConvertToDateNull();
                }
            }
            return d;
        }

        /// <summary>
        /// Null passes through as null; otherwise the date is formatted by the ConvertToString
        /// extension.
        /// </summary>
        protected static string DateToXPathResult(DateTime? date)
        {
            return !date.HasValue ? null : date.Value.ConvertToString();
        }

        /// <summary>
        /// This follows the same first-value rule as ConvertToDate, using the integer values of the
        /// nodes.
        /// </summary>
        protected static int? ConvertToInteger(object arg)
        {
            int? l = null;
            if (arg != null)
            {
                var it = arg as XPathNodeIterator;
                if (it != null)
                {
                    l = it.OfType<IDDMDocumentNavigator>()
                        .Select(x => x.GetIntegerValue())
                        .FirstOrDefault(x => x.HasValue);
                }
                else
                {
                    l = arg.ConvertToInteger();
                }
            }
            return l;
        }

        /// <summary>
        /// This follows the same first-value rule, using currency values. A scalar that fails to
        /// convert gives null, because the exception is swallowed.
        /// </summary>
        protected static decimal? ConvertToDecimal(object arg)
        {
            decimal? d = null;
            if (arg != null)
            {
                var it = arg as XPathNodeIterator;
                if (it != null)
                {
                    d = it.OfType<IDDMDocumentNavigator>()
                        .Select(x => x.GetCurrencyValue())
                        .FirstOrDefault(x => x.HasValue);
                }
                else
                {
                    try { d = arg.ConvertToDecimal(); }
                    catch { d = null; }
                }
            }
            return d;
        }

        /// <summary>
        /// The value kinds are tried in a fixed order over the whole node set: the first currency
        /// value anywhere wins, then the first float, then the first integer. For nodes holding
        /// integer 5 and then currency 2.50, the result is 2.5, not 5.
        /// </summary>
        protected static double? ConvertToNumber(object arg)
        {
            double? d = null;
            if (arg != null)
            {
                var it = arg as XPathNodeIterator;
                if (it != null)
                {
                    var items = it.OfType<IDDMDocumentNavigator>();
                    var currency = items
                        .Select(x => x.GetCurrencyValue())
                        .FirstOrDefault(x => x.HasValue);

                    if (currency.HasValue)
                    {
                        d = Convert.ToDouble(currency.Value);
                    }
                    else
                    {
                        var db = items
                            .Select(x => x.GetFloatValue())
                            .FirstOrDefault(x => x.HasValue);

                        if (db.HasValue)
                        {
                            d = db.Value;
                        }
                        else
                        {
                            var l = items
                                .Select(x => x.GetIntegerValue())
                                .FirstOrDefault(x => x.HasValue);

                            if (l.HasValue)
                            {
                                d = Convert.ToDouble(l.Value);
                            }
                        }

                    }
                }
                else
                {
                    // A failed scalar conversion becomes NaN, which _RoundIfValue then turns into
                    // null.
                    try { d = arg.ConvertToFloat(); }
                    catch { d = Double.NaN; }
                }
            }

            return _RoundIfValue(d);
        }

        /// <summary>
        /// Unlike ConvertToNumber, this adds up every value of each kind across the node set in
        /// three separate totals, tracing each addition. It then returns one total, chosen by the
        /// same order: currency, then float, then integer. Example: currency 1.25, integer 3 and
        /// integer 4 give 1.25, because the integer total of 7 is dropped once any currency value
        /// exists. A node set with no numeric values gives 0.0, while a null argument gives null.
        /// </summary>
        protected static double? ConvertToNumberTotal(object arg)
        {
            double? d = null;
            if (arg != null)
            {
                var it = arg as XPathNodeIterator;
                if (it != null)
                {
                    decimal? currencyTotal = null;
                    double? floatTotal = null;
                    int? integerTotal = null;

                    var items = it.OfType<IDDMDocumentNavigator>();

                    foreach (var item in items)
                    {
                        var currency = item.GetCurrencyValue();
                        if (currency.HasValue)
                        {
                            DataDiagnosticsManager.Trace.Adding(currency, item.GetCurrentLocation());
                            currencyTotal = currencyTotal.HasValue ? currencyTotal.Value + currency.Value : currency.Value;
                        }

                        var db = item.GetFloatValue();
                        if (db.HasValue)
                        {
                            DataDiagnosticsManager.Trace.Adding(db, item.GetCurrentLocation());
                            floatTotal = floatTotal.HasValue ? floatTotal.Value + db.Value : db.Value;
                        }

                        var l = item.GetIntegerValue();
                        if (l.HasValue)
                        {
                            DataDiagnosticsManager.Trace.Adding(l, item.GetCurrentLocation());
                            integerTotal = integerTotal.HasValue ? integerTotal.Value + l.Value : l.Value;
                        }
                    }

                    if (currencyTotal.HasValue)
                    {
                        d = Convert.ToDouble(currencyTotal.Value);
                    }
                    else if (floatTotal.HasValue)
                    {
                        d = Convert.ToDouble(floatTotal.Value);
                    }
                    else if (integerTotal.HasValue)
                    {
                        d = Convert.ToDouble(integerTotal.Value);
                    }
                    else
                    {
                        d = 0.0;
                    }
                }
                else
                {
                    d = Convert.ToDouble(arg);
                }
            }
            return _RoundIfValue(d);
        }

        /// <summary>
        /// For a node set, the first node whose string value is non-null is used. An empty string
        /// on the first node is therefore returned even if later nodes have text.
        /// </summary>
        protected static string ConvertToString(object arg)
        {
            string s = null;
            if (arg != null)
            {
                var it = arg as XPathNodeIterator;
                if (it != null)
                {
                    s = it.OfType<IDDMDocumentNavigator>()
                        .Select(x => x.GetStringValue())
                        .FirstOrDefault(x => x != null);
                }
                else
                {
                    s = arg.ConvertToString();
                }
            }

            return s;
        }

        #endregion //Conversions

        #region Helpers

        /// <summary>
        /// Rounds to four decimals with midpoints away from zero, so 1.23456 becomes 1.2346.
        /// </summary>
        protected static double _Round(double d)
        {
            return System.Math.Round(d, 4, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Null, NaN and both infinities all map to null, so callers never get a non-finite number
        /// from these helpers.
        /// </summary>
        protected static double? _RoundIfValue(double? nullable)
        {
            double? r = null;
            if (nullable.HasValue && !Double.IsNaN(nullable.Value) && !Double.IsInfinity(nullable.Value))
            {
                r = _Round(nullable.Value);
            }
            return r;
        }

        /// <summary>
        /// Rounds the value and falls back to defaultValue (0 unless given) when the value is null,
        /// NaN or infinite.
        /// </summary>
        protected static double ValueOrDefault(double? nullable, double defaultValue = default(double))
        {
            return _RoundIfValue(nullable).GetValueOrDefault(defaultValue);
        }

        #endregion //Helpers
    }
}
