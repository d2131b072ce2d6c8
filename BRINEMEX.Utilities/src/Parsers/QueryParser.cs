using System.Collections.Generic;
using System.Linq;

namespace BRINEMEX.Utilities.Parsers;

/// <summary>
/// Extracts the key/value pairs from the provided query string.
/// </summary>
public static class QueryParser
{
	private const char delim = '&';
	private const char sep = ':';

	/// <summary> Coordinates the collection of values from the introduced query string.
	/// </summary>
	/// <param name="input">The query string with a formatting of "delimited" pairs.</param>
	/// <returns>A collection of key/value pairs representing a set of simple name/value pairs.</returns>
	public static IEnumerable<KeyValuePair<string, string>> GetValues(string input)
	{
		if( string.IsNullOrWhiteSpace(input) )
		{
			return Enumerable.Empty<KeyValuePair<string, string>>();
		}

		var toReturn = new List<KeyValuePair<string, string>>();

		if( input.StartsWith("?") )
		{
			input = input.Substring(1);
		}

		foreach( string pair in input.Split(delim) )
		{
			if( pair.Contains(sep) )
			{
				string[] split = pair.Split(new[] { sep }, 2);
				toReturn.Add(new KeyValuePair<string, string>(split[0], split[1]));
			}
		}
		return toReturn;
	}


}
