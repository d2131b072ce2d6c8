/*
 * Builds a filing object from a provider that also implements IGetData, fetching only the levels
 * the returned filing lacks. Import fetches the filing once, then walks its applicants and plans,
 * narrowing a base DataRequest with ApplicantID and then PlanID for each missing level. When the
 * filing has no applicants, ImportApplicants, ImportPlans and RecurseImportData build the tree
 * lazily through iterators, and each applicant imported this way ends up with a plan whose PlanID
 * is 1. Two static helpers patch an empty GlobalID and a DateTime.MinValue DateModified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Portable.Data;

// ReSharper disable once CheckNamespace
namespace BRINEMEX.IO.Conversions.BRINEMEX
{
	public class BRINEMEXImporter : BaseExternalFileImporter
	{
		public BRINEMEXImporter(string name)
			: base(name)
		{ }

		/// <summary>
		/// Requiring IGetData here means the `as` cast in Import cannot produce null once the check
		/// in Import has passed.
		/// </summary>
		public override bool IsSupported(IFileProviderEx provider)
		{
			return base.IsSupported(provider)
				&& (provider is IGetData);
		}

		public override IFilingData Import(IFileProviderEx provider, IImportContext context)
		{
			if (!IsSupported(provider))
			{
				throw new ConversionException(ConversionErrorCode.UnsupportedImport);
			}

			var getData = provider as IGetData;

			// Holds only user, filing, tax type and year. Every narrower request below is built
			// with new DataRequest(baseRequest) and then given an ApplicantID, and later a PlanID.
			IDataRequest baseRequest =
				new DataRequest
				{
					UserID = provider.UserID
					, FilingID = provider.ID
					, TaxType = provider.TaxType
					, TaxYear = provider.TaxYear
				};

			// The `as` cast yields null when the provider returns some other filing type, and
			// Import then returns that null without further work.
			var filing =
				getData.GetFiling(baseRequest)
				as xFiling;

			if (filing != null)
			{
				// A full applicant import happens only for a null or empty list. An existing list
				// is kept, but its removed entries are dropped.
				if (filing.Applicants == null
					|| filing.Applicants.Count == 0)
				{
					filing.Applicants = new List<xApplicant>();

					// AddRange enumerates the lazy ImportApplicants iterator here, so all of its
					// nested GetPlans and GetPlanData calls run at this point.
					filing.Applicants.AddRange(
						ImportApplicants(baseRequest, getData, context)
						);
				}
				else
				{
					filing.Applicants.RemoveAll(
						a => a.IsRemoved
					);
				}

				foreach (var applicant in filing.Applicants)
				{
					// Runs on both freshly imported and pre-existing applicants. For an applicant
					// already patched in ImportApplicants, this call does nothing because GlobalID
					// is no longer empty.
					_KLUDGE_FixApplicantGlobalID(applicant);

					// Plans are fetched only when absent, and removed plan records are filtered
					// out before copying. Unlike ImportApplicants, this path adds no PlanID 1
					// plan.
					if (applicant.Plans == null
						|| applicant.Plans.Count == 0)
					{
						var planRequest =
							new DataRequest(baseRequest)
							{
								ApplicantID = applicant.ApplicantID
							};

						var planDatas = getData.GetPlans(planRequest)
							.Where(x => !x.IsRemoved);

						applicant.Plans = DomainPort.CopyPlanDatas(planDatas).ToList();
					}

					foreach (var plan in applicant.Plans)
					{
						// Runs before the data check, so every plan gets the date fix, whether it
						// was fetched here or already present.
						_KLUDGE_FixDefaultDateTime(plan, context);

						if (plan.Data == null
							|| plan.Data.Count == 0)
						{
							var dataRequest =
								new DataRequest(baseRequest)
								{
									ApplicantID = applicant.ApplicantID
								,	PlanID = plan.PlanID
								};

							var planData = getData.GetPlanData(dataRequest);

							// Only top-level items flagged as removed are filtered at this point.
							plan.Data =
								DataPort.CopyDatas(
									planData.Where(x => !x.GetIsRemoved)
								);
						}
					}
				}
			}

			return filing;
		}

		/// <summary>
		/// Lazy iterator: the null checks run when enumeration starts, not when the method is
		/// called. Each non-removed applicant is copied, given a GlobalID, and has the plans from
		/// ImportPlans appended to any plans it already carried.
		/// </summary>
		protected virtual IEnumerable<xApplicant> ImportApplicants(IDataRequest request, IGetData getData, IImportContext context)
		{
			if (request == null || context == null)
			{
				throw new ArgumentNullException();
			}

			var applicants = getData.GetApplicants(request);

			foreach (var applicantData in applicants.Where(x => !x.IsRemoved))
			{
				var applicant = DomainPort.CopyApplicantData(applicantData);

				_KLUDGE_FixApplicantGlobalID(applicant);

				if (applicant.Plans == null)
				{
					applicant.Plans = new List<xPlan>();
				}

				var planRequest = new DataRequest(request) { ApplicantID = applicant.ApplicantID };

				applicant.Plans.AddRange(
					ImportPlans(planRequest, getData, context)
				);

				// Ensures a PlanID 1 plan is in the list, whether it came from the copied
				// applicant, from ImportPlans, or is created here with empty Data and Events.
				var productionPlan = applicant.Plans.FirstOrDefault(x => x.PlanID == 1);

				if (productionPlan == null)
				{
					productionPlan = new xPlan
					{
						ApplicantID = applicant.ApplicantID
					,	PlanID = 1
					,	DateModified = DateTime.UtcNow
					,	Data = new List<xData>()
					,	Events = new List<xEvent>()
					,	IsRemoved = false
					};

					applicant.Plans.Add(productionPlan);
				}

				yield return applicant;
			}
		}

		/// <summary>
		/// Also a lazy iterator. It remembers whether a plan with PlanID 1 was seen and, after the
		/// loop, yields an empty one for request.ApplicantID if not. For example, source plans 2
		/// and 3 yield plan 2, plan 3, and then a new plan 1 last.
		/// </summary>
		protected virtual IEnumerable<xPlan> ImportPlans(IDataRequest request, IGetData getData, IImportContext context)
		{
			if (request == null || getData == null || context == null)
			{
				throw new ArgumentNullException();
			}

			xPlan productionPlan = null;

			var plans = getData.GetPlans(request);

			foreach (var planData in plans.Where(x => !x.IsRemoved))
			{
				var plan = DomainPort.CopyPlan(planData);

				if (plan.Data == null)
				{
					plan.Data = new List<xData>();
				}

				// Each plan is filled from a request narrowed to its own PlanID.
				var dataRequest = new DataRequest(request) { PlanID = plan.PlanID };

				plan.Data.AddRange(
					ImportPlanData(dataRequest, getData, context)
				);

				if (plan.Events == null)
				{
					plan.Events = new List<xEvent>();
				}

				if (plan.PlanID == 1)
				{
					productionPlan = plan;
				}

				yield return plan;
			}

			if (productionPlan == null)
			{
				productionPlan = new xPlan
				{
					ApplicantID = request.ApplicantID
				,	Data = new List<xData>()
				,	DateModified = DateTime.UtcNow
				,	Events = new List<xEvent>()
				,	IsRemoved = false
				,	PlanID = 1
				};

				yield return productionPlan;
			}
		}

		/// <summary>
		/// Not an iterator, so a null getData throws at call time. The request and context are
		/// passed on unchecked.
		/// </summary>
		protected virtual IEnumerable<xData> ImportPlanData(IDataRequest request, IGetData getData, IImportContext context)
		{
			if (getData == null)
			{
				throw new ArgumentNullException();
			}

			var planData = getData.GetPlanData(request);

			return RecurseImportData(planData);
		}

		/// <summary>
		/// Children are materialised with ToList, so each parent's whole subtree is built before
		/// the parent is yielded. IsRemoved is always false here because of the filter, and Notes
		/// are copied with a null second argument.
		/// </summary>
		protected virtual IEnumerable<xData> RecurseImportData(IEnumerable<IStructureData> source)
		{
			foreach (var data in source.Where(x => !x.GetIsRemoved))
			{
				var xdata =
						new xData
						{
							ID = CommonPort.CopyIdentifier(data.GetID)
								,
							Children = RecurseImportData(data.GetChildren).ToList()
								,
							IsRemoved = data.GetIsRemoved
								,
							Notes = DataPort.CopyNotes(data.GetNotes, null)
								,
							Page = data.GetPage
								,
							Values = DataPort.CopyVals(data.GetValues)
						};

				yield return xdata;
			}
		}

		#region Kludgies

		/// <summary>
		/// Only Guid.Empty is replaced, and a null applicant is ignored.
		/// </summary>
		protected static void _KLUDGE_FixApplicantGlobalID(xApplicant applicant)
		{
			if ((applicant != null)
				&& (applicant.GlobalID == Guid.Empty))
			{
				applicant.GlobalID = Guid.NewGuid();
			}
		}

		/// <summary>
		/// A MinValue date becomes 1 January of context.TaxYear. A null plan makes the lifted
		/// comparison false, so context is read only when a plan needs fixing.
		/// </summary>
		protected static void _KLUDGE_FixDefaultDateTime(xPlan plan, IImportContext context)
		{
			if (plan?.DateModified == DateTime.MinValue)
			{
				plan.DateModified = new DateTime(context.TaxYear, 1, 1);
			}
		}

		#endregion
	}
}
