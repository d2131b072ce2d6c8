/*
 * Editable enum value tagged ValType.Enum, held as a nullable ushort. Object converts incoming
 * values with ConvertToUShort, and no rule accessors are added.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueLiveEnum : ValueLive, IValueLiveEnum
	{
		private ushort? value;

		public ValueLiveEnum(byte id, InputType input, bool isEnabled, bool isVisible, ushort? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Enum, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		public ushort? Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public override object Object
		{
			get { return this.value; }
			// What input above 65535, or non-numeric input, becomes is decided by ConvertToUShort.
			set { this.value = value.ConvertToUShort(); }
		}
	}
}
