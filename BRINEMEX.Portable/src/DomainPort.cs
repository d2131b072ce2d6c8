/*
 * Converts filing, applicant, plan, event and snapshot objects from their interfaces into plain
 * x-typed objects, and builds new x-typed ones. There are two copy paths. One starts from the live
 * interfaces (IFiling, IApplicant, IPlan) and copies plans with null Data and Events;
 * ExportFilingData then fills Data from each plan's live data. The other starts from the data
 * interfaces (IFilingData, IApplicantData, IPlanData), copies plan data and events as well, and
 * treats null collections as empty. The Create and Setup methods stamp the current UTC time, and
 * CreateNewFiling and SerializeMemberData also assign new Guids.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BRINEMEX.Portable.Data;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Portable.Layout;
using BRINEMEX.Portable.Other;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.DDM;


namespace BRINEMEX.Portable
{
	public static class DomainPort { 
		/// <summary>
		/// Copies the filing header and applicants, then fills each plan's Data from the live data
		/// of the matching source plan; events stay null as CopyPlan leaves them. A removed plan
		/// (also each plan of a removed applicant) has no live data and is copied without Data.
		/// </summary>
		public static xFiling ExportFilingData(IFiling s) {
			var copy = DomainPort.CopyFiling(s);
			// Each copied applicant is matched back to the source by ApplicantID rather than by
			// position, so if IDs repeat, the first source applicant with that ID supplies the
			// live data.
			foreach(var app in copy.Applicants) {
				foreach(var plan in app.Plans.Where(q => !q.IsRemoved)) {
					// The lookup takes the first plan with this PlanID that is not removed.
					plan.Data = DataPort.ExportStructures( 
						s.Applicants.FirstOrDefault(q => q.ApplicantID == app.ApplicantID).Plans.FirstOrDefault(q => q.PlanID == plan.PlanID && q.IsRemoved == false).LiveData.ExportData()
					);
				}
			}
			return copy;
		}
		/// <summary>
		/// With recurse false the result has only the header and an empty (not null) Applicants
		/// list. With recurse true the plans come from CopyPlan, so they have no Data or Events.
		/// </summary>
		public static xFiling CopyFiling(this IFiling s, bool recurse = true) {
			return new xFiling { 
				FilingID = s.FilingID, 
				TaxType = s.TaxType, 
				TaxYear = s.TaxYear, 
				Version = s.Version, 
				NextFilingID = s.NextFilingID, 
				PrevFilingID = s.PrevFilingID, 
				DateCreated = s.DateCreated, 
				DateModified = s.DateModified, 
				Applicants = recurse ? DomainPort.CopyApplicants(s.Applicants) : new List<xApplicant>()
			};
		}
		/// <summary>
		/// A null GetApplicants gives an empty list, because CopyApplicantDatas substitutes an
		/// empty sequence.
		/// </summary>
		public static xFiling CopyFilingData(IFilingData filingData) {
			return new xFiling {
				FilingID = filingData.FilingID,
				TaxType = filingData.TaxType,
				TaxYear = filingData.TaxYear,
				Version = filingData.Version,
				NextFilingID = filingData.NextFilingID,
				PrevFilingID = filingData.PrevFilingID,
				DateCreated = filingData.DateCreated,
				DateModified = filingData.DateModified,
				Applicants = DomainPort.CopyApplicantDatas(filingData.GetApplicants),
			};
		}
		/// <summary>
		/// The source must not be null, since the foreach does not guard it. The *Datas variants do
		/// treat null as empty.
		/// </summary>
		public static List<xApplicant> CopyApplicants(this IEnumerable<IApplicant> source) { 
			var ret = new List<xApplicant>();
			foreach(var s in source) { 
				ret.Add(DomainPort.CopyApplicant(s));
			}
			return ret;
		}
		/// <summary>
		/// With recurse false the applicant gets an empty Plans list, which leaves room for plans
		/// to be added afterwards.
		/// </summary>
		public static xApplicant CopyApplicant(this IApplicant s, bool recurse = true) {
			return new xApplicant {
				GlobalID = s.GlobalID,
				ApplicantID = s.ApplicantID,
				Name = s.Name,
				Ident = s.Ident,
				Date = s.Date,
				IsRemoved = s.IsRemoved,
				DateCreated = s.DateCreated,
				DateModified = s.DateModified,
				Plans = recurse ? DomainPort.CopyPlans(s.Plans) : new List<xPlan>()
			};
		}
		/// <summary>
		/// Preserves source order. A null sequence becomes an empty list.
		/// </summary>
		public static List<xApplicant> CopyApplicantDatas(IEnumerable<IApplicantData> source) { 
			return (source ?? Enumerable.Empty<IApplicantData>()).Select(x => DomainPort.CopyApplicantData(x)).ToList();
		}
		/// <summary>
		/// Copies each plan with CopyPlanData, so every plan carries its data and events, unlike
		/// the CopyApplicant path.
		/// </summary>
		public static xApplicant CopyApplicantData(IApplicantData source) {
			return new xApplicant {
				GlobalID = source.GlobalID,
				ApplicantID = source.ApplicantID,
				Name = source.Name,
				Ident = source.Ident,
				Date = source.Date,
				IsRemoved = source.IsRemoved,
				DateCreated = source.DateCreated,
				DateModified = source.DateModified,
				Plans = new List<xPlan>(DomainPort.CopyPlanDatas(source.GetPlans)),
			};
		}
		/// <summary>
		/// As with CopyApplicants, a null source is not accepted here.
		/// </summary>
		public static List<xPlan> CopyPlans(this IEnumerable<IPlan> source) {
			var ret = new List<xPlan>();
			foreach (var s in source) { 
				ret.Add(DomainPort.CopyPlan(s));
			}
			return ret;
		}
		/// <summary>
		/// Data and Events are set to null on purpose, since this is the live-object path.
		/// ExportFilingData fills Data afterwards for plans that are not removed.
		/// </summary>
		public static xPlan CopyPlan(this IPlan s) { 
			return new xPlan {
				ApplicantID = s.ApplicantID,
				PlanID = s.PlanID,
				IsRemoved = s.IsRemoved,
				DateModified = s.DateModified,
				Data = null,
				Events = null
			};
		}
		/// <summary>
		/// A null sequence becomes an empty list, so callers may pass GetPlans unchecked.
		/// </summary>
		public static List<xPlan> CopyPlanDatas(IEnumerable<IPlanData> source) { 
			return (source ?? Enumerable.Empty<IPlanData>()).Select(x => DomainPort.CopyPlanData(x)).ToList();
		}
		/// <summary>
		/// Events is always a list here, empty when GetEvents is null. A null GetData is replaced
		/// by an empty sequence before it reaches DataPort.CopyDatas.
		/// </summary>
		public static xPlan CopyPlanData(IPlanData source) { 
			return new xPlan {
				ApplicantID = source.ApplicantID,
				PlanID = source.PlanID,
				IsRemoved = source.IsRemoved,
				DateModified = source.DateModified,
				Data = DataPort.CopyDatas(source.GetData ?? Enumerable.Empty<IStructureData>()),
				Events = DomainPort.CopyEventDatas(source.GetEvents ?? Enumerable.Empty<IEventData>())
			};
		}
		/// <summary>
		/// A null element maps to a null entry, because CopyEventData returns null for it. The list
		/// therefore keeps the same length and order as the source.
		/// </summary>
		public static List<xEvent> CopyEventDatas(IEnumerable<IEventData> source) { 
			return (source ?? Enumerable.Empty<IEventData>()).Select(x => DomainPort.CopyEventData(x)).ToList();
		}
		public static xEvent CopyEventData(IEventData source) { 
			if(source == null) { return null; }
			return new xEvent {
				Array = source.Array,
				DateStamp = source.DateStamp,
				Description = source.Description,
				EventID = source.EventID,
				Message = source.Message,
				Name = source.Name,
				Param = source.Param,
				Status = source.Status,
				Type = source.Type,
			};
		}
		/// <summary>
		/// A null snapshot yields null rather than an empty xSnapshot.
		/// </summary>
		public static xSnapshot CopySnapshotData(this ISnapshotData source) { 
			if(source == null) { return null; }
			return new xSnapshot {
				SnapshotID = source.SnapshotID,
				DateStamp = source.DateStamp,
				Buffer = source.Buffer,
			};
		}
		/// <summary>
		/// Unlike CopyPlanData, this leaves Events unset and passes GetData to DataPort.CopyDatas
		/// without substituting an empty sequence.
		/// </summary>
		public static xPlan CopyPlan(this IPlanData s) {
			return new xPlan {
				ApplicantID = s.ApplicantID,
				PlanID = s.PlanID,
				DateModified = s.DateModified,
				IsRemoved = s.IsRemoved,
				Data = DataPort.CopyDatas(s.GetData),
			};
		}
		/// <summary>
		/// DateCreated and DateModified come from the same UtcNow reading, so they start equal.
		/// NextFilingID and PrevFilingID are left unset.
		/// </summary>
		public static xFiling CreateNewFiling(TaxTypeEnum taxType, short taxYear, string version) {
			var now = DateTime.UtcNow;
			return new xFiling {
				FilingID = Guid.NewGuid(),
				TaxType = taxType,
				TaxYear = taxYear,
				DateCreated = now,
				DateModified = now,
				Version = version,
				Applicants = new List<xApplicant>(),
			};
		}
		/// <summary>
		/// The timestamps are the current time rather than the source's. Plans starts empty and is
		/// not copied from applicantData.
		/// </summary>
		public static xApplicant SetupApplicant(this IApplicantData applicantData) { 
			var now = DateTime.UtcNow;
			return new xApplicant {
				ApplicantID = applicantData.ApplicantID,
				Date = applicantData.Date,
				DateCreated = now,
				DateModified = now,
				GlobalID = applicantData.GlobalID,
				Ident = applicantData.Ident,
				IsRemoved = applicantData.IsRemoved,
				Name = applicantData.Name,
				Plans = new List<xPlan>(),
			};
		}
		/// <summary>
		/// DateModified is the current time, and Data starts as an empty list instead of being
		/// copied.
		/// </summary>
		public static xPlan SetupPlan(this IPlanData planData) { 
			var now = DateTime.UtcNow;
			return new xPlan {
				ApplicantID = planData.ApplicantID,
				Data = new List<xData>(),
				DateModified = now,
				IsRemoved = planData.IsRemoved,
				PlanID = planData.PlanID,
			};
		}
		/// <summary>
		/// Convert.ToInt16 throws OverflowException for a memberId outside -32768..32767 (for
		/// example 40000). Only the kwData items that are xData are kept, because OfType silently
		/// drops other IStructureData implementations. The single plan always gets PlanID 1.
		/// </summary>
		public static xApplicant SerializeMemberData(TaxTypeEnum taxType, int memberId, IEnumerable<IStructureData> kwData) {
			var applicant = new xApplicant { 
				ApplicantID = Convert.ToInt16(memberId), 
				GlobalID = Guid.NewGuid(),
				DateCreated = DateTime.UtcNow,
				Plans = new List<xPlan>(),
			};
			var plan = new xPlan {
				ApplicantID = applicant.ApplicantID,
				PlanID = 1,
				IsRemoved = false,
				DateModified = DateTime.UtcNow,
				Data = new List<xData>(kwData.OfType<xData>())
			};
			applicant.Plans.Add(plan);
			return applicant;
		}
	}
}
