/*
 * Abstract base of the editable value items. Like ValueItem it keeps id, type, input kind and
 * rules, but the enabled and visible flags, the Link helper and the value behind Object can change
 * after construction. Subclasses override Object to read and write their typed field, converting
 * incoming objects to that type. Validate, ObjectString and CleanUp work only through Object, so
 * they act on whatever value the subclass holds at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities.Validation;

namespace BRINEMEX.Factory.Objects
{
	internal abstract class ValueLive : IValueLive
	{
		private readonly byte id;
		private readonly ValType type;
		private readonly InputType input;
		private readonly IEnumerable<IValidationProperty> validation;
	    private bool isEnabled;
        private bool isVisible;

		internal ValueLive(byte id, ValType type, InputType input, bool isEnabled, bool isVisible, IEnumerable<IValidationProperty> validation)
		{
			this.id = id;
			this.type = type;
			this.input = input;
			// A null sequence becomes empty. Otherwise the sequence is stored as passed, not
			// snapshotted into an array as ValueItem does.
			this.validation = validation ?? Enumerable.Empty<IValidationProperty>();
			this.isEnabled = isEnabled;
		    this.isVisible = isVisible;
		    // Link starts out null until a caller assigns a helper.
		    this.Link = null;
		}

		public byte ID { get { return this.id; } }

		public ValType Type { get { return this.type; } }

		public InputType Input { get { return this.input; } }

		public IEnumerable<IValidationProperty> Validation { get { return this.validation; } }

		protected object Property(ValueValidationType type)
		{
			if (this.Validation == null)
				return null;
			// The first rule of the asked type wins.
			var prop = this.Validation.FirstOrDefault(q => q.Type == type);
			if (prop == null)
				return null;
			return prop.Value;
		}

		public bool IsEnabled
		{
			get { return this.isEnabled; }
			set { this.isEnabled = value; }
		}
        public bool IsVisible
        {
            get { return this.isVisible; }
            set { this.isVisible = value; }
        }
        public IValueHelper Link { get; set; }

	    /// <summary>
	    /// The base getter returns null and the setter discards input; subclasses override both.
	    /// </summary>
	    public virtual object Object { get { return null; } set { } }

		public object Default { get { return this.Property(ValueValidationType.Default); } }

		public bool Required { get { return this.Property(ValueValidationType.Required).ConvertToBooleanSafe(); } }

		public bool? Validate()
		{
			string p = null;
			byte i = 0;
			// Delegates to the type's Validate extension with the current Object and the rules.
			// Both out values are discarded, so only the nullable result comes back.
			return this.Type.Validate(this.Object, this.Validation, out p, out i, false);
		}

		public string ObjectString { get { return this.Object.ConvertToString(); } }

		public void CleanUp()
		{
			// The assignment runs through the subclass's Object setter, so clearing uses the same
			// conversion as any other assignment of null.
			this.Object = null;
		}
	}
}
