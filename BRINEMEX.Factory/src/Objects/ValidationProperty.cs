/*
 * Holds one validation rule: its kind, its value, an optional parameter and descriptor id, and a
 * relevance. Every field is set once in the constructor and is only exposed through getters.
 */
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities.Validation;

namespace BRINEMEX.Factory.Objects
{
	internal class ValidationProperty : IValidationProperty
	{
		private readonly ValueValidationType type;
		private readonly object value;
		private readonly string param;
		private readonly string descriptor;
		private readonly IRelevance relevance;

		/// <summary>
		/// The descriptor, relevance and parameter are optional. The parameter comes last, so
		/// callers that pass only a descriptor or relevance can leave it out.
		/// </summary>
		internal ValidationProperty(ValueValidationType type, object value, string desc = null, IRelevance rel = null, string param = null)
		{
			this.type = type;
			this.value = value;
			this.param = param;
			this.descriptor = desc;
			// A null relevance is replaced by the shared EmptyRLC.Instance, so Relevance does not
			// hand back the null that was passed in.
			this.relevance = rel ?? BRINEMEX.Infrastructure.EmptyRLC.Instance;
		}

		public ValueValidationType Type { get { return this.type; } }

		public object Value { get { return this.value; } }

		public string Param { get { return this.param; } }

		public string DescriptorID { get { return this.descriptor; } }

		public IRelevance Relevance { get { return this.relevance; } }
	}
}
