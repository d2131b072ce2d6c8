/*
 * A conditional element guarded by a relevance expression, in one of two forms. The value form has
 * a "value" expression and no children and serves as an override inside var; the body form holds
 * leading var elements followed by choose and rule elements. Compile runs once, requires the
 * relevance expression to compile to a Boolean, and compiles the value and the children in a
 * cloned context extended with the external variables. Evaluation runs the body only when it is
 * relevant and compiled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.DDM.Language {
    internal class When : IDDMCompoundElement, IDDMElement, ICheckRelevance, IDDMElementBuilder<When>, IDDMExpressionElement {
        /// <summary>
        /// null means Compile has not run, false that it ran and failed, and true that it
        /// succeeded.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never)]
        private bool? _IsCompiled;

        protected ICheckRelevance _RelevanceImpl {
            get;
            private set;
        } = RelevanceCheck.Default;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IList<IDDMElement> _Elements = new List<IDDMElement>();

        private readonly IList<IDDMVariable> _ExternalVariables = new List<IDDMVariable>();

        private When() {
        }

        public IEnumerable<IDDMElement> Elements {
            get {
                // A value-form When exposes no children, whatever the list holds.
                return Expression == null ? _Elements : Enumerable.Empty<IDDMElement>();
            }
        }

        public string Type {
            get {
                return "when";
            }
        }

        public bool IsCompiled {
            get {
                return _IsCompiled.HasValue && _IsCompiled.Value;
            }
        }

        public void Compile(IDDMCompilationContext context) {
            // Because the check is on HasValue, a failed compile is not retried; a null context
            // leaves the element unattempted.
            if (context != null && !_IsCompiled.HasValue) {
                DataDiagnosticsManager.Trace.Compiling(this);

                var result = false;

                _RelevanceImpl = RelevanceCheck.Compile(RelevanceExpression, context);
                // If the relevance expression is missing or not Boolean, neither the value nor the
                // children are compiled and the element is marked failed; otherwise every child
                // must compile for the result to stay true.
                if (CompiledRelevanceExpression != null && CompiledRelevanceExpression.ReturnType == DDMExpressionReturnType.Boolean) {
                    result = true;
                    var newContext = context.Clone();
                    newContext.AddVariableCollection(_ExternalVariables);
                    if (Expression != null) {
                        CompiledExpression = newContext.Compile(Expression);
                        result &= CompiledExpression != null;
                    }
                    foreach (var element in Elements) {
                        element.Compile(newContext);
                        result &= element.IsCompiled;
                    }
                }

                _IsCompiled = result;
            }
        }

        public void Evaluate(IDDMEvaluationContext context, System.Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken) {
            cancellationToken.ThrowIfCancellationRequested();

            DataDiagnosticsManager.Trace.Evaluating(this);
            if (context != null && IsRelevant(context) && IsCompiled) {
                // only push vars and process body if relevant
                var ctxt = context.Clone();
                // Children run in a clone, so variables that child var elements add during
                // evaluation stay local to this body; cancellation is checked after each child.
                foreach (var element in Elements) {
                    element.Evaluate(ctxt, addDiagnostic, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
        }

        public string Expression { get; private set; }
        public IDDMExpression CompiledExpression { get; private set; }

        public object Evaluate(IDDMEvaluationContext context) {
            object result = null;

            // Returns null when the element is not compiled or not relevant; a Var that chose this
            // override receives that null as its value.
            if (IsCompiled && IsRelevant(context)) {
                result = CompiledExpression.Evaluate(context);
            }

            return result;
        }

        public string RelevanceExpression { get; private set; }
        public IDDMExpression CompiledRelevanceExpression { get { return _RelevanceImpl.CompiledRelevanceExpression; } }

        public bool IsRelevant(IDDMEvaluationContext context) {
            return _RelevanceImpl.IsRelevant(context);
        }

        public static IDDMElementBuilder<When> Builder { get { return new When(); } }

        private void SetProperty(string name, string value) {
            if (string.IsNullOrWhiteSpace(value)) { return; }

            switch (name) {
                case "rel":
                    RelevanceExpression = value;
                    break;

                case "value":
                    Expression = value;
                    break;

                default:
                    break;
            }
        }

        public IDDMElementBuilder<When> SetProperties(IEnumerable<KeyValuePair<string, string>> properties) {
            if (properties != null) {
                foreach (var prop in properties) { SetProperty(prop.Key, prop.Value); }
            }
            return this;
        }

        public void Add(IDDMElement item) {
            // Children are refused once a value expression is set.
            if (item != null && Expression == null) {
                switch (item.Type) {
                    case "var":
                        var last = Elements.LastOrDefault();
                        // A var is kept only while nothing but vars precede it: in var, rule, var
                        // the second var is dropped.
                        if (last == null || last.Type == "var") {
                            _Elements.Add(item);
                        }
                        break;

                    case "choose":
                    case "rule":
                        _Elements.Add(item);
                        break;

                    default:
                        break;
                }
            }
        }

        public IDDMElementBuilder<When> AddRange(IEnumerable<IDDMElement> collection) {
            if (collection != null) {
                foreach (var element in collection) {
                    Add(element);
                }
            }
            return this;
        }

        public When Build() {
            When result = null;

            // Without a rel attribute Build returns null. With one, exactly one form must be
            // present: a value together with children, or neither, throws NotImplementedException.
            if (RelevanceExpression != null) {
                if (Expression != null && !Elements.Any()) {
                    result = this;
                } else if (Expression == null && Elements.Any()) {
                    result = this;
                } else {
                    throw new NotImplementedException();
                }
            }

            return result;
        }

        public override string ToString() {
            return string.Format("{0} rel='{1}'", Type, RelevanceExpression);
        }
    }
}
