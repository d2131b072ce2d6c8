/*
 * Imports carry-forward data as structure records taken from the newest successful archive
 * snapshot of an IGetData provider. ReadBytes builds a request from the provider's tax type, tax
 * year and ID plus the context's UserID, ApplicantID and PlanID globals, then returns that
 * snapshot's buffer. Import checks the provider, then runs ImportData over the base import's
 * records, using the CarryForwardImportEvent stored in the context globals.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;

namespace BRINEMEX.IO.Conversions.BRINEMEX
{
	/// <summary>
	/// Imports calculated carry forward data from a <see cref="IGetData"/> provider.
	/// </summary>
	public class CalculatedCarryForwardImporter : KeywordBufferImporter
	{
		/// <inheritdoc />
		public CalculatedCarryForwardImporter( string name )
			: base( name )
		{
		}

		/// <inheritdoc />
		public override bool IsSupported( IFileProviderEx provider )
		{
			// ReadBytes casts the provider to IGetData without checking, so this gate must also
			// require that interface.
			return provider != null && string.Equals( Name, provider.SourceIdentifier ) && provider is IGetData;
		}

		/// <inheritdoc />
		protected override byte[] ReadBytes( IFileProviderEx provider, IImportContext context )
		{
			//get the datasource
			var data = provider as IGetData;

			//format the request
			var dataReq = new DataRequest
			{
				TaxType = provider.TaxType,
				TaxYear = provider.TaxYear,
				UserID = context.UserID,
				FilingID = provider.ID,
				ApplicantID = (short)context.GlobalValues["ApplicantID"],
				PlanID = (short)context.GlobalValues["PlanID"]
			};
			ConversionCore.TraceRequest( dataReq );

			//get events
			var events = data
				.GetEvents( dataReq )
				.ToList();
			ConversionCore.TraceEventData( events );

			//get the snapshot
			var evt = events
				.Where( x => x.Type == EventType.Archive &&
							 x.Status == EventStatus.Success )
				.OrderBy( x => x.DateStamp )
				.LastOrDefault();

			// Archive events that succeeded are sorted by DateStamp ascending, so the last is the
			// newest: of two such events on different dates, the later one's EventID selects the
			// snapshot. With none, GetSnapshot is not called.
			var snap = evt is null ? null : data.GetSnapshot( dataReq, evt.EventID );
			ConversionCore.TraceSnapshot( snap );

			// Null when no qualifying event or snapshot exists.
			return snap?.Buffer;
		}

		/// <summary>
		/// Imports unstructured data from an <see cref="IFileProvider"/> into an <see cref="IRecord"/> collection.
		/// </summary>
		public override IEnumerable<IStructureData> Import( IFileProviderEx provider, IImportContext context )
		{
			//If given something other than IFileProvider, throw exception.
			if ( !IsSupported( provider ) )
			{
				throw new ConversionException( ConversionErrorCode.TypeNotSupported );
			}

			var evt = context.GlobalValues["CarryForwardImportEvent"] as CarryForwardImportEvent;
			var list = new List<xData>();
			// Filling a list forces the lazy iterator to run here, so each SetStatus call happens
			// inside Import.
			list.AddRange( ImportData( evt, base.Import( provider, context ) ) );

			return list;
		}

		protected virtual IEnumerable<xData> ImportData( ImportEvent importEvent, IEnumerable<IStructureData> source )
		{
			foreach ( IStructureData data in source )
			{
				importEvent.SetStatus( true );

				//create the uData object
				var uData = DataPort.SetupData( data );
				uData.Notes.Add( ImportNote.FromEvent( importEvent ) );
				uData.Values.AddRange( DataPort.CopyVals( data.GetValues ) );
				// Children recurse with the same import event, so nested records carry the same
				// note.
				uData.Children.AddRange( ImportData( importEvent, data.GetChildren ) );
				yield return uData;
			}
		}
	}

} //BRINEMEX
