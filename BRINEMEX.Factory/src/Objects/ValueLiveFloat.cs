/*
 * Editable floating-point value tagged ValType.Float, held as a nullable double. Object converts
 * incoming values with ConvertToFloat. MinValue and MaxValue are read from the validation
 * properties, and their setters throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueLiveFloat : ValueLive, IValueLiveFloat
	{
		private double? value;

		public ValueLiveFloat(byte id, InputType input, bool isEnabled, bool isVisible, double? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Float, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		/// <summary>
		/// Only a rule value that is a boxed double is seen; a boxed int or decimal reads as null.
		/// </summary>
		public double? MinValue { get { return this.Property(ValueValidationType.MinValue) as double?; } set { throw new NotImplementedException(); } }

		public double? MaxValue { get { return this.Property(ValueValidationType.MaxValue) as double?; } set { throw new NotImplementedException(); } }

		public double? Value { get { return this.value; } set { this.value = value; } }

		/// <summary>
		/// The result of ConvertToFloat is stored in the double? field.
		/// </summary>
		public override object Object { get { return this.value; } set { this.value = value.ConvertToFloat(); } }
	}
}
