/*
 * Read-only decimal value item tagged ValType.Decimal. The bounds and the amount mask are looked
 * up among the validation properties on every read.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueDecimal : ValueItem, IValueDecimal
	{
		private decimal? value;

		internal ValueDecimal(byte id, InputType input, bool isEnabled, bool isVisible, decimal? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Decimal, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		/// <summary>
		/// The as cast only matches a boxed decimal. A MinValue rule holding a boxed int 5 reads as
		/// null here, not as 5.
		/// </summary>
		public decimal? MinValue { get { return this.Property(ValueValidationType.MinValue) as decimal?; } }

		public decimal? MaxValue { get { return this.Property(ValueValidationType.MaxValue) as decimal?; } }

		/// <summary>
		/// Null when no AmountMask rule exists or when its value is not a string.
		/// </summary>
		public string AmountMask { get { return this.Property(ValueValidationType.AmountMask) as string; } }

		public decimal? Value { get { return this.value; } }

		public override object Object { get { return this.value; } }
	}
}
