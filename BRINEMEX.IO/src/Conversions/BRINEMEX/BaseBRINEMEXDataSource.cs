using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions.BRINEMEX
{
	/// <summary>
	/// Defines the basis of an underlying <see cref="IDataProvider"/> built into an <see cref="IFileProviderEx"/>.
	/// </summary>
	public abstract class BaseBRINEMEXDataSource : BaseFileProviderEx, IGetData
	{
		#region Init

		/// <inheritdoc />
		protected BaseBRINEMEXDataSource( string name, IGetData getData )
			: base( name )
		{
			// Kept for every forwarded request; Dispose clears it, so calls after disposal fail on
			// a null provider.
			GetData = getData;
		}

		/// <inheritdoc />
		protected BaseBRINEMEXDataSource( BaseBRINEMEXDataSource other, Guid userID, Guid filingID )
			: base( other, userID )
		{
			// Each request sent onward carries this filing ID instead of the caller's.
			SourceFilingID = filingID;

			// The copy shares the same data provider as the original, so disposing one does not
			// detach the other.
			GetData = other.GetData;
		}

		/// <summary>
		/// Identifies the <see cref="Filing"/> during <see cref="IDataRequest"/>s.
		/// </summary>
		public Guid SourceFilingID { get; private set; }

		#endregion

		#region Inner

		/// <summary>
		/// Identifies the underlying <see cref="IGetData"/> implementation
		/// to use when one is available.
		/// </summary>
		protected IGetData GetData { get; private set; }

		#endregion

		#region IGetData

		/// <summary>
		/// Returns the <see cref="IApplicantData"/> requested.
		/// </summary>
		public IApplicantData GetApplicant( IDataRequest request )
		{
			// The caller's request is copied and its user, filing, tax type and year are
			// overwritten with this provider's own, so requests can only reach this provider's
			// filing.
			var getReq = new DataRequest( request )
			{
				UserID = UserID,
				FilingID = SourceFilingID,
				TaxType = TaxType,
				TaxYear = TaxYear
			};

			return GetData.GetApplicant( getReq );
		}

		/// <summary>
		/// Returns the <see cref="IApplicantData"/> collection requested.
		/// </summary>
		public IEnumerable<IApplicantData> GetApplicants( IDataRequest request )
		{
			var getReq = new DataRequest( request )
			{
				UserID = UserID,
				FilingID = SourceFilingID,
				TaxType = TaxType,
				TaxYear = TaxYear
			};

			// A null from the inner provider becomes an empty sequence; single-item lookups still
			// pass null through.
			return GetData.GetApplicants( getReq ) ?? Enumerable.Empty<IApplicantData>();
		}

		/// <summary>
		/// Retrieves the <see cref="IEventData"/> for the specified <see cref="IPlan"/>.
		/// </summary>
		public IEnumerable<IEventData> GetEvents( IDataRequest request )
		{
			var getReq = new DataRequest( request )
			{
				UserID = UserID,
				FilingID = SourceFilingID,
				TaxType = TaxType,
				TaxYear = TaxYear
			};

			return GetData.GetEvents( getReq ) ?? Enumerable.Empty<IEventData>();
		}

		/// <summary>
		/// Returns the <see cref="IFilingData"/> requested.
		/// </summary>
		public IFilingData GetFiling( IDataRequest request )
		{
			var getReq = new DataRequest( request )
			{
				UserID = UserID,
				FilingID = SourceFilingID,
				TaxType = TaxType,
				TaxYear = TaxYear
			};

			return GetData.GetFiling( getReq );
		}

		/// <summary>
		/// Returns the <see cref="IPlanData"/> requested.
		/// </summary>
		public IPlanData GetPlan( IDataRequest request )
		{
			var getReq = new DataRequest( request )
			{
				UserID = UserID,
				FilingID = SourceFilingID,
				TaxType = TaxType,
				TaxYear = TaxYear
			};

			return GetData.GetPlan( getReq );
		}

		/// <summary>
		/// Returns the <see cref="IStructureData"/> for the specified <see cref="IPlanData"/>.
		/// </summary>
		public IEnumerable<IStructureData> GetPlanData( IDataRequest request )
		{
			var getReq = new DataRequest( request )
			{
				UserID = UserID,
				FilingID = SourceFilingID,
				TaxType = TaxType,
				TaxYear = TaxYear
			};

			return GetData.GetPlanData( getReq ) ?? Enumerable.Empty<IStructureData>();
		}

		/// <summary>
		/// Returns the <see cref="IPlanData"/> collection requested.
		/// </summary>
		public IEnumerable<IPlanData> GetPlans( IDataRequest request )
		{
			var getReq = new DataRequest( request )
			{
				UserID = UserID,
				FilingID = SourceFilingID,
				TaxType = TaxType,
				TaxYear = TaxYear
			};

			return GetData.GetPlans( getReq ) ?? Enumerable.Empty<IPlanData>();
		}

		/// <summary>
		/// Returns the <see cref="ISnapshotData"/> requested.
		/// </summary>
		public ISnapshotData GetSnapshot( IDataRequest request, Guid snapshotID )
		{
			var getReq = new DataRequest( request )
			{
				UserID = UserID,
				FilingID = SourceFilingID,
				TaxType = TaxType,
				TaxYear = TaxYear
			};

			return GetData.GetSnapshot( getReq, snapshotID );
		}

		/// <summary>
		/// Returns the <see cref="ISnapshotData"/> collection requested.
		/// </summary>
		public IEnumerable<ISnapshotData> GetSnapshots( IDataRequest request )
		{
			var getReq = new DataRequest( request )
			{
				UserID = UserID,
				FilingID = SourceFilingID,
				TaxType = TaxType,
				TaxYear = TaxYear
			};

			return GetData.GetSnapshots( getReq ) ?? Enumerable.Empty<ISnapshotData>();
		}

		#endregion

		#region IFileProvider

		/// <summary>
		/// Not Supported.
		/// </summary>
		/// <exception cref="InvalidOperationException"></exception>
		public override IFileProviderEx LoadFromStream( Guid userID, Stream sourceStream, SecureString spwd = null )
		{
			// A data source is built from a provider rather than loaded from a stream, so stream
			// loading is refused.
			throw new InvalidOperationException();
		}

		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			// Only managed references are released, and only on explicit disposal.
			if ( disposing )
			{
				//release ref to data provider.
				GetData = null;
			}

			base.Dispose( disposing );
		}

		#endregion

	}

} //BRINEMEX
