/*
 * Evaluates its child elements once for every node chosen by a select expression. The builder
 * reads the 'select' property, and Add keeps only foreach, choose, rule and var children. Compile
 * must succeed before Evaluate does anything. It compiles the select and every child in a cloned
 * context, then records the variables that context resolved. Evaluate adds those variables to a
 * cloned evaluation context, walks the selected nodes, and evaluates every child in a context
 * scoped to the current node.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml.XPath;
using BRINEMEX.DDM.Evaluation;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.DDM.Language
{
	internal class ForEach : IDDMCompoundElement, IDDMElementBuilder<ForEach>
	{
		protected ForEach() { }

		public string SelectExpression { get; private set; }

		public IDDMExpression CompiledSelectExpression { get; private set; }

		public string Type
		{
			get { return "foreach"; }
		}

		/// <summary>
		/// Null means Compile has not yet run with a context. False means it ran and failed, and a
		/// failed compile is never retried.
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
				var isCompiled = false;

				var select = context.Compile(SelectExpression);
				// Only a select that returns a node set is accepted. Any other return type leaves
				// the loop uncompiled for good.
				if ((select != null) && (select.ReturnType == DDMExpressionReturnType.NodeSet))
				{
					CompiledSelectExpression = select;
					isCompiled = (CompiledSelectExpression != null);
					if (isCompiled)
					{
						// The children compile against a clone of the context. Its
						// ResolvedVariables are then copied into _ExternalVariables so that
						// Evaluate can supply them later.
						var nestedContext = context.Clone();

						foreach (var element in Elements)
						{
							element.Compile(nestedContext);
							// One failed child marks the whole loop as uncompiled, but the
							// remaining children are still compiled.
							isCompiled &= element.IsCompiled;
						}

						foreach (var extVariable in nestedContext.ResolvedVariables)
						{
							_ExternalVariables.Add(extVariable);
						}
					}
				}

				_IsCompiled = isCompiled;
			}
		}

		public void Evaluate(IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			DataDiagnosticsManager.Trace.Evaluating(this);
			if ((context != null) && IsCompiled)
			{
				// AddVariableCollection exposes the variables resolved at compile time to the
				// select expression and to every child.
				var selectContext = context.Clone() as DDMEvaluationContext;
				selectContext.AddVariableCollection(_ExternalVariables);

				var iterator = CompiledSelectExpression.Evaluate(selectContext) as XPathNodeIterator;

				if (iterator != null)
				{
					// OfType visits only nodes exposed as DDMDocumentNavigator and skips any
					// others the iterator yields.
					var items = iterator.OfType<DDMDocumentNavigator>();
					foreach (var item in items)
					{
						DataDiagnosticsManager.Trace.ForEachIteration(item);
						cancellationToken.ThrowIfCancellationRequested();
						// Each selected node gets a fresh scoped context that all children share
						// for that pass. For example, three selected nodes give three contexts,
						// and each child is evaluated three times.
						var iterationContext = selectContext.CloneInScope(item);
						foreach (var element in Elements)
						{
							element.Evaluate(iterationContext, addDiagnostic, cancellationToken);
						}
					}
				}
			}
		}

		public IEnumerable<IDDMElement> Elements
		{
			get { return _Elements; }
		}

		internal static IDDMElementBuilder<ForEach> Builder
		{
			get { return new ForEach(); }
		}

		/// <summary>
		/// Only 'select' is recognised. A blank or whitespace value is ignored, so Build then
		/// returns null.
		/// </summary>
		void SetProperty(string name, string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				switch (name)
				{
					case "select":
						SelectExpression = value;
						break;
				}
			}
		}

		#region IDDMElementBuilder<ForEach> members

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly IList<IDDMElement> _Elements = new List<IDDMElement>();
		public IDDMElementBuilder<ForEach> SetProperties(IEnumerable<KeyValuePair<string, string>> properties)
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
		/// Null items and items of other types are dropped without error. Children are evaluated in
		/// the order they are added.
		/// </summary>
		public void Add(IDDMElement item)
		{
			if (item != null)
			{
				switch (item.Type)
				{
					case "foreach":
					case "choose":
					case "rule":
					case "var":
						_Elements.Add(item);
						break;
				}
			}
		}

		public IDDMElementBuilder<ForEach> AddRange(IEnumerable<IDDMElement> collection)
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

		public ForEach Build()
		{
			return (SelectExpression != null) ? this : null;
		}

		#endregion

		/// <summary>
		/// Filled by the single successful entry into Compile, then added to every evaluation
		/// context.
		/// </summary>
		private readonly IList<IDDMVariable> _ExternalVariables = new List<IDDMVariable>();

		public override string ToString()
		{
			return string.Format("{0} select='{1}'", Type, SelectExpression);
		}
	}
}
