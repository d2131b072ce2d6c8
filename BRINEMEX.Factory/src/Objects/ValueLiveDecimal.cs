/*
 * Editable decimal value tagged ValType.Decimal. Value stores a decimal? directly, while Object
 * converts incoming values with ConvertToDecimal. MinValue, MaxValue and AmountMask are read from
 * the validation properties, and their setters throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueLiveDecimal : ValueLive, IValueLiveDecimal
	{
		private decimal? value;

		public ValueLiveDecimal(byte id, InputType input, bool isEnabled, bool isVisible, decimal? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Decimal, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		/// <summary>
		/// Only a boxed decimal matches, so a rule holding a boxed int 10 reads as null.
		/// </summary>
		public decimal? MinValue { get { return this.Property(ValueValidationType.MinValue) as decimal?; } set { throw new NotImplementedException(); } }

		public decimal? MaxValue { get { return this.Property(ValueValidationType.MaxValue) as decimal?; } set { throw new NotImplementedException(); } }

		public string AmountMask { get { return this.Property(ValueValidationType.AmountMask) as string; } set { throw new NotImplementedException(); } }

		public decimal? Value { get { return this.value; } set { this.value = value; } }

		/// <summary>
		/// This setter uses ConvertToDecimal rather than a Null-suffixed converter like the boolean
		/// and date types. What null input becomes is decided by that converter.
		/// </summary>
		public override object Object { get { return this.value; } set { this.value = value.ConvertToDecimal(); } }
	}
}
