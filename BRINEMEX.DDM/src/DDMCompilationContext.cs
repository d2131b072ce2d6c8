/*
 * Collects the variables an XPath expression may reference and compiles expressions against them,
 * together with a tax context of mode, year and language. It is set up fluently through Builder:
 * SetTaxContext and AddVariableResolver, then BuildContext, which registers the built-in
 * variables. During compilation ResolveVariable looks in the local table first and otherwise asks
 * the resolvers in order, caching whatever they return. Clone yields a separate variable table
 * that still shares the resolver list.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Misc;
using BRINEMEX.DDM.Evaluation;

namespace BRINEMEX.DDM
{
    internal class DDMCompilationContext : DDMBaseContext,IDDMCompilationContext, IDDMRulesContext, ITaxContext, ICloneable_<IDDMCompilationContext>, IDDMCompilationContextBuilder
    {
        #region Fields
        /// <summary>
        /// Asked in insertion order; a clone holds this same list instance, so a resolver added to
        /// either context is seen by both.
        /// </summary>
        protected readonly IList<IDDMVariableResolver> _VariableResolvers = new List<IDDMVariableResolver>();
        /// <summary>
        /// Keyed by Identifier; AddVariable keeps identifiers unique.
        /// </summary>
        protected readonly IDictionary<string, IDDMVariable> _Variables = new Dictionary<string, IDDMVariable>();
        /// <summary>
        /// Variables that came from resolvers or BuildContext, exposed as ResolvedVariables; the
        /// copy constructor does not carry them over, so a clone starts with this list empty.
        /// </summary>
        protected readonly IList<IDDMVariable> _ExternalVariables = new List<IDDMVariable>();
        #endregion
        #region Constructors
        protected DDMCompilationContext()
        {
        }
        /// <summary>
        /// Copies the tax settings and re-adds each variable object itself, not a copy, into this
        /// instance's own dictionary; a null source gives an empty context.
        /// </summary>
        protected DDMCompilationContext(DDMCompilationContext other) : this()
        {
            if (other != null)
            {
                this.SetTaxContext(other);
                this._VariableResolvers = other._VariableResolvers;
                AddVariableCollection(other._Variables.Values);
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Each access returns a new, unconfigured context.
        /// </summary>
        public static IDDMCompilationContextBuilder Builder => new DDMCompilationContext();
        /// <summary>
        /// The prefix is ignored, so names resolve only by identifier; an unresolved name passes
        /// null to DDMContextVariable.Create.
        /// </summary>
        public override IXsltContextVariable ResolveVariable(string prefix, string name)
        {
            return DDMContextVariable.Create(ResolveVariable(name));
        }
        #endregion
        #region IDDMCompilationContext Members
        /// <summary>
        /// Null variables and blank identifiers are silently ignored; a second variable with an
        /// existing identifier throws DuplicateVariableException and leaves the first in place.
        /// </summary>
        public void AddVariable(IDDMVariable variable)
        {
            if (variable != null && !string.IsNullOrWhiteSpace(variable.Identifier))
            {
                if (!this._Variables.ContainsKey(variable.Identifier))
                {
                    this._Variables.Add(variable.Identifier, variable);
                    return;
                }
                throw new DuplicateVariableException(variable.Identifier);
            }
        }
        public void AddVariableCollection(IEnumerable<IDDMVariable> variables)
        {
            if (variables != null)
            {
                foreach (var variable in variables)
                {
                    AddVariable(variable);
                }
            }
        }
        /// <summary>
        /// Returns null when neither the table nor any resolver knows the identifier. After a
        /// resolver succeeds, later lookups of that identifier hit the table and skip the
        /// resolvers, while failed lookups query them again every time.
        /// </summary>
        public IDDMVariable ResolveVariable(string identifier)
        {
            IDDMVariable variable = null;
            if (!_Variables.TryGetValue(identifier, out variable))
            {
                foreach (var resolver in _VariableResolvers)
                {
                    if (resolver.TryResolve(identifier, this, out variable))
                    {
                        // A variable resolved before BuildContext ends up both in this list and in
                        // the table, so BuildContext's re-adding of this list would then throw
                        // DuplicateVariableException.
                        _ExternalVariables.Add(variable);
                        AddVariable(variable);
                        break;
                    }
                }
            }
            return variable;
        }
        /// <summary>
        /// The context itself is passed in, so functions and variables in the expression resolve
        /// through ResolveFunction and ResolveVariable here.
        /// </summary>
        public IDDMExpression Compile(string expression)
        {
            return DDMExpression.Compile(expression, this);
        }
        public IEnumerable<IDDMVariable> VariablesInContext => this._Variables.Values;
        public IEnumerable<IDDMVariable> ResolvedVariables => this._ExternalVariables;
        #endregion
        #region ITaxContext Members
        public TaxTypeEnum TaxMode { get; private set; }
        public TaxYear Year { get; private set; }
        public LanguageEnum Language { get; private set; }
        #endregion
        #region ICloneable Members
        public IDDMCompilationContext Clone()
        {
            return new DDMCompilationContext(this);
        }
        #endregion
        #region IDDMCompilationContextBuilder Members
        /// <summary>
        /// A null source leaves the current values unchanged; returning this allows call chaining.
        /// </summary>
        public IDDMCompilationContextBuilder SetTaxContext(ITaxContext taxContext)
        {
            if (taxContext != null)
            {
                TaxMode = taxContext.TaxMode;
                Year = taxContext.Year;
                Language = taxContext.Language;
            }
            return this;
        }
        public IDDMCompilationContextBuilder AddVariableResolver(IDDMVariableResolver variableResolver)
        {
            if (variableResolver != null)
            {
                this._VariableResolvers.Add(variableResolver);
            }
            return this;
        }
        /// <summary>
        /// Must run once, and before any lookup that a resolver satisfies: every entry of
        /// _ExternalVariables is added to the table, so an entry already there, or a second call,
        /// throws DuplicateVariableException. Variables added earlier with AddVariable clash only
        /// if they use one of the six built-in identifiers.
        /// </summary>
        public IDDMCompilationContext BuildContext()
        {
            // Each evaluator receives the evaluation argument x and falls back to a default when
            // it is null; for example, cc yields 1 with no argument and x.CurrentApplicant
            // otherwise.
            this._ExternalVariables.Add(DDMVariable.Builder.SetIdentifier("cc").SetVariableType(DDMExpressionReturnType.Number).SetEvaluator(x => x == null ? (object)1 : (object)x.CurrentApplicant).Build());
            // The lambdas capture this context, so the null fallback reads its Year and TaxMode at
            // evaluation time; clones receive these same variable objects and so still read the
            // original context's values.
            this._ExternalVariables.Add(DDMVariable.Builder.SetIdentifier("taxYear").SetVariableType(DDMExpressionReturnType.Number).SetEvaluator(x => (int)(short)(x == null ? this.Year : x.Year)).Build());
            this._ExternalVariables.Add(DDMVariable.Builder.SetIdentifier("taxMode").SetVariableType(DDMExpressionReturnType.Number).SetEvaluator(x => (int)(x == null ? this.TaxMode : x.TaxMode)).Build());
            // With an argument, "." is compiled against this context on each evaluation and
            // evaluated by x; with none, an empty node iterator is returned.
            this._ExternalVariables.Add(DDMVariable.Builder.SetIdentifier("this").SetVariableType(DDMExpressionReturnType.NodeSet).SetEvaluator(x => x == null ? (object)EmptyNodeIterator.GetEmpty() : (object)x.Evaluate(this.Compile("."))).Build());
            this._ExternalVariables.Add(DDMVariable.Builder.SetIdentifier("mode").SetVariableType(DDMExpressionReturnType.String).SetEvaluator(x => x == null ? DDMEvaluationMode.SingleCalculate.ToString() : x.EvaluationMode.ToString()).Build());
            // Ignores its argument and always reads the process-wide configuration value.
            this._ExternalVariables.Add(DDMVariable.Builder.SetIdentifier("applicationKind").SetVariableType(DDMExpressionReturnType.String).SetEvaluator(x => ConfigValues.Instance.ApplicationKind).Build());
            (this._ExternalVariables as List<IDDMVariable>).ForEach(x =>
            {
                this.AddVariable(x);
            });
            return this;
        }
        #endregion
    }
}
