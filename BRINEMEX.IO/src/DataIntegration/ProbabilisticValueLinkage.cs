/*
 * Scores how strongly one stored value agrees with one incoming value, as a log2 partial weight
 * for probabilistic record linkage. The entry CalculatePartialWeight first handles pairs where
 * only one side has data and pairs that are not the same field. It then picks a type-specific
 * routine from the runtime interface of the left value. Each routine reduces the pair to a
 * MatchLevel (exact, fuzzy, one-sided or none), sometimes with a custom u probability derived from
 * the field's declared range. It passes both to the shared overload, which looks up a Bayes factor
 * in NumberTable and takes its log2 through ProbabilityCalc. On the left side, the Default stands
 * in whenever Value is null.
 */
namespace BRINEMEX.IO.DataIntegration {
    using System;
    using System.Diagnostics;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Utilities;
    using BRINEMEX.Utilities.Tools;

    public static class ProbabilisticValueLinkage {
        /// <summary>
        /// Trace source named PSL; in this class only TraceVerbose writes to it.
        /// </summary>
        private static readonly TraceSource _ts = new TraceSource("PSL");

        /// <summary>
        /// Presence is tested before identity, so a pair where only one side carries data scores
        /// OneSided even if IDs or types differ. Example: an lhs with only a Default and an rhs
        /// whose Value is all spaces give true versus false, hence OneSided.
        /// </summary>
        internal static double CalculatePartialWeight(IValueItem lhs, IValueData rhs, IDataIntegrationContext integrationContext) {
            double? weight;
            // Presence on the left counts ObjectString or Default, while on the right only a
            // non-blank Value counts.
            if (HasValueOrDefault(lhs) != HasValue(rhs)) {
                weight = CalculatePartialWeight(MatchLevel.OneSided);
            } else
            if (lhs != null && rhs != null && lhs.ID == rhs.ID && lhs.Type == rhs.Type) {
                // Reached only when presence agrees and both sides share ID and Type; dispatch
                // follows the runtime interface of lhs, and a value matching none of these cases
                // raises NotImplementedException naming its Type.
                switch (lhs) {
                    case IValueBoolean lb:
                        weight = CalculatePartialWeightImpl(lb, rhs, integrationContext);
                        break;
                    case IValueDate lb:
                        weight = CalculatePartialWeightImpl(lb, rhs, integrationContext);
                        break;
                    case IValueDecimal lb:
                        weight = CalculatePartialWeightImpl(lb, rhs, integrationContext);
                        break;
                    case IValueEnum lb:
                        weight = CalculatePartialWeightImpl(lb, rhs, integrationContext);
                        break;
                    case IValueFloat lb:
                        weight = CalculatePartialWeightImpl(lb, rhs, integrationContext);
                        break;
                    case IValueInteger lb:
                        weight = CalculatePartialWeightImpl(lb, rhs, integrationContext);
                        break;
                    case IValueString lb:
                        weight = CalculatePartialWeightImpl(lb, rhs, integrationContext);
                        break;
                    default:
                        throw new NotImplementedException($"{lhs?.Type}");
                }
            } else {
                // A null side, or a differing ID or Type with matching presence, scores as
                // NoMatch.
                weight = CalculatePartialWeight(MatchLevel.NoMatch);
            }
            // Every branch assigns weight, so this only unwraps the nullable.
            return weight.GetValueOrDefault();
        }

