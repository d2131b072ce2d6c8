/*
 * Editable integer value tagged ValType.Integer, held as a nullable int. Object converts incoming
 * values with ConvertToInteger. MinValue and MaxValue are read from the validation properties, and
 * their setters throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueLiveInteger : ValueLive, IValueLiveInteger
	{
		private int? value;

		public ValueLiveInteger(byte id, InputType input, bool isEnabled, bool isVisible, int? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Integer, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		/// <summary>
		/// Only a boxed int matches; a rule holding a long or a decimal reads as null.
		/// </summary>
		public int? MinValue { get { return this.Property(ValueValidationType.MinValue) as int?; } set { throw new NotImplementedException(); } }

		public int? MaxValue { get { return this.Property(ValueValidationType.MaxValue) as int?; } set { throw new NotImplementedException(); } }

		public int? Value { get { return this.value; } set { this.value = value; } }

		/// <summary>
		/// Incoming objects are converted with ConvertToInteger before they are stored.
		/// </summary>
		public override object Object { get { return this.value; } set { this.value = value.ConvertToInteger(); } }
	}
}
