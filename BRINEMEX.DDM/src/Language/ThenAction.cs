/*
 * Holds one action expression, compiles it through the compilation context and, when evaluated,
 * passes the result to the diagnostics callback as an IDiagnostic. Children and attributes are
 * ignored, and Build returns null unless an expression was set.
 */
using System.Threading;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Language {
    internal class ThenAction : IDDMExpressionElement, IDDMElement, IDDMExpressionElementBuilder<ThenAction>, IDDMElementBuilder<ThenAction> {
        private ThenAction() {
        }

        public string Type {
            get {
                return "thenAction";
            }
        }

        public bool IsCompiled {
            get {
                return CompiledExpression != null;
            }
        }

        /// <summary>
        /// Skipped once CompiledExpression is set; if context.Compile returns null the element
        /// stays uncompiled, and a later call tries again.
        /// </summary>
        public void Compile(IDDMCompilationContext context) {
            if (!IsCompiled) {
                DataDiagnosticsManager.Trace.Compiling(this);

                CompiledExpression =  context.Compile(Expression);
            }
        }

        public object Evaluate(IDDMEvaluationContext context) {
            if (!IsCompiled) { return null; }
            return CompiledExpression.Evaluate(context);
        }

        /// <summary>
        /// Does nothing without a context or a compiled expression; the result is passed through an
        /// as cast, so a value that is not an IDiagnostic reaches addDiagnostic as null.
        /// </summary>
        public void Evaluate(IDDMEvaluationContext context, System.Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken) {
            cancellationToken.ThrowIfCancellationRequested();

            DataDiagnosticsManager.Trace.Evaluating(this);

            if (context != null && IsCompiled) {
                addDiagnostic(Evaluate(context) as IDiagnostic);
            }
        }

        public string Expression { get; private set; }
        public IDDMExpression CompiledExpression { get; private set; }

        /// <summary>
        /// Each access creates a fresh instance, so every builder chain starts empty.
        /// </summary>
        internal static IDDMExpressionElementBuilder<ThenAction> Builder { get { return new ThenAction(); } }

        public IDDMExpressionElementBuilder<ThenAction> SetExpression( string expression) {
            Expression = expression;

            return this;
        }

        public IDDMElementBuilder<ThenAction> SetProperties( System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> properties) {
            // Nothing to do, anything we should be looking for when setting properties are taken from other elements e.g. attributes

            return this;
        }

        public void Add(IDDMElement item) {
            // no-op as no legal elements at this point
        }

        public IDDMElementBuilder<ThenAction> AddRange(System.Collections.Generic.IEnumerable<IDDMElement> collection) {
            // no-op as no legal elements at this point

            return this;
        }

        /// <summary>
        /// Returning null lets the serializer yield null for an action that has no text.
        /// </summary>
        public ThenAction Build() {
            if (Expression == null) { return null; }
            return this;
        }

        public override string ToString() {
            return string.Format("{0} '{1}'", Type, Expression);
        }
    }
}
