/*
 * Orders report items so the most serious come first: nulls lead, then templates, then diagnostic
 * class from highest down with missing-data errors ahead within a class, and finally the
 * identifier's instance. Each overload settles one level of that key and passes ties to the next,
 * from IReportItem to DiagnosticType to DiagnosticClassType, and separately from Identifier to
 * short? to short. Equals reports equality exactly when Compare returns zero, so equality and
 * ordering agree.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.DDM.Report
{
    /// <summary>
    /// Designed to be the lattest (comparee) in a chain of comparers
    /// </summary>
    sealed class BadNewsFirstReportItemComparer : IComparer<IReportItem>, IComparer<DiagnosticType>, IComparer<DiagnosticClassType>, IComparer<Identifier>, IComparer<short?>, IComparer<short>, IEqualityComparer<IReportItem>
    {
        /// <summary>
        /// Negative results put x first; a more severe item sorts earlier.
        /// </summary>
        private const int x_equals_y = 0;
        private const int x_before_y = -1;
        private const int y_before_x = 1;

        public int Compare(IReportItem x, IReportItem y)
        {
            // Reference equality short-circuits, which also makes two nulls equal without further
            // checks.
            if (Object.ReferenceEquals(x, y))
            {
                return x_equals_y;
            }
            // A null item sorts ahead of any real item, the same way missing identifiers and
            // instances do below.
            if (x == null)
            {
                if (y != null)
                {
                    return x_before_y;
                }
                return x_equals_y;
            }
            if (y == null)
            {
                return y_before_x;
            }
            // Templates always sort before other items; two templates are ordered like other items.
            if (x.Template)
            {
                if (!y.Template)
                {
                    return x_before_y;
                }
            }
            else if (y.Template)
            {
                return y_before_x;
            }
            // The identifier decides only when the types tie, for example two errors of the same
            // class and missing-error status are ordered by instance.
            int compare = this.Compare(x.Type, y.Type);
            if (compare != x_equals_y)
            {
                return compare;
            }
            return this.Compare(x.ID, y.ID);
        }

        public int Compare(DiagnosticType x, DiagnosticType y)
        {
            if (x == y)
            {
                return x_equals_y;
            }
            // A higher diagnostic class means more serious and sorts first; within the same class,
            // missing-data errors come before others.
            int compare = this.Compare(x.GetDiagnosticClass(), y.GetDiagnosticClass());
            if (compare != x_equals_y)
            {
                return compare;
            }
            // Missing-error status is checked only after the classes match, so it never outranks a
            // class difference.
            bool xError = x.IsMissingError();
            bool yError = y.IsMissingError();
            if (xError)
            {
                if (!yError)
                {
                    return x_before_y;
                }
                return x_equals_y;
            }
            if (yError)
            {
                return y_before_x;
            }
            return x_equals_y;
        }

        public int Compare(DiagnosticClassType x, DiagnosticClassType y)
        {
            // The numeric order is reversed here: when x's class value is lower than y's, the
            // result is positive and y is placed first.
            if (x < y)
            {
                return y_before_x;
            }
            if (y < x)
            {
                return x_before_y;
            }
            return x_equals_y;
        }

        public int Compare(Identifier x, Identifier y)
        {
            if (x == null)
            {
                if (y != null)
                {
                    return x_before_y;
                }
                return x_equals_y;
            }
            if (y == null)
            {
                return y_before_x;
            }
            // Two non-null identifiers are compared only by their Instance values.
            return Compare(x.Instance, y.Instance);
        }

        public int Compare(short? x, short? y)
        {
            // A missing instance sorts before any present one.
            if (!x.HasValue)
            {
                if (y.HasValue)
                {
                    return x_before_y;
                }
                return x_equals_y;
            }
            if (!y.HasValue)
            {
                return y_before_x;
            }
            return Compare(x.Value, y.Value);
        }

        /// <summary>
        /// Order for IDs: 0 first, then negatives from -1 down, then positives from highest to
        /// lowest; for example 0, -1, -3, 5, 2.
        /// </summary>
        public int Compare(short x, short y)
        {
            if (x == y)
            {
                return x_equals_y;
            }
            if (x == 0)
            {
                return x_before_y;
            }
            if (y == 0)
            {
                return y_before_x;
            }
            if (x < 0)
            {
                if (y < 0)
                {
                    // Among negatives the value nearer zero comes first: x = -1, y = -3 gives x >=
                    // y, so -1 precedes -3.
                    if (x >= y)
                    {
                        return x_before_y;
                    }
                    return y_before_x;
                }
                // Any negative sorts before any positive, since zero was handled above.
                return x_before_y;
            }
            if (y < 0)
            {
                return y_before_x;
            }
            // Among positives the smaller value comes first: x = 5, y = 2 gives x >= y and returns
            // y_before_x, placing 2 before 5.
            if (x >= y)
            {
                return y_before_x;
            }
            return x_before_y;
        }

        public bool Equals(IReportItem x, IReportItem y)
        {
            // Equality follows the full ordering, so two items are equal only when template
            // status, type ranking and identifier all tie.
            return Compare(x, y) == x_equals_y;
        }

        /// <summary>
        /// Only template status and diagnostic class feed the hash, which is consistent with
        /// Equals, since equal items always share both.
        /// </summary>
        public int GetHashCode(IReportItem obj)
        {
            var hashCode = 0;
            if (obj != null)
            {
                // Templates get Int32.MinValue and other items their class value negated, for
                // example class 3 hashes to -3.
                hashCode = obj.Template
                    ? Int32.MinValue
                    : -(int)obj.Type.GetDiagnosticClass();
            }
            return hashCode;
        }
    }
}
