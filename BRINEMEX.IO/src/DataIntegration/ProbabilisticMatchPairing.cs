/*
 * Pairs a left index with a right index and carries an optional match probability and partial
 * weight. Sorting with CompareTo puts the highest probability first, then the highest weight, then
 * the lower indices. Each score stays null until it is set, and reading it before then throws
 * InvalidOperationException.
 */
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using BRINEMEX.Infrastructure;

namespace BRINEMEX.IO.DataIntegration
{
	public struct ProbabilisticMatchPairing : IComparable<ProbabilisticMatchPairing>, IEquatable<ProbabilisticMatchPairing>
	{
		private readonly int lIndex;
		private readonly int rIndex;
		private double? _PartialWeight;
		private double? _MatchProbability;

		public ProbabilisticMatchPairing(int lIndex, int rIndex)
		{
			this.lIndex = lIndex;
			this.rIndex = rIndex;
			this._PartialWeight = null;
			this._MatchProbability = null;
		}

		public readonly int LIndex => lIndex;
		public readonly int RIndex => rIndex;
		/// <summary>
		/// Because this is a mutable struct, setting a score on a copy, such as a list element read
		/// by value, leaves the stored pairing unchanged.
		/// </summary>
		public double PartialWeight { get => this._PartialWeight ?? throw new InvalidOperationException(); set { _PartialWeight = value; } }
		public double MatchProbability { get => this._MatchProbability ?? throw new InvalidOperationException(); set { _MatchProbability = value; } }

		public int CompareTo(ProbabilisticMatchPairing other)
		{
			int i = 0;
			// Only this pairing's fields are checked, so reading other's unset score throws;
			// pairings sorted together must all have the same scores set.
			if (_MatchProbability != null)
			{
				// Example: 0.9 against 0.4 returns -1, so the 0.9 pairing sorts first.
				i = CompareDescending(MatchProbability, other.MatchProbability);
				if (i != 0) return i;
			}
			if (_PartialWeight != null)
			{
				i = CompareDescending(PartialWeight, other.PartialWeight);
				if (i != 0) return i;
			}
			// Score ties fall back to the indices, giving a fixed order: (2,5) sorts before (2,7).
			i = CompareAscending(LIndex, other.LIndex);
			if (i != 0) return i;
			i = CompareAscending(RIndex, other.RIndex);
			return i;
		}


		/// <summary>
		/// NaN makes both comparisons false, so it compares as equal to every value.
		/// </summary>
		private int CompareDescending(double x, double y)
		{
			if (x < y)
			{
				return 1;
			}
			else if (x > y)
			{
				return -1;
			}
			return 0;
		}

		private int CompareAscending(int x, int y)
		{
			if (x < y)
			{
				return -1;
			}
			else if (x > y)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Equality is true only when both indices are equal and each score is either unset on
		/// both pairings or set to the same value on both.
		/// </summary>
		public bool Equals(ProbabilisticMatchPairing other) => _MatchProbability == other._MatchProbability && _PartialWeight == other._PartialWeight && lIndex == other.lIndex && rIndex == other.rIndex;
	}
}
