/*
 * A named variable whose default value expression is compiled and registered in the compilation
 * context, with optional "when" children that override the value while their relevance holds.
 * Compile rejects a name that already resolves, compiles the value, then the children, and only
 * then registers itself. Evaluation re-adds the variable to the evaluation context, and
 * Evaluate(context) returns the first relevant override or else the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.DDM.Language {
    /// <summary>
    /// Enables configuration time, static compiled variables.
    /// </summary>
    /// <remarks>XML language element &quot;var&quot;
    /// <para>Controls application of "var" to the diagnostic documents.</para>
    /// </remarks>
    internal class Var : IDDMCompoundElement, IDDMElement, IDDMElementBuilder<Var>, IDDMVariable, ICloneable_<IDDMVariable> {
        private readonly List<IDDMElement> _Elements = new List<IDDMElement>();

        private Var() {
        }

        /// <summary>
        /// The copy shares the source's compiled value and its when element instances instead of
        /// compiling or rebuilding them.
        /// </summary>
        protected Var(Var other) {
            if (other == null) { throw new ArgumentNullException(); }
            
            Name = other.Name;
            Value = other.Value;
            CompiledValue = other.CompiledValue;
            AddRange(other.Elements);
        }

        public string Type {
            get {
                return "var";
            }
        }

        public bool IsCompiled {
            get {
                return CompiledValue != null;
            }
        }

        public void Compile(IDDMCompilationContext context) {
            if (!IsCompiled) {
                DataDiagnosticsManager.Trace.Compiling(this);

                // The duplicate check runs before anything is compiled, so a second var with an
                // existing name throws DuplicateVariableException rather than replacing the first.
                if (context.ResolveVariable(Identifier) != null) { throw new DuplicateVariableException(Identifier); }

                DataDiagnosticsManager.Trace.Compiling(Value);

                CompiledValue = context.Compile(Value);
                if (IsCompiled) {
                    // Children are compiled before AddVariable, so this variable is not yet
                    // resolvable while its own when expressions compile. A value that fails to
                    // compile is traced and not registered, and IsCompiled stays false, so a later
                    // Compile tries again.
                    foreach (var element in Elements) { element.Compile(context); }

                    context.AddVariable(this);
                } else {
                    DataDiagnosticsManager.Trace.FailedToCompileExpression(Value, null);
                }
            }
        }

        public void Evaluate(IDDMEvaluationContext context, System.Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken) {
            cancellationToken.ThrowIfCancellationRequested();

            DataDiagnosticsManager.Trace.Evaluating(this);

            if (context != null ) {
                // Makes the variable visible to elements evaluated after it in the same context;
                // no diagnostics are produced.
                if (IsCompiled) { context.AddVariable(this); }
           }
        }

        public IEnumerable<IDDMElement> Elements { get { return _Elements; } }

        public string Name { get; private set; }
        public string Value { get; private set; }

        private IDDMExpression CompiledValue { get; set; }

        public static IDDMElementBuilder<Var> Builder { get { return new Var(); } }

        private void SetProperty(string name, string value) {
            // All properties required, i.e. we don't catch if name/value are left empty (n.b. both can be assembled from other language elements)
            if (string.IsNullOrWhiteSpace(value)) { return; }

            // Blank values never reach this switch, so an empty attribute leaves the property
            // unset. Names must start with a lower-case letter: "total" is kept, while "Total" is
            // ignored, leaving Name null so Build returns null.
            switch (name) {
                case "name":
                    if (!string.IsNullOrEmpty(value) && char.IsLower(value[0])) { Name = value; }
                    break;

                case "value":
                    Value = value;
                    break;

                default:
                    break;
            }
        }

        public IDDMElementBuilder<Var> SetProperties(IEnumerable<KeyValuePair<string, string>> properties) {
            if (properties != null) {
                foreach (var prop in properties) { SetProperty(prop.Key, prop.Value); }
            }
            return this;
        }

        public void Add(IDDMElement item) {
            // Only when elements are kept; null items and every other type are dropped.
            if (item != null && item.Type == "when") {
                _Elements.Add(item);
            }
        }

        public IDDMElementBuilder<Var> AddRange(IEnumerable<IDDMElement> collection) {
            if (collection != null) {
                foreach (var element in collection) {
                    Add(element);
                }
            }
            return this;
        }

        public Var Build() {
            Var result = null;

            if (Name != null && Value != null) {
                result = this;
            }

            return result;
        }

        public string Identifier { get { return Name; } }

        public DDMExpressionReturnType VariableType {
            get {
                // Requires a successful Compile, since CompiledValue is null before then.
                return CompiledValue.ReturnType;
            }
        }

        public object Evaluate(IDDMEvaluationContext context) {
            object result = null;

            if (context != null) {
                // Overrides are tried in document order and the first relevant one wins; if two
                // whens are both relevant, the first one's value is returned. The default value is
                // used only when none is relevant.
                var relevant = Elements.OfType<When>().FirstOrDefault(x => x.IsRelevant(context));

                result = relevant != null ? relevant.Evaluate(context) : CompiledValue.Evaluate(context);
            }

            return result;
        }

        /// <summary>
        /// Gets a clone that is a copy of the class instance.
        /// </summary>
        /// <returns>
        /// An <see cref="IDDMVariable"/> that is a copy of the current object.
        /// </returns>
        public IDDMVariable Clone() {
            return new Var(this);
        }

        public override string ToString() {
            return string.Format("{0} '{1}'", Type, Name);
        }
    }
}
