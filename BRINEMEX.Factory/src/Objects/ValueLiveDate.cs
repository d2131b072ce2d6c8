/*
 * Editable date value tagged ValType.Date. The date can be set directly through Value or through
 * Object, which converts with ConvertToDateNull. MinDate and MaxDate are read from the validation
 * properties, and setting either one throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueLiveDate : ValueLive, IValueLiveDate
	{
		private DateTime? value;

		public ValueLiveDate(byte id, InputType input, bool isEnabled, bool isVisible, DateTime? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Date, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		/// <summary>
		/// Only a rule value that is a boxed DateTime is returned; any other type reads as null.
		/// </summary>
		public DateTime? MinDate { get { return this.Property(ValueValidationType.MinDate) as DateTime?; } set { throw new NotImplementedException(); } }

		public DateTime? MaxDate { get { return this.Property(ValueValidationType.MaxDate) as DateTime?; } set { throw new NotImplementedException(); } }

		public DateTime? Value { get { return this.value; } set { this.value = value; } }

		/// <summary>
		/// Incoming objects are converted with ConvertToDateNull before they are stored.
		/// </summary>
		public override object Object { get { return this.value; } set { this.value = value.ConvertToDateNull(); } }
	}
}
