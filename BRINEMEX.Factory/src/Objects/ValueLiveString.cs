/*
 * Editable string value tagged ValType.String. Every write, whether from the constructor, Value or
 * Object, goes through SetValue, which stores an empty string as null. Value is therefore either
 * null or non-empty. Length bounds, regex and mask are read from the validation properties, and
 * their setters throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueLiveString : ValueLive, IValueLiveString
	{
		private string value;

		public ValueLiveString(byte id, InputType input, bool isEnabled, bool isVisible, string value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.String, input, isEnabled, isVisible, validation)
		{
			this.SetValue(value);
		}

		/// <summary>
		/// Null unless the rule holds a boxed int.
		/// </summary>
		public int? MinLength { get { return this.Property(ValueValidationType.MinLength) as int?; } set { throw new NotImplementedException(); } }

		public int? MaxLength { get { return this.Property(ValueValidationType.MaxLength) as int?; } set { throw new NotImplementedException(); } }

		public string Regex { get { return this.Property(ValueValidationType.Regex) as string; } set { throw new NotImplementedException(); } }

		public string Mask { get { return this.Property(ValueValidationType.Mask) as string; } set { throw new NotImplementedException(); } }

		private void SetValue(string val)
		{
			// For example, "" becomes null, while " " stays " " because IsNullOrEmpty does not
			// treat whitespace as empty.
			this.value = string.IsNullOrEmpty(val) ? null : val;
		}

		public string Value { get { return this.value; } set { this.SetValue(value); } }

		/// <summary>
		/// The object is first turned into a string, then the same empty-to-null rule applies.
		/// </summary>
		public override object Object { get { return this.value; } set { this.SetValue(value.ConvertToString()); } }
	}
}
