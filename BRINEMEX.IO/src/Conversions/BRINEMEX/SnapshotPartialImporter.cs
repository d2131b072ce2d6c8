/*
 * Partial importer that takes the newest event accepted by a filter, loads that event's snapshot
 * and converts the snapshot's byte buffer into structure data with the configured converter. One
 * constructor builds the filter from an EventType, accepting only complete events of that type.
 * When there is no matching event, no snapshot or an empty buffer, the result is an empty list.
 * Exceptions other than ConversionException are wrapped with GeneralException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Tools;

namespace BRINEMEX.IO.Conversions.BRINEMEX
{
    public class SnapshotPartialImporter : BasePartialImporter
    {
        #region Constructors

        /// <summary>
        /// Delegates to the filter constructor with a predicate that requires both the given event
        /// type and a Complete status.
        /// </summary>
        public SnapshotPartialImporter(string name, EventType eventType, IDataConverter<byte[], IEnumerable<IStructureData>> converter)
            : this(name, e => e.Type == eventType && e.Status == EventStatus.Complete, converter)
        { }

        public SnapshotPartialImporter(string name, Func<IEventData, bool> eventFilter, IDataConverter<byte[], IEnumerable<IStructureData>> converter)
            : base(name)
        {
            if (eventFilter == null)
            {
                throw new ArgumentNullException("eventFilter");
            }
            if (converter == null)
            {
                throw new ArgumentNullException("converter");
            }
            EventFilter = eventFilter;
            Converter = converter;
        }

        #endregion

        #region Properties

        protected Func<IEventData, bool> EventFilter { get; private set; }
        protected IDataConverter<byte[], IEnumerable<IStructureData>> Converter { get; private set; }

        #endregion

        #region Implementation: IExternalImporter

        public override bool IsSupported(IFileProviderEx provider)
        {
            // Any provider implementing IGetData is accepted, whatever its source identifier.
            return provider is IGetData;
        }

        public override IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
        {
            if (!IsSupported(provider))
            {
                throw new ConversionException(ConversionErrorCode.UnsupportedFormat);
            }
            var datas = new List<IStructureData>();
            try
            {
                var getData = provider as IGetData;
                var request = DataRequestBuilder.Create()
                    .AddProvider(provider)
                    .AddContext(context)
                    .Build();
                var snapshot = GetSnapshot(getData, request);
                if (snapshot != null)
                {
                    // A null buffer makes the comparison false, so both null and zero-length
                    // buffers are skipped.
                    if (snapshot.Buffer?.Length > 0)
                    {
                        var results = Converter.Convert(snapshot.Buffer, Null.As<IEnumerable<IStructureData>>(), ConversionContext.FromImportContext(context));
                        datas.AddRange(results);
                    }
                }
            }
            catch (ConversionException)
            {
                // ConversionException is rethrown as is, so codes raised by the converter are not
                // replaced with GeneralException.
                throw;
            }
            catch (Exception e)
            {
                throw new ConversionException(ConversionErrorCode.GeneralException, e);
            }
            return datas;
        }

        #endregion

        #region Implementation

        protected virtual ISnapshotData GetSnapshot(IGetData getData, IDataRequest request)
        {
            ISnapshotData snapshot = null;
            var ev = GetEvent(getData, request);
            if (ev != null)
            {
                snapshot = getData.GetSnapshot(request, ev.EventID);
            }
            return snapshot;
        }

        protected virtual IEventData GetEvent(IGetData getData, IDataRequest request)
        {
            // Among the events passing the filter, the one with the latest DateStamp is chosen;
            // null is returned when none pass.
            return getData.GetEvents(request).Where(EventFilter).OrderByDescending(e => e.DateStamp).FirstOrDefault();
        }

        #endregion
    }
}
