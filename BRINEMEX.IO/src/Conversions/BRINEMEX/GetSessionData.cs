using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Portable;

namespace BRINEMEX.IO.Conversions.BRINEMEX
{
	/// <summary>
	/// Defines an <see cref="IGetData"/> provider over an <see cref="ISessionManager"/>.
	/// </summary>
	public class GetSessionData : IGetData
	{
		/// <summary>
		/// Blocks construction without a session manager.
		/// </summary>
		private GetSessionData()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GetSessionData"/> class.
		/// </summary>
		public GetSessionData( ISessionManager sessionManager )
		{
			if ( sessionManager == null )
				throw new ArgumentNullException();

			Inner = sessionManager;
		}

		protected ISessionManager Inner { get; private set; }

		/// <summary>
		/// Returns the <see cref="IFiling"/> instance specified as an <see cref="IFilingData"/> instance.
		/// </summary>
		public IFilingData GetFiling( IDataRequest request )
		{
			// Returned entities are copied into data objects, so callers never hold the session's
			// own instances.
			var filing = Inner.GetFiling( request, true );

			return filing == null ? null : DomainPort.CopyFiling( filing, true );
		}

		/// <summary>
		/// Returns the <see cref="IApplicant"/> instance requested.
		/// </summary>
		public IApplicantData GetApplicant( IDataRequest request )
		{
			var applicant = Inner.GetApplicant( request );

			return applicant == null ? null : DomainPort.CopyApplicant( applicant, true );
		}

		/// <summary>
		/// Returns the <see cref="IApplicant"/> instance requested.
		/// </summary>
		public IEnumerable<IApplicantData> GetApplicants( IDataRequest request )
		{
			// Lazy: the session is not queried until enumeration, and a null collection from it
			// throws at that point instead of yielding empty.
			foreach ( var applicant in Inner.GetApplicants( request ) )
			{
				yield return DomainPort.CopyApplicant( applicant, true );
			}
		}

		/// <summary>
		/// Returns the <see cref="IPlan"/> instance requested.
		/// </summary>
		public IPlanData GetPlan( IDataRequest request )
		{
			var plan = Inner.GetPlan( request );

			return plan == null ? null : DomainPort.CopyPlan( plan );
		}

		/// <summary>
		/// Returns the <see cref="IPlan"/> collection requested.
		/// </summary>
		public IEnumerable<IPlanData> GetPlans( IDataRequest request )
		{
			foreach ( var plan in Inner.GetPlans( request ) )
			{
				yield return DomainPort.CopyPlan( plan );
			}
		}

		/// <summary>
		/// Returns the <see cref="IStructureData"/> collection requested.
		/// </summary>
		public IEnumerable<IStructureData> GetPlanData( IDataRequest request )
		{
			// Structure data, events and snapshots pass through uncopied, unlike filings,
			// applicants and plans.
			return Inner.GetPlanData( request ) ?? Enumerable.Empty<IStructureData>();
		}

		/// <summary>
		/// Returns the <see cref="IEventData"/> collection requested.
		/// </summary>
		public IEnumerable<IEventData> GetEvents( IDataRequest request )
		{
			return Inner.GetEvents( request ) ?? Enumerable.Empty<IEventData>();
		}

		/// <summary>
		/// Returns the <see cref="ISnapshotData"/> requested.
		/// </summary>
		public ISnapshotData GetSnapshot( IDataRequest request, Guid snapshotID )
		{
			return Inner.GetSnapshot( request, snapshotID );
		}

		/// <summary>
		/// Returns the <see cref="ISnapshotData"/> collection requested.
		/// </summary>
		public IEnumerable<ISnapshotData> GetSnapshots( IDataRequest request )
		{
			return Inner.GetSnapshots( request ) ?? Enumerable.Empty<ISnapshotData>();
		}
	}

} //BRINEMEX
