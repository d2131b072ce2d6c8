using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Parsers;

/// <summary>
/// Helper class to manage the contextual availability of global variables.
/// </summary>
public static class GlobalResolver
{
	/// <summary> Granted a specific context with a facility to retrieve objects by key, returns the value represented by that object.
	/// </summary>
	/// <param name="globals">Any collection of <see cref="IGlobalValue"/> objects to be consulted for a value.</param>
	/// <param name="key">The key associated with the value to be exposed.</param>
	/// <returns>The <see cref="object"/> representation of the properly scaped external value.</returns>
	public static object GetValue(IEnumerable<IGlobalValue> globals, string key)
	{
		var q = globals.FirstOrDefault(q => q.Key == key);

		if( q == null )
		{
			return null;
		}

		return q.Value;
	}
}
