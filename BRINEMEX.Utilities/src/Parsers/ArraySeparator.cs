using System.Collections.Generic;
using System.Text;

namespace BRINEMEX.Utilities.Parsers;

/// <summary>
/// Represents an arbitrarily chosen separator used to represent arrays as a single string.
/// </summary>
public static class ArraySeparator
{
	private const string dlr = "][";
	private const string safe = "] [";
	private const string plr = "::";
	private const string psafe = ": :";

	/// <summary>
	/// Constructs a string to represent an array of strings based on the objects to be put into the array.
	/// </summary>
	/// <param name="strings">The strings to be put into the array.</param>
	/// <returns>A single string representing the input.</returns>
	public static string CreateArray(params string[] strings)
	{
		var sb = new StringBuilder();
		int count = 0;

		foreach( string str in strings )
		{
			if( count++ != 0 )
			{
				sb.Append(dlr);
			}
			sb.Append(CleanForArray(str));
		}

		return sb.ToString();
	}

	/// <summary>
	/// Constructs the array of strings based on the string representation.
	/// </summary>
	/// <param name="input">A string that represents an array.</param>
	/// <returns>An array of strings represented by the input.</returns>
	public static string[] ReturnArray(string input)
	{
		if( string.IsNullOrEmpty(input) )
		{
			return new string[] { };
		}

		return input.Split(new[] { dlr }, System.StringSplitOptions.None);
	}

	/// <summary>
	/// Constructs a string representation of key/value pairs.
	/// </summary>
	/// <param name="pairs">The key/value pairs.</param>
	/// <returns>A string representing the key provided.</returns>
	public static string CreatePairs(IDictionary<string, string> pairs)
	{
		var sb = new StringBuilder();

		foreach( string key in pairs.Keys )
		{
			if( sb.Length > 0 )
			{
				sb.Append(dlr);
			}

			sb.Append(CleanForPair(key));
			sb.Append(plr);
			sb.Append(CleanForPair(pairs[key]));
		}

		return sb.ToString();
	}

	/// <summary>
	/// Constructs a dictionary from its string representation.
	/// </summary>
	/// <param name="input">A string that represents key/value pairs.</param>
	/// <returns>A collection of key/value pairs of strings.</returns>
	public static IDictionary<string, string> ReturnPairs(string input)
	{
		var toReturn = new Dictionary<string, string>();

		if( string.IsNullOrEmpty(input) )
		{
			return toReturn;
		}

		string[] split = input.Split(new[] { dlr }, System.StringSplitOptions.None);

		foreach( string dictPair in split )
		{
			string[] paired = dictPair.Split(new[] { plr }, System.StringSplitOptions.None);
			if( paired.Length == 2 )
			{
				toReturn.Add(paired[0], paired[1]);
			}
		}
		return toReturn;
	}

	private static string CleanForArray(string str)
	{
		if( str == null || !str.Contains(dlr) )
		{
			return str;
		}
		return str.Replace(dlr, safe);
	}

	private static string CleanForPair(string str)
	{
		if( str == null || !(str.Contains(dlr) || str.Contains(plr)) )
		{
			return str;
		}
		return str.Replace(dlr, safe).Replace(plr, psafe);
	}

}
