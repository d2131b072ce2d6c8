/*
 * Read-only floating-point value item tagged ValType.Float, stored as a nullable double. Its
 * bounds are looked up among the validation properties on every read.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueFloat : ValueItem, IValueFloat
	{
		private double? value;

		internal ValueFloat(byte id, InputType input, bool isEnabled, bool isVisible, double? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Float, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		/// <summary>
		/// The rule value must be a boxed double to be seen. A boxed decimal or int reads as null.
		/// </summary>
		public double? MinValue { get { return this.Property(ValueValidationType.MinValue) as double?; } }

		public double? MaxValue { get { return this.Property(ValueValidationType.MaxValue) as double?; } }

		public double? Value { get { return this.value; } }

		public override object Object { get { return this.value; } }
	}
}
