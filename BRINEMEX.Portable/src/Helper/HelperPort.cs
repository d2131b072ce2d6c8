/*
 * Builds in-memory filing objects with defaults: a filing with one applicant, an applicant with a
 * single empty plan, and data nodes identified by keyword plus an optional group, element and
 * instance. When CreateFiling gets no applicant, it calls CreateApplicantWithPlan with a new GUID,
 * applicant 1 and plan 1. When it gets no version, it uses the configured version. CreateKW builds
 * its identifier through IdentBuilder, passes it through CommonPort.CopyIdentifier and attaches up
 * to two string values.
 */
using System;
using System.Linq;
using sys = System.Diagnostics;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable.Common;
using BRINEMEX.Portable.Data;
using BRINEMEX.Portable.Domain;

namespace BRINEMEX.Portable.Helper {
    public static class HelperPort {
        /// <summary>
        /// The previous and next filing links and Snapshots start as null. DateCreated and
        /// DateModified come from two separate reads of the UTC clock, so they can differ slightly.
        /// </summary>
        public static xFiling CreateFiling(Guid id, TaxTypeEnum type, short year, String version = null, xApplicant applicant = null) {
            return new xFiling() {
                FilingID = id,
                TaxType = type,
                TaxYear = year,
                Version = version ?? BRINEMEX.Infrastructure.ConfigValues.Instance.Version,
                Applicants = new System.Collections.Generic.List<xApplicant>() { applicant ?? CreateApplicantWithPlan(Guid.NewGuid(), 1, 1) },
                DateCreated = DateTime.UtcNow,
                DateModified = DateTime.UtcNow,
                NextFilingID = null,
                PrevFilingID = null,
                Snapshots = null,
            };
        }

        /// <summary>
        /// The plan gets the same ApplicantID as the applicant, and its Data and Events lists start
        /// empty rather than null.
        /// </summary>
        public static xApplicant CreateApplicantWithPlan(Guid id, short applicantID, short planID, String name = null, String ident = null, String date = null) {
            return new xApplicant() {
                GlobalID = id,
                ApplicantID = applicantID,
                Date = null,
                Ident = null,
                Name = null,
                Plans = new System.Collections.Generic.List<xPlan>() {
                    new xPlan()
                    {
                        ApplicantID = applicantID,
                        PlanID = planID,
                        Data = new System.Collections.Generic.List<xData>(),
                        Events = new System.Collections.Generic.List<xEvent>(),
                        DateModified = System.DateTime.UtcNow,
                        IsRemoved = false,
                    }
                },
                DateCreated = DateTime.UtcNow,
                DateModified = DateTime.UtcNow,
                IsRemoved = false
            };
        }

        public static xData CreateKW(int kwID, int? gID = null, int? eID = null, short? instance = null, String value1 = null, String value2 = null, params xData[] children) {
            // The keyword part is always added, but the group and element parts only when a value
            // is given. For example, CreateKW(5) has only the keyword part, plus whatever
            // AddInstance adds for a null instance.
            var identer = new IdentBuilder(IdentifierType.Keyword);
            identer.AddPart(PartKey.Keyword, kwID);

            if (gID.HasValue)
                identer.AddPart(PartKey.Group, gID);

            if (eID.HasValue)
                identer.AddPart(PartKey.Element, eID);

            identer.AddInstance(instance);

            var d = new BRINEMEX.Portable.Data.xData() {
                ID = CommonPort.CopyIdentifier(identer.Complete()),
                Children = children != null ? children.ToList() : new System.Collections.Generic.List<xData>(),
                IsOverridden = false,
                IsRemoved = false,
                Notes = new System.Collections.Generic.List<xNote>(),
                Page = null,
                Values = new System.Collections.Generic.List<xVal>(),
            };

            // Value IDs follow the slot, not the count. Passing only value2 gives a single value
            // with ID 2.
            if (value1 != null)
                d.Values.Add(new BRINEMEX.Portable.Data.xVal()
                {
                    ID = 1,
                    Type = ValType.String,
                    Value = value1
                });

            if (value2 != null)
                d.Values.Add(new BRINEMEX.Portable.Data.xVal()
                {
                    ID = 2,
                    Type = ValType.String,
                    Value = value2
                });

            return d;
        }
    }
}
