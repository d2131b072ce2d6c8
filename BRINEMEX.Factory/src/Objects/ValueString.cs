/*
 * Read-only string value tagged ValType.String. It stores the string as given, so unlike
 * ValueLiveString an empty string stays empty rather than becoming null. Length bounds, regex and
 * mask are looked up among the validation properties on every read.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueString : ValueItem, IValueString
	{
		private string value;

		internal ValueString(byte id, InputType input, bool isEnabled, bool isVisible, string value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.String, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		/// <summary>
		/// Null unless the MinLength rule holds a boxed int; a long or a string value reads as
		/// null.
		/// </summary>
		public int? MinLength { get { return this.Property(ValueValidationType.MinLength) as int?; } }

		public int? MaxLength { get { return this.Property(ValueValidationType.MaxLength) as int?; } }

		public string Regex { get { return this.Property(ValueValidationType.Regex) as string; } }

		public string Mask { get { return this.Property(ValueValidationType.Mask) as string; } }

		public string Value { get { return this.value; } }

		public override object Object { get { return this.value; } }
	}
}