        internal static double CalculatePartialWeightImpl(IValueString lhs, IValueData rhs, IDataIntegrationContext integrationContext) {
            MatchLevel level = MatchLevel.NoMatch;
            // Whitespace-only text counts as empty here, the same test HasValue applies to the
            // right side.
            string string1 = lhs.Value ?? Conversion.ConvertToString(lhs.Default);
            string string2 = rhs?.Value;
            bool notEmpty1 = string.IsNullOrWhiteSpace(string1) == false;
            bool notEmpty2 = string.IsNullOrWhiteSpace(string2) == false;
            // customU stays null on every path, so strings never pass a custom u to
            // GetBayesFactor.
            double? customU = null;
            if (notEmpty1 != notEmpty2) {
                level = MatchLevel.OneSided;
            } else
            if (notEmpty1) {
                // Only two filled strings reach the edit distance; two blank strings stay NoMatch.
                int editDistance = ProbabilityCalc.CalculateEditDistance(string1, string2, StructureIntegration.StringMatchingOptions);
                if (editDistance == 0) {
                    level = MatchLevel.ExactMatch;
                } else
                if (string.IsNullOrEmpty(lhs.Mask) && ProbabilityCalc.ConvertEditDistanceToSimilarity(editDistance, string1.Length, string2.Length) >= NumberTable.FuzzyStringSimilarityThreshold) {
                    level = MatchLevel.FuzzyMatch;
                }
            }
            return CalculatePartialWeight(level, customU);
        }

        internal static double CalculatePartialWeightImpl(IValueDecimal lhs, IValueData rhs, IDataIntegrationContext integrationContext) {
            MatchLevel level = MatchLevel.NoMatch;
            decimal? value1 = lhs.Value ?? Conversion.ConvertToDecimal(lhs.Default);
            decimal? value2 = Conversion.ConvertToDecimal(rhs?.Value);
            double? pOneInRange = null;
            if (value1.HasValue != value2.HasValue) {
                level = MatchLevel.OneSided;
            } else
            if (value1.HasValue) {
                // Only the incoming value is checked against MinValue..MaxValue, with a null bound
                // leaving that side open; an out-of-range rhs stays NoMatch even when it equals
                // lhs.
                if (ProbabilityCalc.IsInsideRange(value2.GetValueOrDefault(), lhs.MinValue, lhs.MaxValue)) {
                    decimal distance = ProbabilityCalc.CalculateDistance(value1, value2);
                    if (distance == decimal.Zero) {
                        level = MatchLevel.ExactMatch;
                        // For an exact hit, u is one over the range width: MinValue 0 and MaxValue
                        // 100 give 1/100 = 0.01. With a bound missing, u is null.
                        pOneInRange = ProbabilityCalc.EstimateOneInProbability(lhs.MinValue, lhs.MaxValue);
                    } else
                    if (distance <= NumberTable.MaxToleranceCurrency) {
                        level = MatchLevel.FuzzyMatch;
                        // Fuzzy hits use tolerance over width instead: were the tolerance 5 over
                        // 0..1000, u would be 0.005.
                        pOneInRange = ProbabilityCalc.EstimateFuzzyProbability(NumberTable.MaxToleranceCurrency, lhs.MinValue, lhs.MaxValue);
                    }
                }
            }
            return CalculatePartialWeight(level, pOneInRange);
        }

        internal static double CalculatePartialWeightImpl(IValueInteger lhs, IValueData rhs, IDataIntegrationContext integrationContext) {
            MatchLevel level = MatchLevel.NoMatch;
            int? value1 = lhs.Value ?? Conversion.ConvertToInteger(lhs.Default);
            int? value2 = Conversion.ConvertToInteger(rhs?.Value);
            double? pOneInRange = null;
            if (value1.HasValue != value2.HasValue) {
                level = MatchLevel.OneSided;
            } else
            if (value1.HasValue) {
                if (ProbabilityCalc.IsInsideRange(value2.GetValueOrDefault(), lhs.MinValue, lhs.MaxValue)) {
                    int distance = ProbabilityCalc.CalculateDistance(value1, value2);
                    // SelectCheck inputs know only exact or no match and never pass a range-based
                    // u. Other integers follow the decimal scheme, with MaxToleranceInteger as the
                    // tolerance.
                    if (lhs.Input == InputType.SelectCheck) {
                        if (distance == 0) {
                            level = MatchLevel.ExactMatch;
                        }
                    } else
                    if (distance == 0) {
                        level = MatchLevel.ExactMatch;
                        pOneInRange = ProbabilityCalc.EstimateOneInProbability(lhs.MinValue, lhs.MaxValue);
                    } else
                    if (distance <= NumberTable.MaxToleranceInteger) {
                        level = MatchLevel.FuzzyMatch;
                        pOneInRange = ProbabilityCalc.EstimateFuzzyProbability(NumberTable.MaxToleranceInteger, lhs.MinValue, lhs.MaxValue);
                    }
                }
            }
            return CalculatePartialWeight(level, pOneInRange);
        }

