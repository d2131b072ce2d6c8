/*
 * Removes personal data from filings, either into a new xFiling built from an IFilingData or in
 * place on an existing xFiling. Both paths mask each active applicant's Name and Ident, clear its
 * Date, and pass each active plan's data tree to Anonymize. Anonymize looks up the sensitive
 * keywords for the filing's tax type and year and rewrites matching values through XiglAnonymizer.
 * Applicants and plans marked removed are skipped in both paths, and a given newID replaces the
 * filing id and gives each active applicant a new GlobalID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Factory.Helpers
{
    public static class FilingFactory {
        /// <summary>
        /// Creates a copy of a filing with all sensitive data removed.
        /// </summary>
        /// <param name="data">The filing data to base the copy on.</param>
        /// <returns>A new filing with all personal data removed.</returns>
        public static xFiling AnonymizeCopy(IFilingData data, Guid? newID = null) {
            // Both timestamps share one value, so the copy starts with DateCreated equal to
            // DateModified.
            var _now = DateTime.UtcNow;
            var _dom = new xFiling {
                FilingID = newID ?? data.FilingID,
                TaxType = data.TaxType,
                TaxYear = data.TaxYear,
                DateCreated = _now,
                DateModified = _now,
                Version = data.Version,Applicants = new List<xApplicant>()
            };

            // Removed applicants, and below removed plans, are not copied at all, so every
            // IsRemoved value copied into the new filing is false.
            foreach (var applicant in data.GetApplicants.Where(q => !q.IsRemoved)) {
                // Passing newID gives each applicant a fresh GlobalID, so the copy shares no
                // GlobalID with the source filing; without it the source GlobalIDs are kept.
                var _applicant = new xApplicant {
                    ApplicantID = applicant.ApplicantID, 
                    GlobalID = newID.HasValue ? Guid.NewGuid() : applicant.GlobalID,
                    Name = "****",
                    Date = null,
                    Ident = "****",
                    DateCreated = DateTime.UtcNow,
                    IsRemoved = applicant.IsRemoved, 
                    Plans = new List<xPlan>()
                };

                foreach (var plan in applicant.GetPlans.Where(q => !q.IsRemoved)) {
                    var _plan = new xPlan {
                        PlanID = plan.PlanID,
                        ApplicantID = applicant.ApplicantID,
                        DateModified = DateTime.UtcNow,
                        IsRemoved = plan.IsRemoved,
                        Data = DataPort.CopyDatas(plan.GetData),
                        Events = DomainPort.CopyEventDatas(plan.GetEvents)
                    };
                    // -- anynomyze data

                    Anonymize(_dom.TaxType, _dom.TaxYear, _applicant.ApplicantID, _plan.Data);

                    _applicant.Plans.Add(_plan);
                }
                _dom.Applicants.Add(_applicant);
            }

            return _dom;
        }

        /// <summary>
        /// Removes all sensitive data from the given filing in place.
        /// </summary>
        /// <param name="data">The filing data to anonymize.</param>
        /// <returns>The same filing with all personal data removed.</returns>
        public static xFiling AnonymizeReference(xFiling data, Guid? newID = null) {

            // Changes the passed filing itself and returns it; without newID the FilingID and all
            // GlobalIDs stay as they were.
            data.FilingID = newID ?? data.FilingID;
            foreach (var applicant in data.Applicants.Where(q => !q.IsRemoved)) {
                applicant.GlobalID = newID.HasValue ? Guid.NewGuid() : applicant.GlobalID;
                applicant.Name = "****";
                applicant.Date = null;
                applicant.Ident = "****";
                foreach (var plan in applicant.Plans.Where(q => !q.IsRemoved)) {
                    Anonymize(data.TaxType, data.TaxYear, applicant.ApplicantID, plan.Data);
                }
            }

            return data;
        }

        public static void Anonymize(TaxTypeEnum type, short year, short applId, IEnumerable<xData> input) {
            var _store = StoreFactory.GetStore(type, year);
            // Applicant numbers above 7 are folded to 0 before substitution; for example,
            // applicant 9 is anonymized as applicant 0.
            if (applId > 7) applId = 0;
            foreach (var data in input) {
                // Items whose ID yields no int IdentNumber part are skipped together with their
                // children.
                if (IDT.GetVal(data.ID, PartKey.IdentNumber) is int _idx) {
                    if (IDT.CompareOnlyMany(data.ID, _store.SensitiveKeywords)) {
                        foreach (var val in data.Values) {
                            ReplaceValue(_idx, applId, val);
                        }
                    }

                    // Children are walked whether or not the parent matched, using the same type,
                    // year and applicant number.
                    if (data.Children.Any()) {
                        Anonymize(type, year, applId, data.Children);
                    }
                }
            }
        }

        private static void ReplaceValue(int kwID, short applId, xVal val) {
            var anon = XiglAnonymizer.SubstituteString(kwID.ToString(), val.Value, applId);
            // Only Text values keep the substitute; values of any other type are cleared to null.
            val.Value = val.Type == ValType.Text ? anon : null;
        }
    }


}
