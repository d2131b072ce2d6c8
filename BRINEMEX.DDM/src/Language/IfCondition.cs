/*
 * Holds the boolean test of a rule block. The builder stores the expression text. Compile keeps
 * the compiled form only when it returns a Boolean. The one-argument Evaluate returns the raw
 * value of the test so the enclosing block can convert it and choose a branch.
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
	internal class IfCondition : IDDMExpressionElement, IDDMExpressionElementBuilder<IfCondition>
	{
		private IfCondition() { }

		public string Type
		{
			get { return "ifCondition"; }
		}

		public bool IsCompiled 
		{
			get { return CompiledExpression != null; }
		}

		/// <summary>
		/// A null or non-Boolean compile result leaves CompiledExpression null. IsCompiled then
		/// stays false, and a later call compiles again.
		/// </summary>
		public void Compile(IDDMCompilationContext context)
		{
			if (!IsCompiled)
			{
				DataDiagnosticsManager.Trace.Compiling(this);
				var expr = context.Compile(Expression);
				if ((expr != null) && (expr.ReturnType == DDMExpressionReturnType.Boolean))
				{
					CompiledExpression = expr;
				}
			}
		}

		public string Expression { get; private set; }

		public IDDMExpression CompiledExpression { get; private set; }

		internal static IDDMExpressionElementBuilder<IfCondition> Builder
		{
			get { return new IfCondition(); }
		}

		#region IDDMExpressionElementBuilder<IfCondition> members

		public IDDMExpressionElementBuilder<IfCondition> SetExpression(string expression)
		{
			Expression = expression;
			return this;
		}

		public IDDMElementBuilder<IfCondition> SetProperties(IEnumerable<KeyValuePair<string, string>> properties)
		{
			return this;
		}

		public void Add(IDDMElement item)
		{
		}

		public IDDMElementBuilder<IfCondition> AddRange(IEnumerable<IDDMElement> collection)
		{
			return this;
		}

		public IfCondition Build()
		{
			return (Expression != null) ? this : null;
		}

		#endregion

		/// <summary>
		/// Returns the raw result, or null when uncompiled. RuleBlock converts the result with
		/// Convert.ToBoolean.
		/// </summary>
		public object Evaluate(IDDMEvaluationContext context)
		{
			DataDiagnosticsManager.Trace.Evaluating(this);
			return IsCompiled ? CompiledExpression.Evaluate(context) : null;
		}

		/// <summary>
		/// Adds no diagnostics; a condition produces its value only through the other Evaluate
		/// overload.
		/// </summary>
		public void Evaluate(IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationTokenb)
		{
		}

		public override string ToString()
		{
			return string.Format("{0} '{1}'", Type, Expression);
		}
	}
}
