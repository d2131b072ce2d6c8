/*
 * Base for if/then/else blocks. It has three child slots, which Add fills only in the order
 * condition, then, else. Build returns the block only when both a condition and a then are
 * present. Compile runs once, compiles the filled slots in a cloned context, and stores the
 * variables that context resolved. Evaluate requires a successful compile. It adds those variables
 * to a cloned context, evaluates the condition, and then runs the then or the else child.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BRINEMEX.DDM.Evaluation;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.DDM.Language
{
	internal abstract class RuleBlock<T> : IDDMCompoundElement, IDDMElementBuilder<T> where T : class, IDDMElement
	{
		protected RuleBlock() { }

		/// <summary>
		/// Null means not yet compiled, and false means a failed compile that is never retried.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected bool?			_IsCompiled;
		public abstract string Type { get; }

		public IEnumerable<IDDMElement> Elements
		{
			// TakeWhile stops at the first empty slot. Because Add fills the slots strictly in
			// order, no slot after an empty one is ever set.
			get { return new[] { IfConditionElement, ThenElement, ElseElement }.TakeWhile(x => x != null); }
		}

		protected IDDMExpressionElement IfConditionElement { get; private set; }

		protected IDDMElement ThenElement { get; private set; }

		protected IDDMElement ElseElement { get; private set; }

		public bool IsCompiled => _IsCompiled.HasValue && _IsCompiled.Value;

		/// <summary>
		/// Runs once per block after it first receives a context. A single failed child makes the
		/// whole result false.
		/// </summary>
		public virtual void Compile(IDDMCompilationContext context)
		{
			if (context != null && !_IsCompiled.HasValue)
			{
				DataDiagnosticsManager.Trace.Compiling(this);
				var isCompiled = true;

				var nestedContext = context.Clone();

				foreach (var element in Elements)
				{
					element.Compile(nestedContext);
					isCompiled &= element.IsCompiled;
				}

				foreach (var extVariable in nestedContext.ResolvedVariables)
				{
					_ExternalVariables.Add(extVariable);
				}

				_IsCompiled = isCompiled;
			}
		}

		public virtual void Evaluate(IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			DataDiagnosticsManager.Trace.Evaluating(this);
			if ((context != null) && IsCompiled)
			{
				var nestedContext = context.Clone();
				nestedContext.AddVariableCollection(_ExternalVariables);

				if (IfConditionElement != null)
				{
					// Convert.ToBoolean turns the condition's object result into the branch
					// choice. A null result converts to false, which selects the else child when
					// one exists.
					if (Convert.ToBoolean(IfConditionElement.Evaluate(nestedContext)))
					{
						if (ThenElement != null)
						{
							ThenElement.Evaluate(nestedContext, addDiagnostic, cancellationToken);
						}
					}
					else if (ElseElement != null)
					{
						ElseElement.Evaluate(nestedContext, addDiagnostic, cancellationToken);
					}
				}
			}
		}

		/// <summary>
		/// Filled by Compile from the clone's ResolvedVariables, then added to every nested
		/// evaluation context.
		/// </summary>
		protected readonly IList<IDDMVariable> _ExternalVariables = new List<IDDMVariable>();

		#region IDDMElementBuilder members

		/// <summary>
		/// Hook for subclasses. The base class reads no properties.
		/// </summary>
		protected virtual void SetProperty(string name, string value)
		{
		}

		public IDDMElementBuilder<T> SetProperties(IEnumerable<KeyValuePair<string, string>> properties)
		{
			if (properties != null)
			{
				foreach (var item in properties)
				{
					SetProperty(item.Key, item.Value);
				}
			}
			return this;
		}

		public void Add(IDDMElement item)
		{
			if (item != null)
			{
				switch (item.Type)
				{
					case "ifCondition":
						// Only the first condition is kept, and later conditions are ignored.
						if (IfConditionElement == null)
						{
							IfConditionElement = item as IDDMExpressionElement;
						}
						break;

					case "then":
					case "thenAction":
						// A then that arrives before the condition is dropped, not held, so
						// children must be added in condition, then, else order.
						if ((IfConditionElement != null) && (ThenElement == null))
						{
							ThenElement = item;
						}
						break;

					case "else":
					case "elseAction":
						// An else is accepted only after both the condition and the then, and only
						// once.
						if ((IfConditionElement != null) && (ThenElement != null) && (ElseElement == null))
						{
							ElseElement = item;
						}
						break;
				}
			}
		}

		public IDDMElementBuilder<T> AddRange(IEnumerable<IDDMElement> collection)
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

		/// <summary>
		/// An else is optional. The as-cast returns the block as its concrete type T.
		/// </summary>
		public T Build()
		{
			return ((IfConditionElement != null) && (ThenElement != null)) ? this as T : null;
		}

		#endregion

		public override string ToString()
		{
			return Type;
		}
	}
}
