/*
 * Abstract base of the read-only value items. It keeps id, value type, input kind, enabled and
 * visible flags, and a private array of validation properties, all fixed at construction.
 * Subclasses expose their typed value through Object and read rule settings through Property,
 * which returns the value of the first rule of the asked type. Default, Required and ObjectString
 * are built on these two.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
	internal abstract class ValueItem : IValueItem
	{
		private readonly byte id;
		private readonly ValType type;
		private readonly InputType input;
		private readonly IValidationProperty[] validation;
		private readonly bool isEnabled;
        private readonly bool isVisible;

		internal ValueItem(byte id, ValType type, InputType input, bool isEnabled, bool isVisible, IEnumerable<IValidationProperty> validation)
		{
			this.id = id;
			this.type = type;
			this.input = input;
			// ToArray takes a snapshot, so later changes to the passed sequence do not reach the
			// item. A null sequence becomes an empty array.
			this.validation = validation == null ? new IValidationProperty[0] : validation.ToArray();
			this.isEnabled = isEnabled;
		    this.isVisible = isVisible;
		}

		public byte ID { get { return this.id; } }

		public ValType Type { get { return this.type; } }

		public InputType Input { get { return this.input; } }

		public IEnumerable<IValidationProperty> Validation { get { return this.validation; } }

		public bool IsEnabled { get { return this.isEnabled; } }
        public bool IsVisible { get { return this.isVisible; } }

        /// <summary>
        /// The base returns null, and each subclass overrides it with its boxed value.
        /// </summary>
        public virtual object Object { get { return null; } }

		public object Default { get { return this.Property(ValueValidationType.Default); } }

		/// <summary>
		/// The Required rule's value is passed to ConvertToBooleanSafe. When no such rule exists,
		/// null is passed.
		/// </summary>
		public bool Required { get { return this.Property(ValueValidationType.Required).ConvertToBooleanSafe(); } }

		protected object Property(ValueValidationType type)
		{
			if (this.Validation == null)
				return null;
			// Only the first rule of a given type counts, and any later duplicates are ignored.
			var prop = this.Validation.FirstOrDefault(q => q.Type == type);
			if (prop == null)
				return null;
			return prop.Value;
		}

		public string ObjectString { get { return this.Object.ConvertToString(); } }
	}
}