        internal static MatchLevel GetMatchLevel(IValueInteger lhs, IValueData rhs, IDataIntegrationContext integrationContext) {
            // Only SelectCheck integers are accepted; a null lhs also fails, because its Input
            // then reads as null.
            if (lhs?.Input != InputType.SelectCheck) {
                throw new InvalidOperationException($"{nameof(GetMatchLevel)}");
            }

            MatchLevel level = MatchLevel.NoMatch;
            int? value1 = lhs.Value ?? Conversion.ConvertToInteger(lhs.Default);
            int? value2 = Conversion.ConvertToInteger(rhs?.Value);
            if (value1.HasValue != value2.HasValue) {
                level = MatchLevel.OneSided;
            } else
            if (value1.HasValue) {
                if (value1.Value == value2.GetValueOrDefault()) {
                    level = MatchLevel.ExactMatch;
                }
            }
            return level;
        }

        /// <summary>
        /// Enum values are compared as ushort codes under the same presence rules as the other
        /// types, and there is no fuzzy level.
        /// </summary>
        internal static MatchLevel GetMatchLevel(IValueEnum lhs, IValueData rhs, IDataIntegrationContext integrationContext) {
            MatchLevel level = MatchLevel.NoMatch;
            ushort? value1 = lhs.Value ?? Conversion.ConvertToUShort(lhs.Default);
            ushort? value2 = Conversion.ConvertToUShort(rhs?.Value);
            if (value1.HasValue != value2.HasValue) {
                level = MatchLevel.OneSided;
            } else
            if (value1.HasValue) {
                if (value1.Value == value2.GetValueOrDefault()) {
                    level = MatchLevel.ExactMatch;
                }
            }
            return level;
        }

        internal static double CalculatePartialWeightImpl(IValueEnum lhs, IValueData rhs, IDataIntegrationContext integrationContext) {
            // Enums reuse GetMatchLevel and never supply a custom u.
            MatchLevel level = GetMatchLevel(lhs, rhs, integrationContext);
            return CalculatePartialWeight(level);
        }

        internal static double CalculatePartialWeightImpl(IValueBoolean lhs, IValueData rhs, IDataIntegrationContext integrationContext) {
            MatchLevel level = MatchLevel.NoMatch;
            bool? value1 = lhs.Value ?? Conversion.ConvertToBooleanNull(lhs.Default);
            bool? value2 = Conversion.ConvertToBooleanNull(rhs?.Value);
            double? customU = null;
            if (value1.HasValue != value2.HasValue) {
                level = MatchLevel.OneSided;
            } else
            if (value1.HasValue) {
                if (value1.Value == value2.GetValueOrDefault()) {
                    level = MatchLevel.ExactMatch;
                    // Two random booleans agree one time in two, so exact agreement uses u = 1/2 =
                    // 0.5; disagreement stays NoMatch.
                    customU = ProbabilityCalc.SafeInverse(2);
                }
            }
            return CalculatePartialWeight(level, customU);
        }

