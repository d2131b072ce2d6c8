/*
 * Supplies the m and u probability pair for each match level and turns it into a Bayes factor
 * through ProbabilityCalc, optionally with a caller-supplied u. It also holds process-wide
 * matching thresholds and prior weights as static settable properties, each starting from its
 * Default constant. NumberTableEntry stores one validated pair and counts as equal to another
 * entry whenever the match level is the same.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.IO.DataIntegration
{
	/// <summary>
	/// Lookup table of match levels, M, and U values representing m over u, bayes factor. Also
	/// holds static attributes    
	/// </summary>
	public class NumberTable
	{
		public const double DefaultMatchProbabilityThreshold = 0.9;
		public const double DefaultHeavyPriorWeight = -19.9999;
		public const double DefaultLightPriorWeight = -2.9999;
		public const decimal DefaultMaxToleranceCurrency = 2m;
		public const int DefaultMaxToleranceInteger = 1;
		public const double DefaultFuzzyStringSimilarityThreshold = 0.7;
		public const double DefaultFuzzyFloatSimilarityThreshold = 0.99;

		public const double DoubleZero = 0;
		public const double DoubleOne = 1;

		/// <summary>
		/// Only these four levels have entries; ExactMatch pairs a high m (0.95) with a tiny u
		/// (0.00001), while OneSided uses equal m and u of 0.5.
		/// </summary>
		private static readonly IDictionary<MatchLevel, NumberTableEntry> _Entries = new Dictionary<MatchLevel, NumberTableEntry>()
		{
			{ MatchLevel.ExactMatch, new NumberTableEntry(MatchLevel.ExactMatch, 0.95, 0.00001) },
			{ MatchLevel.FuzzyMatch, new NumberTableEntry(MatchLevel.FuzzyMatch, 0.25, 0.01) },
			{ MatchLevel.OneSided, new NumberTableEntry(MatchLevel.OneSided, 0.5, 0.5) },
			{ MatchLevel.NoMatch, new NumberTableEntry(MatchLevel.NoMatch, 0.0001, 0.9999) },
		};

		/// <summary>
		/// These statics are shared by every caller in the process, so a change affects all later
		/// reads until it is set back from the matching Default constant.
		/// </summary>
		public static double MatchProbabilityThreshold { get; set; } = DefaultMatchProbabilityThreshold;
		public static double HeavyPriorWeight { get; set; } = DefaultHeavyPriorWeight;
		public static double LightPriorWeight { get; set; } = DefaultLightPriorWeight;
		public static double FuzzyStringSimilarityThreshold { get; set; } = DefaultFuzzyStringSimilarityThreshold;
		public static decimal MaxToleranceCurrency { get; set; } = DefaultMaxToleranceCurrency;
		public static int MaxToleranceInteger { get; set; } = DefaultMaxToleranceInteger;
		public static double FuzzyFloatSimilarityThreshold { get; set; } = DefaultFuzzyFloatSimilarityThreshold;

		public static double GetBayesFactor(MatchLevel level, double? customU = null)
		{
			// Any MatchLevel not in the table makes the indexer throw KeyNotFoundException.
			NumberTableEntry entry = _Entries[level];
			double m = entry.M;
			double u = entry.U;

			if (customU.HasValue)
			{
				double userU = customU.Value;
				// A custom u replaces the table value only when it is not practically zero and
				// lies inside 0..1; any other value is ignored without error. Example: FuzzyMatch
				// with customU 0.05 uses m 0.25 and u 0.05, while customU 0 or 1.5 keeps u 0.01.
				if (!ProbabilityCalc.IsPracticallyZero(userU) && ProbabilityCalc.IsInsideRange(userU, DoubleZero, DoubleOne))
				{
					u = userU;
				}
			}

			return ProbabilityCalc.CalculateBayesFactor(m, u);
		}
	}

	/// <summary>
	/// Provides a pair of numbers to be used for the m over u, Bayes factor table.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("{_DebuggerDisplay,nq}")]
	public sealed class NumberTableEntry : IEquatable<NumberTableEntry>
	{
		/// <summary>
		/// Constructor for NumberTableEntry objects.
		/// </summary>
		public NumberTableEntry(MatchLevel matchLevel, double m, double u)
		{
			this.MatchLevel = matchLevel;
			// Both values pass through ValidateProbability before they are stored, so an entry
			// only ever holds what that check accepts.
			this.M = ProbabilityCalc.ValidateProbability(m);
			this.U = ProbabilityCalc.ValidateProbability(u);
		}

		/// <summary>
		/// Match level key to entries.
		/// </summary>
		public MatchLevel MatchLevel { get; }

		/// <summary>
		/// True match frequency.
		/// </summary>
		public double M { get; }

		/// <summary>
		/// False match frequency.
		/// </summary>
		public double U { get; }

		/// <summary>
		/// Hashes on the level alone to stay consistent with Equals, which ignores M and U; two
		/// entries with the same level but different numbers are therefore equal.
		/// </summary>
		public override int GetHashCode() => (byte)this.MatchLevel;

		public override bool Equals(object obj) => Equals(obj as NumberTableEntry);
		public bool Equals(NumberTableEntry other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			return this.MatchLevel == other.MatchLevel;
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string _DebuggerDisplay => $"{MatchLevel}, m = '{M}', u = '{U}'";
	}
}
