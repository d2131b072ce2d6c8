/*
 * Read-only enum value item tagged ValType.Enum. It holds the selected option as a nullable ushort
 * and adds no rule accessors beyond those of ValueItem.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal class ValueEnum : ValueItem, IValueEnum
	{
		private ushort? value;

		internal ValueEnum(byte id, InputType input, bool isEnabled, bool isVisible, ushort? value, IEnumerable<IValidationProperty> validation)
			: base(id, ValType.Enum, input, isEnabled, isVisible, validation)
		{
			this.value = value;
		}

		public ushort? Value { get { return this.value; } }

		/// <summary>
		/// Returns the boxed ushort, or null when no option is set.
		/// </summary>
		public override object Object { get { return this.value; } }
	}
}
