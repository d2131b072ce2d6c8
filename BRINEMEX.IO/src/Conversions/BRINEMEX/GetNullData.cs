using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions.BRINEMEX
{
	/// <summary>
	/// Defines an <see cref="IGetData"/> provider that always returns null.
	/// </summary>
	public class GetNullData : IGetData
	{
		/// <summary>
		/// Returns null.
		/// </summary>
		public IApplicantData GetApplicant( IDataRequest request )
		{
			// Stands in where no data source exists; single lookups give null and collections give
			// empty, matching the other providers.
			return null;
		}

		/// <summary>
		/// Returns an empty collection.
		/// </summary>
		public IEnumerable<IApplicantData> GetApplicants( IDataRequest request )
		{
			return Enumerable.Empty<IApplicantData>();
		}

		/// <summary>
		/// Returns an empty collection.
		/// </summary>
		public IEnumerable<IEventData> GetEvents( IDataRequest request )
		{
			return Enumerable.Empty<IEventData>();
		}

		/// <summary>
		/// Returns null.
		/// </summary>
		public IFilingData GetFiling( IDataRequest request )
		{
			return null;
		}

		/// <summary>
		/// Returns null.
		/// </summary>
		public IPlanData GetPlan( IDataRequest request )
		{
			return null;
		}

		/// <summary>
		/// Returns an empty collection.
		/// </summary>
		public IEnumerable<IStructureData> GetPlanData( IDataRequest request )
		{
			return Enumerable.Empty<IStructureData>();
		}

		/// <summary>
		/// Returns an empty collection.
		/// </summary>
		public IEnumerable<IPlanData> GetPlans( IDataRequest request )
		{
			return Enumerable.Empty<IPlanData>();
		}

		/// <summary>
		/// Returns null.
		/// </summary>
		public ISnapshotData GetSnapshot( IDataRequest request, Guid snapshotID )
		{
			return null;
		}

		/// <summary>
		/// Returns an empty collection.
		/// </summary>
		public IEnumerable<ISnapshotData> GetSnapshots( IDataRequest request )
		{
			return Enumerable.Empty<ISnapshotData>();
		}
	}

} //BRINEMEX
