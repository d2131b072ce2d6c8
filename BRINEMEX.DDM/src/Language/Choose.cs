namespace BRINEMEX.DDM.Language
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading;
	using BRINEMEX.Infrastructure.DDM;
	using BRINEMEX.Infrastructure.Enums;
	using BRINEMEX.Infrastructure.Interfaces.Misc;

	/// <summary>
	/// Represents a ruleset that implements If Then Else else If Then Else Otherwise
	/// </summary>
	internal class Choose : IDDMCompoundElement, IDDMElementBuilder<Choose>
	{
		/// <summary>
		/// The is compiled flag
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool? _IsCompiled;

		/// <summary>
		/// The otherwise element
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IDDMElement _OtherwiseElement;

		/// <summary>
		/// The when elements
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly IList<IDDMElement> _WhenElements = new List<IDDMElement>();

		/// <summary>
		/// The external variables
		/// </summary>
		private readonly IList<IDDMVariable> _ExternalVariables = new List<IDDMVariable>();

		/// <summary>
		/// Prevents a default instance of the <see cref="Choose"/> class from being created.
		/// </summary>
		private Choose()
		{
		}

		/// <summary>
		/// Gets the elements.
		/// </summary>
		/// <value>
		/// The elements.
		/// </value>
		public IEnumerable<IDDMElement> Elements
		{
			// The otherwise element is always yielded last, even when it is null, so callers of
			// Elements must handle a null entry on an instance that has not been built.
			get
			{
				foreach (var when in this._WhenElements)
					yield return when;

				yield return this._OtherwiseElement;
			}
		}

		/// <summary>
		/// Gets the element's type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		public string Type => DDMName.choose;

		/// <summary>
		/// Gets a value indicating whether this instance is compiled.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is compiled; otherwise, <c>false</c>.
		/// </value>
		public bool IsCompiled => this._IsCompiled.HasValue && this._IsCompiled.Value;

		/// <summary>
		/// Compiles the specified context.
		/// </summary>
		/// <param name="context">The context.</param>
		public void Compile(IDDMCompilationContext context)
		{
			// The nullable flag makes compilation run once: after the first attempt it holds true
			// or false, and later calls do nothing even if that attempt failed.
			if (context != null && !this._IsCompiled.HasValue)
			{
				DataDiagnosticsManager.Trace.Compiling(this);

				var compiled = true;
				// Branches compile against a clone, so variables they resolve do not reach the
				// caller's context; they are captured below instead.
				var innerContext = context.Clone();
				foreach (var element in this.Elements)
				{
					element.Compile(innerContext);
					// The result is true only if every branch compiled; one failing branch leaves
					// the whole choose uncompiled.
					compiled &= element.IsCompiled;
				}

				// The variables resolved in the cloned context are kept so Evaluate can put them
				// back into its own cloned context.
				foreach (var variable in innerContext.ResolvedVariables)
					this._ExternalVariables.Add(variable);

				this._IsCompiled = compiled;
			}
		}

		/// <summary>
		/// Evaluates the specified context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="addDiagnostic">The add diagnostic.</param>
		/// <param name="cancellationToken"></param>
		public void Evaluate(IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
		{
			// Cancellation is checked before anything else, so a cancelled token throws even when
			// the element is not compiled.
			cancellationToken.ThrowIfCancellationRequested();
			DataDiagnosticsManager.Trace.Evaluating(this);

			// An uncompiled choose or a null context evaluates nothing and reports no diagnostics,
			// and no exception is raised.
			if (context != null && this.IsCompiled)
			{
				var innerContext = context.Clone();
				innerContext.AddVariableCollection(this._ExternalVariables);
				// Branches are tried in the order they were added, and only the first relevant one
				// runs. Each when must implement ICheckRelevance, otherwise the cast gives null
				// and the call throws.
				if (this._WhenElements.FirstOrDefault(x => (x as ICheckRelevance).IsRelevant(innerContext)) is IDDMElement whenElement)
					whenElement.Evaluate(innerContext, addDiagnostic, cancellationToken);
				else
					this._OtherwiseElement.Evaluate(innerContext, addDiagnostic, cancellationToken);
			}
		}

		/// <summary>
		/// Gets the DDM element builder.
		/// </summary>
		/// <value>
		/// The builder.
		/// </value>
		internal static IDDMElementBuilder<Choose> Builder => new Choose();

		/// <summary>
		/// Sets the common properties.
		/// </summary>
		/// <param name="properties">The properties.</param>
		/// <returns>IDDMElementBuilder.</returns>
		public IDDMElementBuilder<Choose> SetProperties(IEnumerable<KeyValuePair<string, string>> properties) => this;

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Add(IDDMElement item)
		{
			if (item != null)
				switch (item.Type)
				{
					// A when is accepted only until the otherwise is set; any later when, and any
					// other element type, is dropped silently.
					case DDMName.when when this._OtherwiseElement == null:
						this._WhenElements.Add(item);
						break;

					// An otherwise is accepted only after at least one when, and only the first;
					// later ones are ignored.
					case DDMName.otherwise when this._WhenElements.Any() && this._OtherwiseElement == null:
						this._OtherwiseElement = item;
						break;
				}
		}

		/// <summary>
		/// Adds a range of DDM Element.
		/// </summary>
		/// <param name="collection">The collection.</param>
		/// <returns>IDDMElementBuilder&lt;Choose&gt;.</returns>
		public IDDMElementBuilder<Choose> AddRange(IEnumerable<IDDMElement> collection)
		{
			if (collection != null)
				foreach (var item in collection)
					this.Add(item);
			return this;
		}

		/// <summary>
		/// Builds this instance.
		/// </summary>
		/// <returns>Choose.</returns>
		public Choose Build()
		{
			Choose build = null;

			// Returns null unless there is at least one when and an otherwise, so callers must
			// check for null before use.
			if (this._WhenElements.Any() && this._OtherwiseElement != null)
				build = this;
			return build;
		}

		/// <summary>
		/// To the string.
		/// </summary>
		/// <returns>System.String.</returns>
		public override string ToString() => this.Type;
	}
}
