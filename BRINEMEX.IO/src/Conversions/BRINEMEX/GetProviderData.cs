using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions.BRINEMEX
{
	/// <summary>
	/// Defines an <see cref="IGetData"/> implementation for a given <see cref="IDataProvider"/> instance.
	/// </summary>
	public class GetProviderData : IGetData
	{
		#region Init

		/// <summary>
		/// Blocks construction without a provider source.
		/// </summary>
		private GetProviderData()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GetProviderData"/> class.
		/// </summary>
		/// <param name="dataProvider"></param>
		/// <exception cref="ArgumentNullException"><paramref name="dataProvider"/> was null.</exception>
		public GetProviderData( IDataProvider dataProvider )
		{
			// A direct provider must be non-null, but a null factory is accepted below and only
			// fails when Inner is first read.
			if ( dataProvider == null )
				throw new ArgumentNullException();

			//alter the provider used when needed.
			getInner = () => dataProvider;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GetProviderData"/> class.
		/// </summary>
		/// <param name="getProvider"></param>
		public GetProviderData( Func<IDataProvider> getProvider )
		{
			if ( getProvider != null )
			{
				// With a null factory getInner stays null and the first call to Inner throws.
				getInner = getProvider;
			}
		}

		#endregion

		#region Inner

		/// <summary>
		/// Deferred resolution of the underlying Data Provider.
		/// </summary>
		protected IDataProvider Inner
		{
			get
			{
				// The factory runs on first use and again whenever it returned null; the
				// resolution is not synchronised between threads.
				if ( _Inner == null )
				{
					_Inner = getInner();
				}

				return _Inner;
			}
		}
		private IDataProvider _Inner;

		/// <summary>
		/// Defines a method that returns an <see cref="IDataProvider"/>.
		/// </summary>
		protected Func<IDataProvider> getInner { get; private set; }

		#endregion

		#region IGetData

		/// <summary>
		/// Returns the <see cref="IFilingData"/> instance requested.
		/// </summary>
		public IFilingData GetFiling( IDataRequest request )
		{
			return Inner.GetFiling( request );
		}

		/// <summary>
		/// Returns the <see cref="IApplicantData"/> instance requested.
		/// </summary>
		public IApplicantData GetApplicant( IDataRequest request )
		{
			return Inner.GetApplicant( request );
		}

		/// <summary>
		/// Returns the <see cref="IApplicantData"/> instance requested.
		/// </summary>
		public IEnumerable<IApplicantData> GetApplicants( IDataRequest request )
		{
			// Collections are null-coalesced to empty; single lookups return the provider's null
			// unchanged.
			return Inner.GetApplicants( request ) ?? Enumerable.Empty<IApplicantData>();
		}

		/// <summary>
		/// Returns the <see cref="IPlanData"/> requested from the underlying source.
		/// </summary>
		public IPlanData GetPlan( IDataRequest request )
		{
			return Inner.GetPlan( request );
		}

		/// <summary>
		/// Returns the <see cref="IPlanData"/> requested from the underlying source.
		/// </summary>
		public IEnumerable<IPlanData> GetPlans( IDataRequest request )
		{
			return Inner.GetPlans( request ) ?? Enumerable.Empty<IPlanData>();
		}

		/// <summary>
		/// Returns the <see cref="IStructureData"/> requested from the underlying source.
		/// </summary>
		public IEnumerable<IStructureData> GetPlanData( IDataRequest request )
		{
			return Inner.GetPlanData( request ) ?? Enumerable.Empty<IStructureData>();
		}

		/// <summary>
		/// Returns the <see cref="IEventData"/> requested from the underlying source.
		/// </summary>
		public IEnumerable<IEventData> GetEvents( IDataRequest request )
		{
			return Inner.GetEvents( request ) ?? Enumerable.Empty<IEventData>();
		}

		/// <summary>
		/// Returns the <see cref="ISnapshotData"/> requested from the underlying source.
		/// </summary>
		public ISnapshotData GetSnapshot( IDataRequest request, Guid snapshotID )
		{
			return Inner.GetSnapshot( request, snapshotID );
		}

		/// <summary>
		/// Returns the <see cref="ISnapshotData"/> requested from the underlying source.
		/// </summary>
		public IEnumerable<ISnapshotData> GetSnapshots( IDataRequest request )
		{
			return Inner.GetSnapshots( request ) ?? Enumerable.Empty<ISnapshotData>();
		}

		#endregion

	}

} //BRINEMEX
