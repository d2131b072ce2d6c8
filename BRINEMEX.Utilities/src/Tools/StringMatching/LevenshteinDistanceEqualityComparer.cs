/*
 * Treats two strings as equal when their edit distance, after optional normalization by
 * StringMatchingHelpers, is small compared with the longer string. The static
 * CalculateEditDistance overloads and the Equals override share one dynamic-programming routine.
 * Equals divides that distance by the longer normalized length and accepts ratios at or below a
 * threshold that defaults to 0.3. Options are fixed when the comparer is built, while the
 * threshold can be given to the constructor or changed later through the threshold property.
 */
using System;
using System.Collections.Generic;

namespace BRINEMEX.Utilities.Tools.StringMatching;

/// <summary>
/// Performs string equality comparison optionally using a Levenshtein Edit Distance comparison.
/// </summary>
public class LevenshteinDistanceEqualityComparer
			: EqualityComparer<string>
{
	#region Construct(-ion)

	public LevenshteinDistanceEqualityComparer()
		: this(null, StringMatchingOptions.None)
	{ }
	public LevenshteinDistanceEqualityComparer(StringMatchingOptions options)
		: this(null, options)
	{ }
	/// <summary>
	/// A supplied threshold must lie between 0 and 1 inclusive, or an ArgumentException carrying
	/// the value is thrown; passing null keeps the 0.3 default.
	/// </summary>
	public LevenshteinDistanceEqualityComparer(float? threshold, StringMatchingOptions options = StringMatchingOptions.None)
	{
		Options = options;
		if( threshold.HasValue )
		{
			if( threshold.Value < ZeroF || threshold.Value > OneF )
				throw new ArgumentException(threshold.Value.ToString());
			_Threshold = threshold.Value;
		}
	}
	#endregion Construct(-ion)

	#region Shared with CalculateEditDistance
	public static int CalculateEditDistance(string x, string y)
	{
		return CalculateEditDistance(x, y, StringMatchingOptions.None);
	}
	/// <summary>
	/// Null or empty inputs are answered before any normalization, so the result is the raw length
	/// of the other string; for example, null and "abc" give 3.
	/// </summary>
	public static int CalculateEditDistance(string x, string y, StringMatchingOptions options)
	{
		if( x == y ) return 0;
		if( string.IsNullOrEmpty(x) )
		{
			return !string.IsNullOrEmpty(y) ? y.Length : 0;
		}
		else if( string.IsNullOrEmpty(y) )
		{
			return x.Length;
		}
		string normal_x = StringMatchingHelpers.NormalizeString(x, options);
		string normal_y = StringMatchingHelpers.NormalizeString(y, options);
		return _CalculateEditDistanceImpl(normal_x, normal_y);
	}
	private static int _CalculateEditDistanceImpl(string x_, string y_)
	{
		int x_length = x_.Length;
		int y_length = y_.Length;
		// create the table of integer distances
		var d = new int[(x_length + 1), (y_length + 1)];

		// initialize the top and left of the table to 0, 1, 2, ...
		for( int i = 0; i <= x_length; d[i, 0] = i++) ;
		for( int j = 0; j <= y_length; d[0, j] = j++) ;

		// compute the distances
		for( int i = 1; i <= x_length; ++i )
		{
			for( int j = 1; j <= y_length; ++j )
			{
				int subst_cost = (y_[j - 1] == x_[i - 1]) ? 0 : 1;
				// Each cell takes the cheapest of a deletion, an insertion, or a substitution that
				// costs 1 only when the characters differ; "kitten" to "sitting" ends at 3.
				d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + subst_cost);
			}
		}

		// that's it
		return d[x_length, y_length];
	}
	#endregion Shared with CalculateEditDistance

	#region Overrides

	public override bool Equals(string x, string y)
	{
		// Null and empty count as equal to each other, but never as equal to a non-empty string.
		if( x == y ) return true;
		if( string.IsNullOrEmpty(x) )
		{
			return string.IsNullOrEmpty(y);
		}
		else if( string.IsNullOrEmpty(y) )
		{
			return false;
		}
		// normalize
		string normal_x = StringMatchingHelpers.NormalizeString(x, this.Options);
		string normal_y = StringMatchingHelpers.NormalizeString(y, this.Options);
		// estimate/calculate
		int edit_distance = _CalculateEditDistanceImpl(normal_x, normal_y);
		if( edit_distance == 0 ) return true;
		// compare against a good distance threshold
		int x_length = (normal_x ?? string.Empty).Length;
		int y_length = (normal_y ?? string.Empty).Length;
		float nearZero = (float)-1e-45;
		float d = (Math.Max(x_length, y_length) + ZeroF);
		if( d > nearZero && d < Single.Epsilon ) d = Single.Epsilon;
		// Without options, "Hello" against "hallo" gives a distance of 1 over length 5, or 0.2,
		// which passes the default 0.3; "kitten" against "sitting" gives 3/7, about 0.43, which
		// fails.
		float dist = edit_distance / d;
		return (dist <= _Threshold);
	}

	public override int GetHashCode(string obj)
	{
		// Every string gets the same hash, so hash-based collections fall back on Equals;
		// near-equal strings could not otherwise be given matching hashes.
		return 0;
	}

	#endregion Overrides

	#region Dependencies

	private float _Threshold = 0.3F;
	public readonly StringMatchingOptions Options;
	private const float OneF = 1;
	private const float ZeroF = 0;

	#endregion Dependencies

	/// <summary>
	/// A new value here changes the ratio used by later Equals calls on this instance.
	/// </summary>
	public float threshold
	{
		get => _Threshold;
		set => _Threshold = value;
	}
}
