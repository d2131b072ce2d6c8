/*
 * Builds and runs a fallback branch of the DDM language. The builder side accepts var, choose and
 * rule children, and Build returns the instance only when it holds a non-variable child. Compile,
 * once it has recorded a result, skips later calls; it compiles each child against a cloned
 * context and keeps the variables that clone resolved. Evaluate works only after a successful
 * compile, evaluating children in order on a cloned context extended with those variables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Misc;
using BRINEMEX.DDM.Evaluation;

namespace BRINEMEX.DDM.Language
{
	/// <summary>
	/// Fallback branch whose children always run, in order, when evaluated and compiled.
	/// </summary>
	internal class Otherwise : IDDMCompoundElement, IDDMElementBuilder<Otherwise>
	{
		private Otherwise() { }

		public IEnumerable<IDDMElement> Elements
		{
			get { return _Elements; }
		}

		public string Type
		{
			get { return "otherwise"; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool?			_IsCompiled;
		public bool IsCompiled
		{
			get { return _IsCompiled.HasValue && _IsCompiled.Value; }
		}

		public void Compile(IDDMCompilationContext context)
		{
			if (context != null && !_IsCompiled.HasValue)
			{
				DataDiagnosticsManager.Trace.Compiling(this);
				// Starts true, so an otherwise with no children counts as compiled.
				var isCompiled = true;

				var nestedContext = context.Clone();

				foreach (var element in Elements)
				{
					element.Compile(nestedContext);
					// One failing child marks the whole branch uncompiled, yet the remaining
					// children are still compiled.
					isCompiled &= element.IsCompiled;
				}

				// The variables the children resolved are kept so that Evaluate can add them to
				// its own cloned context.
				foreach (var extVariable in nestedContext.ResolvedVariables)
				{
					_ExternalVariables.Add(extVariable);
				}

				_IsCompiled = isCompiled;
			}
		}

		public void Evaluate(IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			DataDiagnosticsManager.Trace.Evaluating(this);
			// A null context or an uncompiled branch is skipped without adding any diagnostic.
			if ((context != null) && IsCompiled)
			{
				var nestedContext = context.Clone();
				nestedContext.AddVariableCollection(_ExternalVariables);

				foreach (var element in Elements)
				{
					element.Evaluate(nestedContext, addDiagnostic, cancellationToken);
					cancellationToken.ThrowIfCancellationRequested();
				}
			}
		}

		internal static IDDMElementBuilder<Otherwise> Builder
		{
			// Each read returns a new, empty instance, so each read starts a separate builder.
			get { return new Otherwise(); }
		}

		#region IDDMElementBuilder<Otherwise> members

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly IList<IDDMElement> _Elements = new List<IDDMElement>();

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly IList<IDDMVariable> _ExternalVariables = new List<IDDMVariable>();
		public IDDMElementBuilder<Otherwise> SetProperties(IEnumerable<KeyValuePair<string, string>> properties)
		{
			// Properties are ignored.
			return this;
		}

		public void Add(IDDMElement item)
		{
			if (item != null)
			{
				// Items of any type other than var, choose or rule are dropped without notice.
				switch (item.Type)
				{
					case "var":
						// Variables are kept only before the first non-variable element; later
						// ones are dropped.
						var last = Elements.LastOrDefault();
						if ((last == null) || (last.Type == "var"))
						{
							_Elements.Add(item);
						}
						break;

					case "choose":
					case "rule":
						_Elements.Add(item);
						break;
				}
			}
		}

		public IDDMElementBuilder<Otherwise> AddRange(IEnumerable<IDDMElement> collection)
		{
			if (collection != null)
			{
				foreach (var item in collection)
				{
					Add(item);
				}
			}
			return this;
		}

		public Otherwise Build()
		{
			Otherwise result = null;
			// Needs at least one element other than a variable, otherwise building yields null.
			if (Elements.Any(x => x.Type != "var"))
			{
				result = this;
			}
			return result;
		}

		#endregion

		public override string ToString()
		{
			return Type;
		}
	}
}
