/*
 * Selects validation properties for an item by validation type and relevance context, and checks a
 * typed value against a property list. Validate dispatches on ValType to a per-type method. Each
 * method reports through a nullable result plus out descriptor and status: null with status 5 when
 * a mandatory value is missing, false with status 3 for a range or disallowed-value failure
 * (status 4 for a string pattern or TIN check failure), and true otherwise. Checks run in a fixed
 * order and the first failure returns at once. The descriptor comes from the matching property, or
 * from SystemDescriptors' default when that property has none.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using static BRINEMEX.Infrastructure.Conversion;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Validation
{
	public static class ValidateProperties
	{
		#region GetValidationProperty

		public static IValidationProperty GetValidationProperty(this IValueItem item, ValueValidationType type, IRelevanceContext relevanceContext = null)
		{
			IValidationProperty result = null;

			if (item != null && item.Validation != null)
			{
				// Returns the first property of the requested type whose Value is set and whose
				// relevance is absent or accepts the context; null when the item, its Validation
				// list, or any match is missing.
				result = item.Validation.FirstOrDefault(x => x.Type == type && x.Value != null && (x.Relevance == null || x.Relevance.CheckContext(relevanceContext)));
			}

			return result;
		}

		public static IValidationProperty GetValidationProperty(this IStructureItem item, ValueValidationType type, IRelevanceContext relevanceContext = null)
		{
			if (item == null)
				return null;

			var rules = item.Rules;
			if (rules == null)
				return null;

			// Unlike the IValueItem overload, a rule with a null Value still matches here.
			return rules.FirstOrDefault(r => r.Type == type && (r.Relevance == null || r.Relevance.CheckContext(relevanceContext)));
		}

		#endregion

		/// <summary>
		/// An iterator, so nothing is checked until the result is enumerated; a null item or null
		/// Validation list yields an empty sequence, and unlike GetValidationProperty a null Value
		/// does not exclude a property.
		/// </summary>
		public static IEnumerable<IValidationProperty> GetValidationProperties(this IValueItem item, ValueValidationType type, IRelevanceContext relevanceContext = null)
		{
			if (item != null && item.Validation != null)
			{
				foreach (IValidationProperty prop in item.Validation)
				{
					if (prop.Type == type)
					{
						// A property without Relevance is always included, because the
						// null-conditional result falls back to true.
						if (prop.Relevance?.CheckContext(relevanceContext) ?? true)
						{
							yield return prop;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same filtering as the IValueItem overload, applied to the structure item's Rules.
		/// </summary>
		public static IEnumerable<IValidationProperty> GetValidationProperties(this IStructureItem item, ValueValidationType type, IRelevanceContext relevanceContext = null)
		{
			if (item != null && item.Rules != null)
			{
				foreach (IValidationProperty prop in item.Rules)
				{
					if (prop.Type == type)
					{
						if (prop.Relevance?.CheckContext(relevanceContext) ?? true)
						{
							yield return prop;
						}
					}
				}
			}
		}

		#region Validate

		/// <summary>
		/// Takes the first property of the type with no relevance filtering, so later properties of
		/// the same type are ignored; the result is null for a null list, no match, or a match
		/// whose Value is null.
		/// </summary>
		public static object GetProperty(ValueValidationType type, IEnumerable<IValidationProperty> properties)
		{
			if (properties == null)
				return null;

			var match = properties.FirstOrDefault(q => q.Type == type);
			if (match == null)
				return null;

			return match.Value;
		}

		public static string GetDescriptor(ValType value, ValueValidationType type, IEnumerable<IValidationProperty> properties)
		{
			if (properties == null)
				return null;

			var match = properties.FirstOrDefault(q => q.Type == type);
			if (match == null)
				return null;

			// When the matched property has no DescriptorID, the system default for this value
			// type and rule type is used instead; null is returned only when no property of the
			// type exists.
			return match.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(value, type);
		}

		/// <summary>
		/// The value is converted with explicit casts, so it must already be boxed as the exact
		/// type expected (a boxed long for ValType.Integer throws InvalidCastException); null
		/// becomes a null nullable. An unhandled ValType returns null with status 0, which status
		/// tells apart from a missing mandatory value.
		/// </summary>
		public static bool? Validate(this ValType type, object value, IEnumerable<IValidationProperty> properties, out string descriptor, out byte status, bool blur = false)
		{
			switch (type)
			{
				case ValType.String:
					return ValidateString((string)value, properties, out descriptor, out status, blur);
				case ValType.Integer:
					return ValidateInteger((int?)value, properties, out descriptor, out status, blur);
				case ValType.Float:
					return ValidateFloat((double?)value, properties, out descriptor, out status, blur);
				case ValType.Decimal:
					return ValidateDecimal((decimal?)value, properties, out descriptor, out status, blur);
				case ValType.Boolean:
					return ValidateBoolean((bool?)value, properties, out descriptor, out status, blur);
				case ValType.Date:
					return ValidateDate((DateTime?)value, properties, out descriptor, out status, blur);
				case ValType.Enumerated:
					return ValidateEnum((ushort?)value, properties, out descriptor, out status, blur);
				default:
					descriptor = null;
					status = 0x00;
					return null;
			}
		}

		public static bool? ValidateBoolean(bool? value, IEnumerable<IValidationProperty> properties, out string descriptor, out byte status, bool blur = false)
		{
			descriptor = null;
			status = 0x00;

			// base checks
			if (Conversion.ConvertToBooleanSafe(GetProperty(ValueValidationType.Mandatory, properties)))
			{
				if (value == null)
				{
					descriptor = GetDescriptor(ValType.Boolean, ValueValidationType.Mandatory, properties);
					status = 5;
					return null;
				}
			}

			bool? minVal = Conversion.ConvertToBooleanSafe(GetProperty(ValueValidationType.MinValue, properties));
			// For booleans MinValue true means the value must be true; an optional null is not
			// returned early here, so a null value with MinValue true fails with status 3.
			if ((minVal == true) && (value != true))
			{
				descriptor = GetDescriptor(ValType.Boolean, ValueValidationType.MinValue, properties);
				status = 3;
				return false;
			}
			return true;
		}

		public static bool? ValidateDate(DateTime? value, IEnumerable<IValidationProperty> properties, out string descriptor, out byte status, bool blur = false)
		{
			descriptor = null;
			status = 0x00;

			// base checks
			if (Conversion.ConvertToBooleanSafe(GetProperty(ValueValidationType.Mandatory, properties)))
			{
				if (value == null)
				{
					descriptor = GetDescriptor(ValType.Date, ValueValidationType.Mandatory, properties);
					status = 5;
					return null;
				}
			}
			else
			{
				// Returning here for an optional null ensures the (DateTime) casts below never see
				// null.
				if (value == null)
					return true;
			}

			DateTime? minVal = Conversion.ConvertToDateNull(GetProperty(ValueValidationType.MinValue, properties));
			if (minVal != null && (DateTime)value < minVal)
			{
				descriptor = GetDescriptor(ValType.Date, ValueValidationType.MinValue, properties);
				status = 3;
				return false;
			}

			DateTime? maxVal = Conversion.ConvertToDateNull(GetProperty(ValueValidationType.MaxValue, properties));
			if (maxVal != null && (DateTime)value > maxVal)
			{
				descriptor = GetDescriptor(ValType.Date, ValueValidationType.MaxValue, properties);
				status = 3;
				return false;
			}

			// The properties list is enumerated directly here, so it must be non-null once a
			// non-null value reaches this loop.
			foreach (IValidationProperty prop in properties)
			{
				if (prop.Type == ValueValidationType.DisallowedValue)
				{
					DateTime? dis = Conversion.ConvertToDateNull(prop.Value);
					if (dis != null && value.Equals(dis))
					{
						// The descriptor comes from the disallowed property that matched, not from
						// the first DisallowedValue property in the list.
						descriptor = prop.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(ValType.Date, prop.Type);
						status = 3;
						return false;
					}
				}
			}

			return true;
		}

		public static bool? ValidateDecimal(decimal? value, IEnumerable<IValidationProperty> properties, out string descriptor, out byte status, bool blur = false)
		{
			descriptor = null;
			status = 0x00;

			// base checks
			if (Conversion.ConvertToBooleanSafe(GetProperty(ValueValidationType.Mandatory, properties)))
			{
				if (value == null)
				{
					descriptor = GetDescriptor(ValType.Decimal, ValueValidationType.Mandatory, properties);
					status = 5;
					return null;
				}
			}
			else
			{
				if (value == null)
					return true;
			}
			decimal? minVal = Conversion.ConvertToDecimal(GetProperty(ValueValidationType.MinValue, properties));
			// Example: MinValue 0 and MaxValue 100 with value 150 passes the minimum, fails the
			// maximum, and returns false with status 3 and the MaxValue descriptor.
			if (minVal != null && (decimal)value < minVal)
			{
				descriptor = GetDescriptor(ValType.Decimal, ValueValidationType.MinValue, properties);
				status = 3;
				return false;
			}

			decimal? maxVal = Conversion.ConvertToDecimal(GetProperty(ValueValidationType.MaxValue, properties));
			if (maxVal != null && (decimal)value > maxVal)
			{
				descriptor = GetDescriptor(ValType.Decimal, ValueValidationType.MaxValue, properties);
				status = 3;
				return false;
			}

			foreach (IValidationProperty prop in properties)
			{
				if (prop.Type == ValueValidationType.DisallowedValue)
				{
					decimal? dis = Conversion.ConvertToDecimal(prop.Value);
					if (dis != null && value.Equals(dis))
					{
						descriptor = prop.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(ValType.Decimal, prop.Type);
						status = 3;
						return false;
					}
				}
			}

			return true;
		}

		public static bool? ValidateFloat(double? value, IEnumerable<IValidationProperty> properties, out string descriptor, out byte status, bool blur = false)
		{
			descriptor = null;
			status = 0x00;

			// base checks
			if (Conversion.ConvertToBooleanSafe(GetProperty(ValueValidationType.Mandatory, properties)))
			{
				if (value == null)
				{
					descriptor = GetDescriptor(ValType.Float, ValueValidationType.Mandatory, properties);
					status = 5;
					return null;
				}
			}
			else
			{
				if (value == null)
					return true;
			}

			double? minVal = Conversion.ConvertToFloat(GetProperty(ValueValidationType.MinValue, properties));
			if (minVal != null && (double)value < minVal)
			{
				descriptor = GetDescriptor(ValType.Float, ValueValidationType.MinValue, properties);
				status = 3;
				return false;
			}

			double? maxVal = Conversion.ConvertToFloat(GetProperty(ValueValidationType.MaxValue, properties));
			if (maxVal != null && (double)value > maxVal)
			{
				descriptor = GetDescriptor(ValType.Float, ValueValidationType.MaxValue, properties);
				status = 3;
				return false;
			}

			foreach (IValidationProperty prop in properties)
			{
				if (prop.Type == ValueValidationType.DisallowedValue)
				{
					double? dis = Conversion.ConvertToFloat(prop.Value);
					// Equality is exact, so a computed double that differs from the disallowed
					// value in its last bits is not rejected.
					if (dis != null && value.Equals(dis))
					{
						descriptor = prop.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(ValType.Float, prop.Type);
						status = 3;
						return false;
					}
				}
			}
			return true;
		}

		public static bool? ValidateInteger(int? value, IEnumerable<IValidationProperty> properties, out string descriptor, out byte status, bool blur = false)
		{
			descriptor = null;
			status = 0x00;

			// base checks
			if (Conversion.ConvertToBooleanSafe(GetProperty(ValueValidationType.Mandatory, properties)))
			{
				if (value == null)
				{
					descriptor = GetDescriptor(ValType.Integer, ValueValidationType.Mandatory, properties);
					status = 5;
					return null;
				}
			}
			else
			{
				if (value == null)
					return true;
			}

			int? minVal = Conversion.ConvertToInteger(GetProperty(ValueValidationType.MinValue, properties));
			// MinValue and MaxValue are inclusive bounds: with MinValue 1 the value 1 passes and 0
			// fails with status 3.
			if (minVal != null && (int)value < minVal)
			{
				descriptor = GetDescriptor(ValType.Integer, ValueValidationType.MinValue, properties);
				status = 3;
				return false;
			}

			int? maxVal = Conversion.ConvertToInteger(GetProperty(ValueValidationType.MaxValue, properties));
			if (maxVal != null && (int)value > maxVal)
			{
				descriptor = GetDescriptor(ValType.Integer, ValueValidationType.MaxValue, properties);
				status = 3;
				return false;
			}

			foreach (IValidationProperty prop in properties)
			{
				if (prop.Type == ValueValidationType.DisallowedValue)
				{
					int? dis = Conversion.ConvertToInteger(prop.Value);
					if (dis != null && value.Equals(dis))
					{
						descriptor = prop.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(ValType.Integer, prop.Type);
						status = 3;
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Only the Mandatory rule is applied to enumerated values; an optional null or any present
		/// value returns true.
		/// </summary>
		public static bool? ValidateEnum(ushort? value, IEnumerable<IValidationProperty> properties, out string descriptor, out byte status, bool blur = false)
		{
			descriptor = null;
			status = 0x00;

			// base checks
			if (Conversion.ConvertToBooleanSafe(GetProperty(ValueValidationType.Mandatory, properties)))
			{
				if (value == null)
				{
					descriptor = GetDescriptor(ValType.Enumerated, ValueValidationType.Mandatory, properties);
					status = 5;
					return null;
				}
			}

			// no current support for enumerated specific rules

			return true;
		}

		public static bool? ValidateString(string value, IEnumerable<IValidationProperty> properties, out string descriptor, out byte status, bool blur = false)
		{
			descriptor = null;
			status = 0x00;

			// base checks
			if (Conversion.ConvertToBooleanSafe(GetProperty(ValueValidationType.Mandatory, properties)))
			{
				// An empty string counts as missing only for a mandatory value; for an optional
				// value null returns true, but an empty string continues to the length checks, so
				// MinValue 1 rejects an optional "" with status 3.
				if (string.IsNullOrEmpty(value))
				{
					descriptor = GetDescriptor(ValType.String, ValueValidationType.Mandatory, properties);
					status = 5;
					return null;
				}
			}
			else
			{
				if (value == null)
					return true;
			}

			// For strings MinValue and MaxValue limit the length in characters: with MaxValue 9
			// the string "1234567890" (length 10) fails with status 3 and the MaxValue descriptor.
			int? minChar = Conversion.ConvertToInteger(GetProperty(ValueValidationType.MinValue, properties));
			if (minChar != null && value.Length < minChar)
			{
				descriptor = GetDescriptor(ValType.String, ValueValidationType.MinValue, properties);
				status = 3;
				return false;
			}
			
			int? maxChar = Conversion.ConvertToInteger(GetProperty(ValueValidationType.MaxValue, properties));
			if (maxChar != null && value.Length > maxChar)
			{
				descriptor = GetDescriptor(ValType.String, ValueValidationType.MaxValue, properties);
				status = 3;
				return false;
			}

			// Without blur only the mandatory and length checks run; disallowed values, the
			// pattern and the TIN check are applied only when blur is true.
			if (!blur) 
				return true;

			foreach (IValidationProperty prop in properties)
			{
				if (prop.Type == ValueValidationType.DisallowedValue)
				{
					string dis = Conversion.ConvertToString(prop.Value);
					// The comparison is case-sensitive, so a disallowed "ABC" does not reject
					// "abc".
					if (dis != null && value.Equals(dis, StringComparison.InvariantCulture))
					{
						descriptor = prop.DescriptorID ?? SystemDescriptors.GetDefaultDescriptor(ValType.String, prop.Type);
						status = 3;
						return false;
					}
				}
			}

			string regex = Conversion.ConvertToString(GetProperty(ValueValidationType.AlphaNumericPattern, properties));
			// IsMatch succeeds on a match anywhere in the string, so a pattern has to be anchored
			// to constrain the whole value; a pattern failure reports status 4 rather than 3.
			if (regex != null && !Regex.IsMatch(value, regex))
			{
				descriptor = GetDescriptor(ValType.String, ValueValidationType.AlphaNumericPattern, properties);
				status = 4;
				return false;
			}

			int? mod = Conversion.ConvertToInteger(GetProperty(ValueValidationType.TINCheck, properties));
			// The TIN rule's value is read as an integer and passed to Helpers.ModCheck together
			// with the whole string; a failed check reports status 4 with the TINCheck descriptor.
			if (mod != null && !Helpers.ModCheck(mod.Value, value))
			{
				descriptor = GetDescriptor(ValType.String, ValueValidationType.TINCheck, properties);
				status = 4;
				return false;
			}

			return true;
		}

		#endregion
	}
}
