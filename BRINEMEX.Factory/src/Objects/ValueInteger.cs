/*
 * Read-only integer value item tagged ValType.Integer, stored as a nullable int. Its bounds are
 * looked up among the validation properties on every read.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueInteger : ValueItem, IValueInteger
	{
		private int? value;

		internal ValueInteger(byte id, InputType input, bool isEnabled, bool isVisible, int? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Integer, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		/// <summary>
		/// Only a boxed int matches. A rule holding a long or a short gives null.
		/// </summary>
		public int? MinValue { get { return this.Property(ValueValidationType.MinValue) as int?; } }

		public int? MaxValue { get { return this.Property(ValueValidationType.MaxValue) as int?; } }

		public int? Value { get { return this.value; } }

		public override object Object { get { return this.value; } }
	}
}
