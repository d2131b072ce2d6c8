/*
 * Holds the arithmetic behind the linkage scores. It forms Bayes factors m/u, takes their log2 as
 * partial weights, sums weights and turns a final weight back into a probability as 2^w/(1+2^w).
 * Range tests, overflow-tolerant distances and edit-distance similarity feed the match-level
 * choices in ProbabilisticValueLinkage. The EstimateOneInProbability and EstimateFuzzyProbability
 * overloads derive a custom u from a field's min and max. Divisions go through SafeDivision, and
 * log2 and 2^x results are memoized in two static dictionaries keyed by the exact input.
 */
namespace BRINEMEX.IO.DataIntegration {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BRINEMEX.Utilities.Tools;
    using BRINEMEX.Utilities.Tools.StringMatching;

    public static class ProbabilityCalc {
        /// <summary>
        /// Memo for QuickLog2, keyed by the exact argument; only positive arguments are ever
        /// stored.
        /// </summary>
        private static readonly IDictionary<double, double> _Log2Cache = new Dictionary<double, double>();
        /// <summary>
        /// Memo for Quick2Pow, keyed by the exact exponent.
        /// </summary>
        private static readonly IDictionary<double, double> _Exp2Cache = new Dictionary<double, double>();

        public const double DoubleZero = 0.0;
        public const double DoubleOne = 1.0;
        public const double DoubleTwo = 2.0;

        /// <summary>
        /// m must lie in 0..1 and u above 0 up to 1, since a u of zero would make the factor
        /// infinite. For example, m 0.9 and u 0.01 give a factor of 90.
        /// </summary>
        public static double CalculateBayesFactor(double m, double u) {
            if (m > DoubleOne || m < DoubleZero) {
                throw new ArgumentOutOfRangeException(nameof(m), $"{nameof(m)} must be between 0.0 and 1.0");
            }
            if (u > DoubleOne || u <= DoubleZero) {
                throw new ArgumentOutOfRangeException(nameof(u), $"{nameof(u)} must be above 0.0 and at most 1.0");
            }
            return SafeDivision(m, u);
        }

        public static double CalculatePartialWeight(double m, double u) {
            // Example: m 0.9 and u 0.01 give factor 90 and weight log2 90 ≈ 6.49.
            return CalculatePartialWeight(CalculateBayesFactor(m, u));
        }

        public static double CalculatePartialWeight(double K) {
            // A factor of 1 gives weight 0, and a factor below 1 gives a negative weight. A factor
            // of 0 or less also returns 0, because QuickLog2 does.
            return QuickLog2(K);
        }

        public static double SumPartialWeights(params double[] partialWeights) {
            // A null array sums to 0, as does an empty one.
            return partialWeights?.Sum() ?? 0;
        }

        public static double CalculateMatchProbability(double finalWeight) {
            // Maps log2 odds back to a probability: weight 0 gives 0.5, weight 3 gives 8/9 ≈ 0.889
            // and weight -3 gives 1/9 ≈ 0.111. A weight large enough for 2^w to become infinite
            // makes SafeDivision throw NotFiniteNumberException.
            double exp2 = Quick2Pow(finalWeight);
            return SafeDivision(exp2, DoubleOne + exp2);
        }

        public static double EstimateRandomMatchProbability(int lcount, int rcount) {
            double probability = DoubleZero;
            // The result min/(l*r) equals 1/max(l, r): counts 10 and 20 give 10/200 = 0.05. Any
            // count of zero or less gives 0, and so does 1 by 1, where product and minimum are
            // equal.
            if (lcount > 0 && rcount > 0) {
                int min = Math.Min(lcount, rcount);
                // The product is formed in double so large counts do not overflow int.
                double max = (double)lcount * rcount;
                if (max > min) {
                    probability = SafeDivision(min, max);
                }
            }
            return probability;
        }

