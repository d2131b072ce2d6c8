/*
 * Groups rules, loops, choices and variables under an optional relevance test read from 'rel'. Add
 * keeps only var, foreach, choose and rule children, and Build returns the set only when at least
 * one child was kept. Compile first compiles the relevance expression. If that succeeds, it
 * compiles every child in a cloned context and records the variables that context resolved. When
 * the set is relevant and compiled, Evaluate adds those variables to a cloned context and
 * evaluates the children in order.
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
	internal class RuleSet : IDDMCompoundElement, ICheckRelevance, IDDMElementBuilder<RuleSet>
	{
		/// <summary>
		/// Starts as the always-true Default and is replaced in Compile when a 'rel' expression is
		/// set.
		/// </summary>
		protected ICheckRelevance _RelevanceImpl { get; private set; } = RelevanceCheck.Default;

		private RuleSet() { }

		public string Type
		{
			get { return "ruleset"; }
		}

		/// <summary>
		/// Null until Compile runs with a context. False after a failure, which blocks any retry.
		/// </summary>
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
				var isCompiled = true;

				if (RelevanceExpression != null)
				{
					_RelevanceImpl = RelevanceCheck.Compile(RelevanceExpression, context);
					// A failed 'rel' falls back to Default, whose null compiled expression marks
					// the set as uncompiled and skips compiling its children.
					isCompiled &= CompiledRelevanceExpression != null;
				}

				if (isCompiled)
				{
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
				}

				_IsCompiled = isCompiled;
			}
		}

		public void Evaluate(IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			DataDiagnosticsManager.Trace.Evaluating(this);
			// Relevance is tested before IsCompiled, the reverse of Rule. So a set whose relevance
			// compiled but whose children failed still evaluates its relevance expression before
			// it is skipped.
			if ((context != null) && IsRelevant(context) && IsCompiled)
			{
				var nestedContext = context.Clone();
				nestedContext.AddVariableCollection(_ExternalVariables);

				// The children share one nested context and run in the order they were added.
				foreach (var element in Elements)
				{
					element.Evaluate(nestedContext, addDiagnostic, cancellationToken);
				}
			}
		}

		public IEnumerable<IDDMElement> Elements
		{
			get { return _Elements; }
		}

		public string RelevanceExpression { get; private set; }

		public IDDMExpression CompiledRelevanceExpression
		{
			get { return _RelevanceImpl.CompiledRelevanceExpression; }
		}

		public bool IsRelevant(IDDMEvaluationContext context)
		{
			return _RelevanceImpl.IsRelevant(context);
		}

		internal static IDDMElementBuilder<RuleSet> Builder
		{
			get { return new RuleSet(); }
		}

		/// <summary>
		/// Only 'rel' is read, and blank or whitespace values are ignored.
		/// </summary>
		protected void SetProperty(string name, string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				switch (name)
				{
					case "rel":
						RelevanceExpression = value;
						break;
				}
			}
		}

		#region IDDMElementBuilder<RuleSet> members

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly IList<IDDMElement> _Elements = new List<IDDMElement>();
		public IDDMElementBuilder<RuleSet> SetProperties(IEnumerable<KeyValuePair<string, string>> properties)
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

		/// <summary>
		/// Null items and items of other types, such as a bare then or ifCondition, are dropped
		/// without error.
		/// </summary>
		public void Add(IDDMElement item)
		{
			if (item != null)
			{
				switch (item.Type)
				{
					case "var":
					case "foreach":
					case "choose":
					case "rule":
						_Elements.Add(item);
						break;
				}
			}
		}

		public IDDMElementBuilder<RuleSet> AddRange(IEnumerable<IDDMElement> collection)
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
		/// Returns null when every added child was dropped. Properties alone do not make a set
		/// buildable.
		/// </summary>
		public RuleSet Build()
		{
			RuleSet result = null;
			if (Elements.Any())
			{
				result = this;
			}
			return result;
		}

		#endregion
		
		/// <summary>
		/// Filled by Compile, then added to the nested context of every evaluation.
		/// </summary>
		private readonly IList<IDDMVariable> _ExternalVariables = new List<IDDMVariable>();

		public override string ToString()
		{
			return Type;
		}
	}
}
