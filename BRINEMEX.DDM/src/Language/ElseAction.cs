/*
 * Holds the expression for the else branch of a rule and acts as its own builder. SetExpression
 * stores the text, Build returns the same instance only if an expression was set, and Compile
 * turns the text into an IDDMExpression through the compilation context. Evaluation then runs that
 * expression and passes a non-null result to the diagnostic callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Misc;
using BRINEMEX.DDM.Evaluation;

namespace BRINEMEX.DDM.Language
{
	internal class ElseAction : IDDMExpressionElement, IDDMExpressionElementBuilder<ElseAction>
	{
		private ElseAction() { }

		public string Type
		{
			get { return "elseAction"; }
		}

		public bool IsCompiled 
		{
			get { return CompiledExpression != null; }
		}

		/// <summary>
		/// Compiles at most once. When the context returns null, CompiledExpression stays null and
		/// IsCompiled stays false, so the next call tries again.
		/// </summary>
		public void Compile(IDDMCompilationContext context)
		{
			if (!IsCompiled)
			{
				DataDiagnosticsManager.Trace.Compiling(this);
				CompiledExpression = context.Compile(Expression);
			}
		}

		public object Evaluate(IDDMEvaluationContext context)
		{
			return IsCompiled ? CompiledExpression.Evaluate(context) : null;
		}

		/// <summary>
		/// Cancellation is checked first. A null context or a missing compiled expression adds
		/// nothing. Otherwise the result is passed to addDiagnostic as IDiagnostic.
		/// </summary>
		public void Evaluate(IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			DataDiagnosticsManager.Trace.Evaluating(this);
			if ((context != null) && IsCompiled)
			{
				var runtimeValue = Evaluate(context);

				if (runtimeValue != null)
				{
					addDiagnostic(runtimeValue as IDiagnostic);
				}
			}
		}

		public string Expression { get; private set; }

		public IDDMExpression CompiledExpression { get; private set; }

		internal static IDDMExpressionElementBuilder<ElseAction> Builder
		{
			get { return new ElseAction(); }
		}

		#region IDDMExpressionElementBuilder<ElseAction> members

		public IDDMExpressionElementBuilder<ElseAction> SetExpression(string expression)
		{
			Expression = expression;
			return this;
		}

		public IDDMElementBuilder<ElseAction> SetProperties(IEnumerable<KeyValuePair<string, string>> properties)
		{
			return this;
		}

		public void Add(IDDMElement item)
		{
		}

		public IDDMElementBuilder<ElseAction> AddRange(IEnumerable<IDDMElement> collection)
		{
			return this;
		}

		/// <summary>
		/// Returns null only when no expression was set. An empty string still counts as set.
		/// </summary>
		public ElseAction Build()
		{
			return (Expression != null) ? this : null;
		}

		#endregion

		public override string ToString()
		{
			return string.Format("{0} '{1}'", Type, Expression);
		}
	}
}
