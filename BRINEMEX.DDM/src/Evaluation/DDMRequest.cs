/*
 * Combines a document builder and an evaluation context builder behind one fluent builder,
 * forwarding each setting to the builder it belongs to. BuildRequest fixes the order of steps. The
 * document is built first, the context builder then references it and takes tax mode, year and
 * language from Rules, and only then is the context built. Settings meant for either builder
 * therefore have to be applied before BuildRequest, and the relevance filter has to be set before
 * the document is built.
 */
using System.Collections.Generic;
using System.Diagnostics;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.DDM.Evaluation
{
    internal class DDMRequest : IDDMRequest, IDDMRequestBuilder
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly IDDMDocumentBuilder _DocumentBuilder = DDMDocument.Builder;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly IDDMEvaluationContextBuilder _EvaluationContextBuilder = DDMEvaluationContext.Builder;

        protected DDMRequest() { }

        public IDataRules Rules { get; private set; }

        public IDDMDocument Document { get; private set; }

        public IDDMEvaluationContext Context { get; private set; }

        internal static IDDMRequestBuilder Builder => new DDMRequest();

        public IDDMRequestBuilder SetRules(IDataRules rules)
        {
            Rules = rules;
            return this;
        }

        /// <summary>
        /// Rules is passed as the tax context, so a null Rules leaves the tax settings untouched.
        /// Context is null when BuildContext has no document or no applicant above zero.
        /// </summary>
        public IDDMRequest BuildRequest()
        {
            Document = BuildDocument();
            _EvaluationContextBuilder.ReferenceDocument(Document);
            _EvaluationContextBuilder.SetTaxContext(Rules);
            Context = BuildContext();
            return this;
        }


        #region IDDMDocumentBuilder

        public IDDMRequestBuilder AddGlobals(IEnumerable<IGlobalItem> globals)
        {
            _EvaluationContextBuilder.AddGlobals(globals);
            return this;
        }

        public IDDMRequestBuilder AddSettings(IEnumerable<IGlobalValue> settings)
        {
            _EvaluationContextBuilder.AddSettings(settings);
            return this;
        }

        public IDDMRequestBuilder AddApplicants(IEnumerable<IApplicant> applicants, System.Func<IApplicant, IEnumerable<IStructureItem>> dataLoader)
        {
            _DocumentBuilder.AddApplicants(applicants, dataLoader);
            return this;
        }

        /// <summary>
        /// Each call rebuilds the document from the builder and replaces Document.
        /// </summary>
        public IDDMDocument BuildDocument()
        {
            Document = _DocumentBuilder.BuildDocument();
            return Document;
        }

        #endregion

        #region IDDMEvaluationContextBuilder
        public IDDMRequestBuilder SetEvaluationMode(DDMEvaluationMode evaluationMode)
        {
            _EvaluationContextBuilder.SetEvaluationMode(evaluationMode);
            return this;
        }

        public IDDMRequestBuilder SetCurrentApplicant(short applicantID)
        {
            _EvaluationContextBuilder.SetCurrentApplicant(applicantID);
            return this;
        }

        /// <summary>
        /// Besides setting the context, a non-null relevance context installs a data selector on
        /// the document builder; a null one leaves any earlier selector in place.
        /// </summary>
        public IDDMRequestBuilder SetRelevanceContext(IRelevanceContext relevanceContext)
        {
            _EvaluationContextBuilder.SetRelevanceContext(relevanceContext);
            if (relevanceContext != null)
            {
                //select items that needs to be filtered
                _DocumentBuilder.SetDataSelector(x =>
                {
                    var res = false;
                    // An item is kept only if it is relevant, is not a template, has a part value
                    // that is none of the three excluded ones, and has a relevance that is null or
                    // accepts the context. A missing part value counts as 0, so that item passes
                    // the part check.
                    if (x != null && x.IsRelevant && !x.Template)
                    {
                        var part = Conversion.ConvertToInteger(IDT.GetVal(x.ID, PartKey.PART)) ?? 0;
                        res = part != 1000500 && part != 1000300 && part != 1000400; //ignore tables

                        res &= x.Relevance == null || x.Relevance.CheckContext(relevanceContext);
                    }
                    return res;
                });
            }

            return this;
        }

        public IDDMRequestBuilder ReferenceDocument(IDDMDocument document)
        {
            _EvaluationContextBuilder.ReferenceDocument(document);
            return this;
        }

        public IDDMEvaluationContext BuildContext()
        {
            Context = _EvaluationContextBuilder.BuildContext();
            return Context;
        }
        #endregion        

    }
}
