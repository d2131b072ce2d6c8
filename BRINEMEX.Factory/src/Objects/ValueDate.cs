/*
 * Read-only date value item tagged ValType.Date. The value is fixed at construction. MinDate and
 * MaxDate are not stored but are looked up among the validation properties on every read.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueDate : ValueItem, IValueDate
	{
		private DateTime? value;

		internal ValueDate(byte id, InputType input, bool isEnabled, bool isVisible, DateTime? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Date, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		/// <summary>
		/// The as cast gives null when no MinDate rule exists or when its value is not a boxed
		/// DateTime. For example, a date held as a string reads as null.
		/// </summary>
		public DateTime? MinDate { get { return this.Property(ValueValidationType.MinDate) as DateTime?; } }

		public DateTime? MaxDate { get { return this.Property(ValueValidationType.MaxDate) as DateTime?; } }

		public DateTime? Value { get { return this.value; } }

		public override object Object { get { return this.value; } }
	}
}
