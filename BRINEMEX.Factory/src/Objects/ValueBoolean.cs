/*
 * Read-only boolean value item tagged ValType.Boolean. The base class keeps id, input kind, flags
 * and rules, and this class holds the nullable flag, which Object returns boxed for shared code.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueBoolean : ValueItem, IValueBoolean
	{
		private bool? value;

		internal ValueBoolean(byte id, InputType input, bool isEnabled, bool isVisible, bool? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Boolean, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		public bool? Value { get { return this.value; } }

		public override object Object { get { return this.value; } }
	}
}
