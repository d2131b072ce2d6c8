/*
 * An if/then/else rule guarded by an optional relevance test read from the 'rel' property. It
 * inherits the child slots and builder methods from RuleBlock. It overrides Compile so the
 * relevance expression compiles before the children. It overrides Evaluate so the condition runs
 * only when the rule is compiled and relevant, followed by the then or else child in a cloned
 * context that holds the variables resolved at compile time.
 */
using System;
using System.Diagnostics;
using System.Threading;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Misc;
using BRINEMEX.DDM.Evaluation;

namespace BRINEMEX.DDM.Language
{
	internal class Rule : RuleBlock<Rule>, ICheckRelevance
	{
		/// <summary>
		/// Starts as the always-true Default, so a rule without 'rel' is always relevant.
		/// </summary>
		protected ICheckRelevance _RelevanceImpl { get; private set; } = RelevanceCheck.Default;

		private Rule() { }

		public override string Type
		{
			get { return "rule"; }
		}

		public override void Compile(IDDMCompilationContext context)
		{
			if (context != null && !_IsCompiled.HasValue)
			{
				DataDiagnosticsManager.Trace.Compiling(this);
				var isCompiled = true;

				if (RelevanceExpression != null)
				{
					_RelevanceImpl = RelevanceCheck.Compile(RelevanceExpression, context);
					// A 'rel' that fails to compile falls back to Default, whose compiled
					// expression is null. The rule is then marked uncompiled, and its children are
					// never compiled.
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

		public override void Evaluate(IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			DataDiagnosticsManager.Trace.Evaluating(this);
			// IsCompiled is tested before relevance, so an uncompiled rule never evaluates its
			// relevance expression.
			if ((context != null) && IsCompiled && IsRelevant(context))
			{
				var nestedContext = context.Clone();
				nestedContext.AddVariableCollection(_ExternalVariables);

				if (IfConditionElement != null)
				{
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

		public string RelevanceExpression { get; private set; }

		public IDDMExpression CompiledRelevanceExpression
		{
			get { return _RelevanceImpl.CompiledRelevanceExpression; }
		}

		public bool IsRelevant(IDDMEvaluationContext context)
		{
			return _RelevanceImpl.IsRelevant(context);
		}

		public static IDDMElementBuilder<Rule> Builder
		{
			get { return new Rule(); }
		}

		/// <summary>
		/// Replaces the base hook, which does nothing. A blank 'rel' is ignored and leaves the rule
		/// always relevant.
		/// </summary>
		protected override void SetProperty(string name, string value)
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
	}
}
