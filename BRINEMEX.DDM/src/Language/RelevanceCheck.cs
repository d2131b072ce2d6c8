/*
 * Decides whether a rule or rule set applies in an evaluation context. Compile turns a relevance
 * expression into a boolean check, wrapping it in boolean(...) when it returns some other type.
 * When neither form compiles, it returns the shared Default check. That check has no expressions
 * and always answers true.
 */
using System;
using System.Diagnostics;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Misc;
using BRINEMEX.DDM.Evaluation;

namespace BRINEMEX.DDM.Language
{
	internal class RelevanceCheck : ICheckRelevance
	{
		protected RelevanceCheck() { }

		protected class TrueRelevanceCheck : ICheckRelevance
		{
			internal TrueRelevanceCheck() { }

			public IDDMExpression CompiledRelevanceExpression { get; }

			public string RelevanceExpression { get; }

			public bool IsRelevant(IDDMEvaluationContext context)
			{
				return true;
			}
		}

		internal static ICheckRelevance Default { get; } = new TrueRelevanceCheck();

		public static ICheckRelevance Compile(string expression, IDDMCompilationContext context)
		{
			ICheckRelevance result = null;
			var expr = context.Compile(expression);

			if ((expr != null) && (expr.ReturnType != DDMExpressionReturnType.Boolean))
			{
				// Example: an expression 'count(x)' that compiles as a number is compiled a second
				// time as 'boolean(count(x))'.
				expr = context.Compile("boolean(" + expression + ")");
			}

			if ((expr != null) && (expr.ReturnType == DDMExpressionReturnType.Boolean))
			{
				result = new RelevanceCheck()
				{
					CompiledRelevanceExpression = expr,
					RelevanceExpression = expression,
				};
			}

			// Default's CompiledRelevanceExpression is null, which lets Rule and RuleSet recognise
			// a relevance expression that failed to compile.
			return result ?? Default;
		}

		public IDDMExpression CompiledRelevanceExpression { get; private set; }

		public string RelevanceExpression { get; private set; }

		public bool IsRelevant(IDDMEvaluationContext context)
		{
			var result = true;

			if (CompiledRelevanceExpression != null)
			{
				DataDiagnosticsManager.Trace.EvaluatingRelevanceExpression(CompiledRelevanceExpression);
				// Convert.ToBoolean coerces the evaluated result, and the two trace calls bracket
				// the evaluation.
				result = Convert.ToBoolean(CompiledRelevanceExpression.Evaluate(context));
				DataDiagnosticsManager.Trace.EvaluatedRelevanceExpression(CompiledRelevanceExpression, result);
			}

			return result;
		}
	}
}