        public static double EstimatePriorWeight(int lcount, int rcount) {
            double partialWeight = DoubleZero;
            double p = EstimateRandomMatchProbability(lcount, rcount);
            if (IsPracticallyZero(p) == false) {
                // Turns p into log2 odds: p 0.05 gives 0.05/0.95 ≈ 0.0526, about -4.25. A p of 0
                // leaves the prior weight at 0.
                partialWeight = QuickLog2(SafeDivision(p, DoubleOne - p));
            }
            return partialWeight;
        }

        internal static double SafeDivision(decimal dividend, decimal divisor) {
            return SafeDivision(Convert.ToDouble(dividend), Convert.ToDouble(divisor));
        }

        internal static double SafeDivision(double dividend, double divisor) {
            // NaN or infinite operands throw rather than spreading into later results.
            if (double.IsNaN(dividend) || double.IsInfinity(dividend)) {
                throw new NotFiniteNumberException(nameof(dividend));
            }
            if (double.IsNaN(divisor) || double.IsInfinity(divisor)) {
                throw new NotFiniteNumberException(nameof(divisor));
            }
            // A zero divisor is swapped for double.Epsilon, so 0 over 0 returns 0 instead of NaN.
            if (IsPracticallyZero(divisor)) {
                divisor = double.Epsilon;
            }
            return dividend / divisor;
        }

        internal static double SafeDivision(int dividend, int divisor) {
            // Multiplying by 1.0 moves both ints to double before dividing, so 1 over 4 gives
            // 0.25, not 0.
            return SafeDivision(dividend * DoubleOne, divisor * DoubleOne);
        }

        internal static double SafeInverse(decimal number) {
            return SafeDivision(DoubleOne, Convert.ToDouble(number));
        }

        internal static double SafeInverse(double number) {
            return SafeDivision(DoubleOne, number);
        }

        internal static double SafeInverse(int number) {
            return SafeDivision(DoubleOne, Convert.ToDouble(number));
        }

        /// <summary>
        /// Only 0 and -0 lie strictly between -Epsilon and Epsilon, so in effect this tests for
        /// exact zero.
        /// </summary>
        public static bool IsPracticallyZero(double number) {
            // double.Epsilon : number representing the smallest positive System.Double value greater than zero. 
            return number > -double.Epsilon && number < double.Epsilon;
        }

        /// <summary>
        /// Returns its input unchanged when it is finite and in 0..1, so it can wrap an expression
        /// inline.
        /// </summary>
        public static double ValidateProbability(double number) {
            if (double.IsNaN(number) || double.IsInfinity(number)) {
                throw new NotFiniteNumberException(nameof(number));
            }
            if (number < 0 || number > 1) {
                throw new ArgumentOutOfRangeException(nameof(number), $"{nameof(number)} must be between 0.0 and 1.0");
            }
            return number;
        }

        internal static double Quick2Pow(double exp) {
            double value;
            // The first call for an exponent computes and stores the power; later calls with the
            // identical double read the stored value.
            if (_Exp2Cache.TryGetValue(exp, out value) == false) {
                value = Math.Pow(DoubleTwo, exp);
                _Exp2Cache.Add(exp, value);
            }
            return value;
        }

        internal static double QuickLog2(double a) {
            double log = 0;
            // Zero, negative and NaN arguments return 0 without touching the cache.
            if (a > 0) {
                if (_Log2Cache.TryGetValue(a, out log) == false) {
                    log = Math.Log(a, DoubleTwo);
                    _Log2Cache.Add(a, log);
                }
            }
            return log;
        }

        internal static bool IsInsideRange(decimal number, decimal? min, decimal? max) {
            // A null bound leaves that side open; both ends are inclusive here and exclusive in
            // the Exclusive variants.
            return (min == null || number >= min) && (max == null || number <= max);
        }

        internal static bool IsInsideRangeExclusive(decimal number, decimal? min, decimal? max) {
            return (min == null || number > min) && (max == null || number < max);
        }

