using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions.BRINEMEX
{
	/// <summary>
	/// Defines an <see cref="IGetData"/> provider for a <see cref="IFilingData"/> instance.
	/// </summary>
	public class GetFilingData : IGetData
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetFilingData"/> class.
		/// </summary>
		public GetFilingData( IFilingData source )
		{
			SourceFiling = source;
		}

		protected IFilingData SourceFiling { get; }

		/// <summary>
		/// Returns the <see cref="IFilingData"/> instance defined by SourceFiling.
		/// </summary>
		public IFilingData GetFiling( IDataRequest request )
		{
			// A null source filing answers every request with null or empty results.
			if ( SourceFiling != null )
			{
				//filings should match, or the filing will be a single applicant of the given filing.
				if ( request.FilingID == SourceFiling.FilingID ||
					 ( SourceFiling.GetApplicants?.Any( a => a.GlobalID == request.FilingID ) ?? false ) )
				{
					return SourceFiling;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the <see cref="IApplicantData"/> instance defined by SourceFiling.
		/// </summary>
		public IApplicantData GetApplicant( IDataRequest request )
		{
			// Resolution is chained: filing, then applicant by ApplicantID, then plan by PlanID,
			// so an unmatched step empties every later one.
			return GetApplicants( request ).FirstOrDefault( a => a.ApplicantID == request.ApplicantID );
		}

		/// <summary>
		/// Returns the <see cref="IApplicantData"/> instance defined by SourceFiling.
		/// </summary>
		public IEnumerable<IApplicantData> GetApplicants( IDataRequest request )
		{
			var filing = GetFiling( request );
			return filing?.GetApplicants ?? Enumerable.Empty<IApplicantData>();
		}

		/// <summary>
		/// Returns the first <see cref="IPlanData"/> instance as defined by SourceFiling.
		/// </summary>
		public IPlanData GetPlan( IDataRequest request )
		{
			return GetPlans( request ).FirstOrDefault( p => p.PlanID == request.PlanID );
		}

		/// <summary>
		/// Returns the first <see cref="IPlanData"/> instance as defined by SourceFiling.
		/// </summary>
		public IEnumerable<IPlanData> GetPlans( IDataRequest request )
		{
			var applicant = GetApplicant( request );
			return applicant?.GetPlans ?? Enumerable.Empty<IPlanData>();
		}

		/// <summary>
		/// Returns all <see cref="IRecord"/> instances contained in SourceFiling.
		/// </summary>
		public IEnumerable<IStructureData> GetPlanData( IDataRequest request )
		{
			var plan = GetPlan( request );
			return plan?.GetData ?? Enumerable.Empty<IStructureData>();
		}

		public IEnumerable<IEventData> GetEvents( IDataRequest request )
		{
			var plan = GetPlan( request );
			// Events come from the matched plan only, not from the filing or applicant.
			return plan?.GetEvents ?? Enumerable.Empty<IEventData>();
		}

		public ISnapshotData GetSnapshot( IDataRequest request, Guid snapshotID )
		{
			return GetSnapshots( request ).FirstOrDefault( s => s.SnapshotID == snapshotID );
		}

		public IEnumerable<ISnapshotData> GetSnapshots( IDataRequest request )
		{
			// An in-memory filing holds no snapshots, so GetSnapshot always returns null.
			return Enumerable.Empty<ISnapshotData>();
		}

	}

} //BRINEMEX