        internal static double CalculatePartialWeightImpl(IValueFloat lhs, IValueData rhs, IDataIntegrationContext integrationContext) {
            MatchLevel level = MatchLevel.NoMatch;
            double? value1 = lhs.Value ?? Conversion.ConvertToFloat(lhs.Default);
            double? value2 = Conversion.ConvertToFloat(rhs?.Value);
            double? pOneInRange = null;
            if (value1.HasValue != value2.HasValue) {
                level = MatchLevel.OneSided;
            } else
            if (value1.HasValue) {
                if (ProbabilityCalc.IsInsideRange(value2.GetValueOrDefault(), lhs.MinValue, lhs.MaxValue)) {
                    double distance = ProbabilityCalc.CalculateDistance(value1, value2);
                    // Both values zero is caught here as exact, so the later similarity never
                    // divides zero by zero.
                    if (ProbabilityCalc.IsPracticallyZero(distance)) {
                        level = MatchLevel.ExactMatch;
                        pOneInRange = ProbabilityCalc.EstimateOneInProbability(lhs.MinValue, lhs.MaxValue);
                    } else
                    if (ProbabilityCalc.CalculateSimilarity(distance, value1.Value, value2.Value) >= NumberTable.FuzzyFloatSimilarityThreshold) {
                        level = MatchLevel.FuzzyMatch;
                        // Fuzzy float hits reuse the one-in-range u rather than a tolerance-based
                        // one.
                        pOneInRange = ProbabilityCalc.EstimateOneInProbability(lhs.MinValue, lhs.MaxValue);
                    }
                }
            }
            return CalculatePartialWeight(level, pOneInRange);
        }

        internal static double CalculatePartialWeightImpl(IValueDate lhs, IValueData rhs, IDataIntegrationContext integrationContext) {
            MatchLevel level = MatchLevel.NoMatch;
            DateTime? value1 = lhs.Value ?? Conversion.ConvertToDateNull(lhs.Default);
            DateTime? value2 = Conversion.ConvertToDateNull(rhs?.Value);
            double? pOneInRange = null;
            if (value1.HasValue != value2.HasValue) {
                level = MatchLevel.OneSided;
            } else
            if (value1.HasValue) {
                // Only the calendar date is compared, so different times on the same day still
                // match exactly; dates have no fuzzy level and no range check on rhs.
                if (DateTime.Equals(value1.Value.Date, value2.GetValueOrDefault().Date)) {
                    level = MatchLevel.ExactMatch;
                    // u is one over the day count between MinDate and MaxDate, so bounds 365 days
                    // apart give about 0.00274.
                    pOneInRange = ProbabilityCalc.EstimateOneInProbability(lhs.MinDate, lhs.MaxDate);
                }
            }
            return CalculatePartialWeight(level, pOneInRange);
        }

        /// <summary>
        /// The weight is the log2 of the Bayes factor: a factor of 8 yields +3 and 0.125 yields -3.
        /// </summary>
        internal static double CalculatePartialWeight(MatchLevel level, double? customU = null) {
            double bayesFactor = NumberTable.GetBayesFactor(level, customU);
            return ProbabilityCalc.CalculatePartialWeight(bayesFactor);
        }

        internal static bool HasValueOrDefault(IValueItem item) {
            // Judges presence by ObjectString or a non-null Default, not by a typed Value.
            return item != null && (string.IsNullOrWhiteSpace(item.ObjectString) == false || item.Default != null);
        }

        internal static bool HasValue(IValueData data) {
            return string.IsNullOrWhiteSpace(data?.Value) == false;
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are dropped from builds that
        /// lack the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        private static void TraceVerbose(string message) {
            _ts.TraceEvent(TraceEventType.Verbose, 0, message);
        }

        /// <summary>
        /// Keeps the first three characters and appends *** when more followed, unless
        /// configuration reports debug mode: 'abcdef' becomes 'abc***' and 'abc' stays 'abc'. Null
        /// or empty input comes back as is.
        /// </summary>
        private static string Mask(string value) {
            string newValue = value;
            if (string.IsNullOrEmpty(value) == false && ConfigValues.Instance.IsDebug == false) {
                int length = Math.Min(3, value.Length);
                string mask = length < value.Length ? "***" : string.Empty;
                newValue = value.Substring(0, length) + mask;
            }
            return newValue;
        }
    }
}
