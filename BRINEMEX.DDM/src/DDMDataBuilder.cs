/*
 * Gathers the result of diagnostic evaluation for a set of applicants into one IDDMData object.
 * The static factories create a builder, set its evaluation mode, run incoming diagnostics through
 * the analyzer and pass each result to AddDiagnostic. AddDiagnostic stores the result, records
 * DS004 identification gaps per applicant and clears CanCalc on calc-blocking types. Tax-return
 * answers are kept per applicant in a bit array whose bit 0 marks that any answers were supplied.
 * Build must come last: it checks the mode against the stored diagnostics and drops the analyzer,
 * after which AddDiagnostic ignores further input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Calc;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.DDM
{
    /// <summary>
    /// Shows the evaluation mode and diagnostic count in the debugger, e.g. "EvalDone Count = 3".
    /// </summary>
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class DDMDataBuilder : IDDMDataBuilder, IDDMData
    {
        /// <summary>
        /// Set only by the protected constructor and reset to null by Build, so a non-null value
        /// means the builder still accepts diagnostics.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected IDiagnosticAnalyzer _Analyzer { get; private set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IDiagnosticBag _Diagnostics = new DiagnosticBag();

        /// <summary>
        /// One bit per applicant ID, set when a DS004 diagnostic for that applicant is added;
        /// starts as a single clear bit.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly BitArray _IncompleteIdentification = new BitArray(1);

        /// <summary>
        /// Bit 0 records that tax-return answers were supplied at all, and the other bits hold the
        /// answer for that applicant ID; while bit 0 is clear, HasTaxReturn returns null for every
        /// ID.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly BitArray _HasTaxReturn = new BitArray(1);

        /// <summary>
        /// CanCalc starts true so that only a blocking diagnostic can turn it off; Empty calls this
        /// directly and so leaves the analyzer null.
        /// </summary>
        private DDMDataBuilder()
        {
            this.CanCalc = true;
            this._HasTaxReturn.SetAll(false);
        }

        protected DDMDataBuilder(IDiagnosticAnalyzer analyzer)
            : this()
        {
            if (analyzer == null)
            {
                throw new ArgumentNullException();
            }
            _Analyzer = analyzer;
        }

        /// <summary>
        /// The evaluation mode is the highest among the non-null inputs, all their diagnostics are
        /// analyzed again and added, and their tax-return and identification bits are OR-ed in; a
        /// null array yields an empty result in mode None.
        /// </summary>
        public static IDDMData Combine(IDiagnosticAnalyzer analyzer, params IDDMData[] data)
        {
            DDMDataBuilder newBuilder = new DDMDataBuilder(analyzer)
            {
                EvaluationMode = DDMEvaluationMode.None
            };

            if (data != null)
            {
                IEnumerable<IDDMData> notNull = data.Where(x => x != null);
                // When every entry is null or the array is empty, there is no mode to take, so the
                // mode stays None.
                newBuilder.EvaluationMode = notNull.Select(x => x.EvaluationMode).DefaultIfEmpty(DDMEvaluationMode.None).Max();
                foreach (IAnalyzedDiagnostic diag in analyzer.Analyze(notNull.SelectMany(x => x.Diagnostics)))
                {
                    newBuilder.AddDiagnostic(diag);
                }

                foreach (IDDMData item in notNull)
                {
                    newBuilder.UpdateTaxReturnFlags(item);
                }
            }
            // Build throws if the combined mode is None while diagnostics were added.
            return newBuilder.Build();
        }

        /// <summary>
        /// No analyzer is set, so AddDiagnostic on this result does nothing and HasTaxReturn
        /// returns null for all IDs.
        /// </summary>
        public static IDDMData Empty(DDMEvaluationMode evalMode)
        {
            return new DDMDataBuilder()
            {
                EvaluationMode = evalMode
            }.Build();
        }

        /// <summary>
        /// The mode is fixed to CalcAllErrors; diagnostics and per-applicant tax-return answers are
        /// read only when calcData and its diagnostics are non-null, otherwise the result is empty
        /// in that mode.
        /// </summary>
        public static IDDMData FromCalcData(IDiagnosticAnalyzer analyzer, ICalcData calcData)
        {
            DDMDataBuilder builder = new DDMDataBuilder(analyzer)
            {
                EvaluationMode = DDMEvaluationMode.CalcAllErrors
            };

            if (calcData != null && calcData.GetDiags != null)
            {
                IEnumerable<IDiagnostic> raw = calcData.GetDiags;

                foreach (IAnalyzedDiagnostic diag in analyzer.Analyze(raw))
                {
                    builder.AddDiagnostic(diag);
                }

                // Applicant IDs are already short, the index type used by the flag arrays.
                foreach (IReturnData taxReturn in calcData.GetReturnData)
                {
                    builder.SetTaxReturnFlag(taxReturn.ApplicantID, taxReturn.HasTaxReturn);
                }
            }
            return builder.Build();
        }

        /// <summary>
        /// Passing None with diagnostics that survive analysis makes Build throw.
        /// </summary>
        public static IDDMData FromDiagnostics(IDiagnosticAnalyzer analyzer, IDiagnosticBag diagnostics, DDMEvaluationMode evalMode)
        {
            DDMDataBuilder builder = new DDMDataBuilder(analyzer)
            {
                EvaluationMode = evalMode
            };

            if (diagnostics != null)
            {
                foreach (IAnalyzedDiagnostic diag in analyzer.Analyze(diagnostics))
                {
                    builder.AddDiagnostic(diag);
                }
            }
            return builder.Build();
        }

        public IDDMDataBuilder SetEvaluationMode(DDMEvaluationMode evalMode)
        {
            this.EvaluationMode = evalMode;
            return this;
        }

        /// <summary>
        /// The array grows so that applicantID fits, e.g. ID 3 on a length-1 array sets Length to 4
        /// with bits 1 to 3 clear; bit 0 is then set to mark answers as supplied before the flag is
        /// stored.
        /// </summary>
        public IDDMDataBuilder SetTaxReturnFlag(short applicantID, bool flag)
        {
            if (applicantID >= this._HasTaxReturn.Length)
            {
                this._HasTaxReturn.Length = applicantID + 1;
            }
            this._HasTaxReturn[0] = true;
            this._HasTaxReturn[applicantID] = flag;
            return this;
        }

        /// <summary>
        /// Only another DDMDataBuilder contributes, and any other IDDMData is ignored; its
        /// tax-return bits are merged only when its bit 0 is set, while its identification gaps are
        /// always merged.
        /// </summary>
        public IDDMDataBuilder UpdateTaxReturnFlags(IDDMData other)
        {
            DDMDataBuilder builder = other as DDMDataBuilder;
            if (builder != null)
            {
                if (builder._HasTaxReturn[0])
                {
                    this._HasTaxReturn.OrExpand(builder._HasTaxReturn);
                }
                this._IncompleteIdentification.OrExpand(builder._IncompleteIdentification);
            }
            return this;
        }

        /// <summary>
        /// Should only be public during transition period. Hide as internal once completed.
        /// </summary>
        public void AddDiagnostic(IDiagnostic diagnostic)
        {
            // After Build, or on a builder made by Empty, _Analyzer is null and the diagnostic is
            // dropped without notice.
            if (diagnostic == null || _Analyzer == null)
            {
                return;
            }

            // This ordinal match runs before analysis, so DS004 marks the applicant for
            // HasCompleteIdentification even if the analyzer then returns null.
            if (string.Equals(diagnostic.DescriptorId, "DS004"))
            {
                this._IncompleteIdentification.SetExpand(diagnostic.ApplicantID, true);
            }

            // DDMService will not store diagnostics internally. Any diags added by the service would have been done through external call to another logic service
            // Thus this.DiagnosticAnalyzer should not fail and should not analyze the diagnostic again.
            IAnalyzedDiagnostic analyzedDiagnostic = _Analyzer.Analyze(diagnostic);
            // A null analysis result is neither stored nor allowed to affect CanCalc.
            if (analyzedDiagnostic != null)
            {
                this._Diagnostics.Add(analyzedDiagnostic);
                // The &= keeps CanCalc false for good once any blocking diagnostic has been added.
                this.CanCalc &= !DataDiagnosticsManagerHelpers.IsDiagnosticBlockingCalc(analyzedDiagnostic.Type);
            }
        }

        /// <summary>
        /// Returns this same instance; dropping the analyzer ends AddDiagnostic, though setters
        /// such as SetTaxReturnFlag still act on it.
        /// </summary>
        public IDDMData Build()
        {
            // cannot have diagnostics if EvaluationMode is None
            if (this.EvaluationMode == DDMEvaluationMode.None && this._Diagnostics.Count > 0)
            {
                throw new InvalidOperationException();
            }
            this._Analyzer = null;
            return this;
        }

        public DDMEvaluationMode EvaluationMode { get; private set; }

        /// <summary>
        /// True for EvalDone, Final and any enum value ordered between them.
        /// </summary>
        public bool IsComplete
        {
            get { return (this.EvaluationMode >= DDMEvaluationMode.EvalDone) && (this.EvaluationMode <= DDMEvaluationMode.Final); }
        }

        public IDiagnosticBag Diagnostics
        {
            get { return this._Diagnostics; }
        }

        /// <summary>
        /// IDs beyond the array were never flagged by DS004, so they count as complete.
        /// </summary>
        public bool HasCompleteIdentification(short applicantID)
        {
            return (this._IncompleteIdentification.Length <= applicantID) || !this._IncompleteIdentification[applicantID];
        }

        /// <summary>
        /// Indicate whether there is enough information to perform any calculation
        /// </summary>
        public bool CanCalc { get; private set; }

        /// <summary>
        /// Indicate whether has all data to file based on current service. 
        /// </summary>
        public bool CanFile(int applicantID, FilingType filingType, ITaxService service)
        {
            // Filing needs a service, no calc-blocking diagnostic and an explicit yes for this
            // applicant's tax return; a null or false answer fails the check.
            bool canFile = service != null && CanCalc;
            if(canFile)
            {
                bool? hasTaxReturn = HasTaxReturn((short)applicantID);
                canFile &= hasTaxReturn.HasValue && hasTaxReturn.Value;
            }
            if (canFile)
            {
                // Only analyzed diagnostics for this applicant whose type blocks electronic filing
                // and whose jurisdiction matches the service are checked, and the canFile term in
                // the condition skips further checks once one has failed.
                foreach (IAnalyzedDiagnostic diag in this.Diagnostics.OfType<IAnalyzedDiagnostic>())
                {
                    if (canFile && diag.ApplicantID == applicantID && 
                        DataDiagnosticsManagerHelpers.IsDiagnosticBlockingElectronicFiling(diag.Type) && 
                        DataUtility.MatchesJurisdiction(diag.Jurisdiction, service.Jurisdiction))
                    {
                        // With an unnamed service, a blocking diagnostic is tolerated only when it
                        // is tagged T1135; with a named service, it fails only when tagged with
                        // that name ignoring case, e.g. service "ABC" and tag "abc" give false.
                        if (string.IsNullOrEmpty(service.Name))
                        {
                            canFile = diag.DescriptorTags.Contains("T1135", StringComparer.OrdinalIgnoreCase);
                        }
                        else
                        {
                            canFile = !diag.DescriptorTags.Contains(service.Name, StringComparer.OrdinalIgnoreCase);
                        }
                    }
                }
            }
            return canFile; 
        }

        /// <summary>
        /// Returns if the data is for someone who has filled in their Tax Return.
        /// Null indicates answer has not been supplied.
        /// </summary>
        public bool? HasTaxReturn(short applicantID)
        {
            // The result is null unless bit 0 is set and the ID lies inside the array, e.g. after
            // SetTaxReturnFlag(2, true), ID 5 gives null and ID 1 gives false.
            bool? hasTaxReturn = default(bool?);
            if (this._HasTaxReturn[0] && this._HasTaxReturn.Length > applicantID)
            {
                hasTaxReturn = this._HasTaxReturn[applicantID];
            }
            return hasTaxReturn;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay
        {
            get
            {
                return String.Format(@"{0} Count = {1}", this.EvaluationMode, this._Diagnostics.Count);
            }
        }
    }
}