        internal static bool IsInsideRange(double number, double? min, double? max) {
            return (min == null || number >= min) && (max == null || number <= max);
        }

        internal static bool IsInsideRangeExclusive(double number, double? min, double? max) {
            return (min == null || number > min) && (max == null || number < max);
        }

        internal static bool IsInsideRange(int number, int? min, int? max) {
            return (min == null || number >= min) && (max == null || number <= max);
        }

        internal static bool IsInsideRangeExclusive(int number, int? min, int? max) {
            return (min == null || number > min) && (max == null || number < max);
        }

        internal static bool IsInsideRange(DateTime date, DateTime? minDate, DateTime? maxDate) {
            return (minDate == null || date >= minDate) && (maxDate == null || date <= maxDate);
        }

        internal static bool IsInsideRangeExclusive(DateTime date, DateTime? minDate, DateTime? maxDate) {
            return (minDate == null || date > minDate) && (maxDate == null || date < maxDate);
        }

        /// <summary>
        /// TimeSpan bounds are not nullable, so both ends always apply.
        /// </summary>
        internal static bool IsInsideRange(TimeSpan span, TimeSpan min, TimeSpan max) {
            return span >= min && span <= max;
        }

        internal static bool IsInsideRangeExclusive(TimeSpan span, TimeSpan min, TimeSpan max) {
            return span > min && span < max;
        }

        internal static decimal CalculateDistance(decimal? x, decimal? y) {
            decimal? distance = null;
            // A null operand, or an overflowing subtraction such as decimal.MaxValue minus
            // decimal.MinValue, yields decimal.MaxValue, which EstimateFuzzyProbability rejects.
            if (x != null && y != null) {
                try {
                    distance = Math.Abs(x.Value - y.Value);
                } catch (OverflowException) {
                }
            }
            return distance ?? decimal.MaxValue;
        }

        internal static double CalculateDistance(double? x, double? y) {
            double? distance = null;
            if (x != null && y != null) {
                distance = Math.Abs(x.Value - y.Value);
                // Infinite differences are capped at double.MaxValue, the same value returned when
                // either operand is null.
                if (distance != null && double.IsInfinity(distance.Value)) {
                    distance = double.MaxValue;
                }
            }
            return distance ?? double.MaxValue;
        }

        internal static int CalculateDistance(int? x, int? y) {
            int? distance = null;
            if (x != null && y != null) {
                try {
                    // checked makes the subtraction throw on overflow, and Math.Abs(int.MinValue)
                    // throws as well; both cases end at int.MaxValue.
                    distance = Math.Abs(checked(x.Value - y.Value));
                } catch (OverflowException) {
                }
            }
            return distance ?? int.MaxValue;
        }

        internal static TimeSpan CalculateDistance(DateTime? x, DateTime? y) {
            TimeSpan? distance = null;
            if (x != null && y != null) {
                // Only the date parts are subtracted, so the distance is a whole number of days.
                long xticks = x.Value.Date.Ticks;
                long yticks = y.Value.Date.Ticks;
                try {
                    long deltaTicks = Math.Abs(checked(xticks - yticks));
                    distance = TimeSpan.FromTicks(deltaTicks);
                } catch (OverflowException) {
                }
            }
            return distance ?? TimeSpan.MaxValue;
        }

        internal static int CalculateEditDistance(string x, string y, StringMatchingOptions options) {
            return LevenshteinDistanceEqualityComparer.CalculateEditDistance(x, y, options);
        }

        internal static double ConvertEditDistanceToSimilarity(int editDistance, int xlength, int ylength) {
            // Normalizes by the longer string: distance 2 between lengths 8 and 10 gives 1 - 2/10
            // = 0.8. Two empty strings give 0/0, which SafeDivision turns into 0, so their
            // similarity is 1.
            return DoubleOne - SafeDivision(editDistance, Math.Max(xlength, ylength));
        }

