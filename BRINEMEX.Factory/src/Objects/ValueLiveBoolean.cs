/*
 * Editable boolean value tagged ValType.Boolean. Value sets the flag directly, while Object
 * accepts any object and converts it with ConvertToBooleanNull. That setter is also the path
 * CleanUp uses.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueLiveBoolean : ValueLive, IValueLiveBoolean
	{
		private bool? value;

		public ValueLiveBoolean(byte id, InputType input, bool isEnabled, bool isVisible, bool? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Boolean, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		public bool? Value { get { return this.value; } set { this.value = value; } }

		/// <summary>
		/// Incoming objects are converted with ConvertToBooleanNull before they are stored.
		/// </summary>
		public override object Object { get { return this.value; } set { this.value = value.ConvertToBooleanNull(); } }
	}
}
