/*
 * Builds and holds the state that an XPath expression is evaluated against: a navigator over a
 * document, the current applicant, the evaluation and tax modes, named variables resolved through
 * ResolveVariable, and a table of settings. An instance from Builder collects globals, settings,
 * tax context and a document. BuildContext then positions that instance's navigator on the
 * applicant's node and returns a clone, so the builder itself is never handed out. Each clone
 * copies the variable entries into its own dictionary but shares the settings dictionary with its
 * source. Evaluate clones both the compiled expression and the navigator on every call, so
 * evaluation leaves the context's own position and expression untouched.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Misc;
using static BRINEMEX.Infrastructure.Conversion;

namespace BRINEMEX.DDM.Evaluation
{
    internal class DDMEvaluationContext : DDMBaseContext, IDDMEvaluationContextBuilder, IDDMEvaluationContext, IDDMRulesContext, ITaxContext, ICloneable_<IDDMEvaluationContext>
    {

        private DDMDocumentNavigator _Scope;
        protected DDMEvaluationContext() { }
        protected DDMEvaluationContext(IDDMEvaluationContext other) : this(other, null) { }
        /// <summary>
        /// Copies state only when other is a DDMEvaluationContext; any other implementation yields
        /// a context with default values. A non-null scope replaces the source's navigator, and
        /// whichever one is used is cloned, so moving this context's navigator cannot move the
        /// source's.
        /// </summary>
        protected DDMEvaluationContext(IDDMEvaluationContext other, DDMDocumentNavigator scope)
        {
            if (other is DDMEvaluationContext otherContext)
            {
                EvaluationMode = other.EvaluationMode;
                SetCurrentApplicant(other.CurrentApplicant);
                SetRelevanceContext(other.RelevanceContext);

                var scopeDef = scope ?? otherContext.Scope;
                Scope = scopeDef.Clone() as DDMDocumentNavigator;

                TaxMode = otherContext.TaxMode;
                Year = otherContext.Year;
                Language = otherContext.Language;

                // Entries are copied one by one into this instance's own dictionary, so variables
                // added to the clone later stay out of the source, while the variable objects
                // themselves are shared.
                foreach (var kvp in otherContext._Variables)
                {
                    _Variables.Add(kvp);
                }

                //no dependancy on the references of this
                _Settings = otherContext._Settings;
            }
        }

        /// <summary>
        /// Each access returns a fresh, empty context that is configured as a builder.
        /// </summary>
        internal static IDDMEvaluationContextBuilder Builder => new DDMEvaluationContext();

        public IDDMEvaluationContextBuilder SetEvaluationMode(DDMEvaluationMode evaluationMode)
        {
            EvaluationMode = evaluationMode;
            return this;
        }

        public IDDMEvaluationContextBuilder SetCurrentApplicant(short applicantID)
        {
            CurrentApplicant = applicantID;
            return this;
        }

        public IDDMEvaluationContextBuilder SetRelevanceContext(IRelevanceContext relevanceContext)
        {
            RelevanceContext = relevanceContext;
            return this;
        }

        /// <summary>
        /// A null sequence adds nothing. A global whose key is already registered is dropped by
        /// AddVariable, so the first global with a given key wins.
        /// </summary>
        public IDDMEvaluationContextBuilder AddGlobals(IEnumerable<IGlobalItem> globals)
        {
            if (globals != null)
            {
                //the calculated fields can never be persisted in globals. 
                foreach (var global in globals.Where(x => x.Key != "mode"))
                {
                    //def.var like that will allow for all expressions to 
                    //evaluate with a literal value that is either a string, bool, or decimal value
                    var def = DDMVariable
                        .Builder
                        .SetIdentifier(global.Key)
                        .SetEvaluator(x => ConvertToValType(global.Val, global.Type))
                        .SetVariableType(FromValType(global.Type))
                        .Build();

                    AddVariable(def);
                }
            }

            return this;
        }

        /// <summary>
        /// Settings are keyed by their Key and null entries are skipped. A key that is already
        /// present makes the dictionary's Add throw.
        /// </summary>
        public IDDMEvaluationContextBuilder AddSettings(IEnumerable<IGlobalValue> settings)
        {
            if (settings != null)
            {
                foreach (var kvp in settings)
                {
                    if (kvp != null)
                    {
                        _Settings.Add(kvp.Key, kvp);
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Returns null both when the identifier has no setting and when the stored setting's Value
        /// is null.
        /// </summary>
        internal object GetSettingValue(string identifier)
        {
            object val = null;
            if (_Settings.TryGetValue(identifier, out var setting))
            {
                val = setting.Value;
            }

            return val;
        }     

        /// <summary>
        /// A null tax context leaves the current TaxMode, Year and Language unchanged.
        /// </summary>
        public IDDMEvaluationContextBuilder SetTaxContext(ITaxContext taxContext)
        {
            if (taxContext != null)
            {
                TaxMode = taxContext.TaxMode;
                Year = taxContext.Year;
                Language = taxContext.Language;
            }

            return this;
        }

        /// <summary>
        /// The Scope setter ignores null, so a null document, or a navigator that is not a
        /// DDMDocumentNavigator, leaves any earlier scope in place.
        /// </summary>
        public IDDMEvaluationContextBuilder ReferenceDocument(IDDMDocument document)
        {
            if (document != null)
            {
                Scope = document.CreateNavigator() as DDMDocumentNavigator;
            }
            return this;
        }

        /// <summary>
        /// Returns null until a document has been referenced and the applicant is above zero. For
        /// applicant 3, the builder's navigator is moved to the node whose ID is "3", and the clone
        /// then starts from that node. The builder keeps the moved position, and if no node has
        /// that ID the navigator stays where it was.
        /// </summary>
        public IDDMEvaluationContext BuildContext()
        {
            IDDMEvaluationContext res = null;
            if (Scope != null && CurrentApplicant > 0)
            {
                Scope.MoveToId(CurrentApplicant.ToString());

                res = Clone();
            }

            return res;
        }

        /// <summary>
        /// Converts a global's stored string into the type its ValType maps to. For example, a
        /// Currency global becomes a decimal via ConvertToDecimal, a BOOL becomes a nullable
        /// boolean, and a type mapping to Unknown keeps the raw string.
        /// </summary>
        private static object ConvertToValType(string value, ValType type)
        {
            object val;
            switch (FromValType(type))
            {
                case DDMExpressionReturnType.Boolean:
                    val = Conversion.ConvertToBooleanNull(value);
                    break;
                case DDMExpressionReturnType.Number:
                    val = Conversion.ConvertToDecimal(value);
                    break;
                case DDMExpressionReturnType.String:
                    val = Conversion.ConvertToString(value);
                    break;
                default:
                    val = value;
                    break;
            }

            return val;
        }

        /// <summary>
        /// Dates reach expressions as strings, and any ValType not listed here maps to Unknown.
        /// </summary>
        private static DDMExpressionReturnType FromValType(ValType type)
        {
            switch (type)
            {
                case ValType.BOOL: return DDMExpressionReturnType.Boolean;
                case ValType.INT:
                case ValType.Currency:
                case ValType.LONG:
                    return DDMExpressionReturnType.Number;
                case ValType.STR:
                case ValType.DATE:
                    return DDMExpressionReturnType.String;
            }
            return DDMExpressionReturnType.Unknown;
        }

        /// <summary>
        /// Keyed by variable identifier; only prefix-free names in expressions are looked up here.
        /// </summary>
        protected readonly IDictionary<string, IDDMVariable> _Variables = new ConcurrentDictionary<string, IDDMVariable>();

        protected readonly IDictionary<string, IGlobalValue> _Settings = new ConcurrentDictionary<string, IGlobalValue>();

        /// <summary>
        /// A name with a prefix is never looked up and is not traced as a failure. In that case, as
        /// when an unprefixed name is missing, DDMContextVariable.Create receives null.
        /// </summary>
        public override System.Xml.Xsl.IXsltContextVariable ResolveVariable(string prefix, string name)
        {
            IDDMVariable variable = null;
            if (string.IsNullOrEmpty(prefix) && !_Variables.TryGetValue(name, out variable))
            {
                DataDiagnosticsManager.Trace.FailedToResolveVariable(prefix, name);
            }
            return DDMContextVariable.Create(variable);
        }

        /// <summary>
        /// Writes of null are ignored, so once set the scope can be replaced but never cleared.
        /// </summary>
        protected DDMDocumentNavigator Scope
        {
            get => _Scope;
            private set
            {
                if (value != null)
                {
                    _Scope = value;
                }
            }
        }

        public DDMEvaluationMode EvaluationMode { get; private set; }

        public short CurrentApplicant { get; protected set; }

        public IRelevanceContext RelevanceContext { get; protected set; }

        /// <summary>
        /// Null variables, empty identifiers and duplicates are ignored without error, so an
        /// identifier keeps the first variable registered for it.
        /// </summary>
        public void AddVariable(IDDMVariable variable)
        {
            if (variable != null 
                && !string.IsNullOrEmpty(variable.Identifier)
                && !_Variables.ContainsKey(variable.Identifier))
            {
                _Variables.Add(variable.Identifier, variable);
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

        public IEnumerable<IDDMVariable> VariablesInContext => _Variables.Values;

        /// <summary>
        /// Anything other than a DDMExpression with a compiled form yields null. The compiled
        /// expression is cloned before SetContext so the shared compiled copy never carries this
        /// context, and the navigator is cloned so evaluation does not move Scope. Only
        /// XPathException is traced before being rethrown; other exceptions pass through untraced.
        /// </summary>
        public object Evaluate(IDDMExpression expression)
        {
            DataDiagnosticsManager.Trace.EvaluatingExpression(expression);

            object res = null;

            if (expression is DDMExpression expr)
            {
                var compiled = expr.CompiledExpression;

                if (compiled != null)
                {
                    try
                    {
                        var exp = compiled.Clone();

                        //sets up the engine to evaluate all local variables and functions (calculated columns)
                        //that are defined and added to the context. 
                        exp.SetContext(this);

                        res = Scope.Clone().Evaluate(exp);
                        // if the user has asked to evaluate a node, we might have to wrap 
                        // it in an XmlEvaluationResult
                        if (res != null && expr.CompiledExpression.ReturnType == System.Xml.XPath.XPathResultType.Navigator &&
                           XmlEvaluationResult.TryDeserialize(res, out var des))
                        {
                            res = des;
                        }

                        DataDiagnosticsManager.Trace.EvaluatedExpression(expression, res);
                    }
                    catch (XPathException ex)
                    {
                        DataDiagnosticsManager.Trace.FailedToEvaluateExpression(expression, ex);
                        throw;
                    }
                }
            }

            return res;
        }

        public TaxTypeEnum TaxMode { get; private set; }
        public TaxYear Year { get; private set; }
        public LanguageEnum Language { get; private set; }        

        /// <summary>
        /// The clone keeps the current scope position, because a null scope falls back to this
        /// context's navigator.
        /// </summary>
        public IDDMEvaluationContext Clone()
        {
            return new DDMEvaluationContext(this);
        }

        /// <summary>
        /// Produces a context with the same state that evaluates from a copy of the given
        /// navigator.
        /// </summary>
        internal IDDMEvaluationContext CloneInScope(DDMDocumentNavigator scope)
        {
            return new DDMEvaluationContext(this, scope);
        }
    }
}