        internal static double CalculateSimilarity(double distance, double x, double y) {
            // Normalizes by the larger magnitude, so distance 1 between 99 and 100 gives 0.99.
            return DoubleOne - SafeDivision(distance, Math.Max(Math.Abs(x), Math.Abs(y)));
        }

        internal static double? EstimateOneInProbability(decimal? min, decimal? max) {
            // A tolerance of one unit makes the result 1 over the range width.
            return EstimateFuzzyProbability(decimal.One, min, max);
        }

        /// <summary>
        /// <para>
        /// When dealing with numbers, the ranges are commonly integers, but they can be represented as float or decimal.
        /// For a continuous random variable the probability of any single value is zero by definition.
        /// Those two fact implies that it is meaningless to talk about the probability of a number match.
        /// Yet, logically a match is more noticeable if the number is rare, shared by a few records. 
        /// e.g. a match of a range value of 0..100 common to all records is worth less than a 100 among only 3 records.
        /// e.g. a match of a range value of 0..1'000'000 is worth more than a match in a value range of 0..10
        /// The distance is considered a reverse percentage of match.
        /// A distance value of 3.33 (of a range of 0..1'000'000) is 0.0000033% match, therefore the inverse is of 30303.03 1 in X probability.
        /// The comparand here is 1 / (min - max) as a probability of falling in that range ignoring randomness. 
        /// </para>
        /// </summary>
        internal static double? EstimateFuzzyProbability(decimal tolerance, decimal? min, decimal? max) {
            double? probability = null;
            decimal distance = CalculateDistance(min, max);
            // The width is |max - min|. The result is null when a bound is missing or the
            // subtraction overflows (both give decimal.MaxValue, which the exclusive check
            // rejects), when the width is 0, or when the tolerance is negative or wider than the
            // range. Example: tolerance 5 over 0..1000 gives 0.005.
            if (IsInsideRangeExclusive(distance, decimal.Zero, decimal.MaxValue) && IsInsideRange(tolerance, decimal.Zero, distance)) {
                probability = SafeDivision(tolerance, distance);
            }
            return probability;
        }

        internal static double? EstimateOneInProbability(double? min, double? max) {
            return EstimateFuzzyProbability(DoubleOne, min, max);
        }

        internal static double? EstimateFuzzyProbability(double tolerance, double? min, double? max) {
            double? probability = null;
            // Same rules in double: a missing bound gives double.MaxValue and an infinite width is
            // capped to it, so both yield null.
            double distance = CalculateDistance(min, max);
            if (IsInsideRangeExclusive(distance, DoubleZero, double.MaxValue) && IsInsideRange(tolerance, DoubleZero, distance)) {
                probability = SafeDivision(tolerance, distance);
            }
            return probability;
        }

        internal static double? EstimateOneInProbability(int? min, int? max) {
            return EstimateFuzzyProbability(1, min, max);
        }

        internal static double? EstimateFuzzyProbability(int tolerance, int? min, int? max) {
            double? probability = null;
            // A width equal to int.MaxValue is handled like a missing bound or overflow and yields
            // null.
            int distance = CalculateDistance(min, max);
            if (IsInsideRangeExclusive(distance, 0, int.MaxValue) && IsInsideRange(tolerance, 0, distance)) {
                probability = SafeDivision(tolerance, distance);
            }
            return probability;
        }

        internal static double? EstimateOneInProbability(DateTime? minDate, DateTime? maxDate) {
            double? probability = null;
            if (minDate != null && maxDate != null) {
                TimeSpan distance = CalculateDistance(minDate, maxDate);
                // Needs both bounds and a span of more than one day, so bounds exactly one day
                // apart give null; bounds 365 days apart give 1/365 ≈ 0.00274.
                if (IsInsideRangeExclusive(distance, TimeSpan.Zero, TimeSpan.MaxValue) && distance.TotalDays > DoubleOne) {
                    probability = SafeDivision(DoubleOne, distance.TotalDays);
                }
            }
            return probability;
        }
    }
}
