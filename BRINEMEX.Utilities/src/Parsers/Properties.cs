using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Parsers;

/// <summary>
/// Provides utilities to expose properties for access by external tools.
/// </summary>
public static class Properties
{
	/// <summary>
	/// Retrieves the validation property value matching the type specified.
	/// </summary>
	/// <param name="properties">The collection of validation properties.</param>
	/// <param name="type">The type of <see cref="ValueValidationType"/> to search for.</param>
	/// <param name="filter">Determines if conditional validation should be excluded.</param>
	/// <returns>The value of the property.</returns>
	public static object GetValidation(IEnumerable<IValidationProperty> properties, 
		ValueValidationType type, bool filter = false)
	{
		object value;

		if( !HasValidation(properties, type, filter, out value) )
		{
			return null;
		}

		return value;
	}

	/// <summary> Confirms is the introduced collection of properties contains a property.
	/// </summary>
	/// <param name="properties">The collection of validation properties.</param>
	/// <param name="type">The type of <see cref="ValueValidationType"/> to search for.</param>
	/// <param name="filter">Determines if conditional validation should be excluded.</param>
	/// <param name="value">The value of the found property.</param>
	/// <returns><c>true</c> if the item is available, otherwise <c>false</c>.</returns>
	public static bool HasValidation(IEnumerable<IValidationProperty> properties, 
		ValueValidationType type, bool filter, out object value)
	{
		var q = filter ?
								properties.FirstOrDefault(p => p.Type == type && p.Relevance.Null) :
								properties.FirstOrDefault(p => p.Type == type);

		value = q == null ? null : q.Value;

		return q != null;
	}
}
