/*
 * Holds the settings for one data-integration run: a tax type and year copied from an ITaxContext,
 * a relevance context, the current event, and the events that already succeeded. Outside
 * subclasses, instances come from the two CreateContext factories, because the constructor is
 * protected. The overload that takes previous events leaves SelectionOnly true. The overload
 * without them sets it false and records an empty event list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Tools
{
    public class DataIntegrationContext : IDataIntegrationContext
    {
        public bool SelectionOnly { get; protected set; } = true;

        protected DataIntegrationContext(IRelevanceContext relevanceContext, EventType currentEvent, IEnumerable<EventType> previouslySuccessfulEvents)
        {
            // If either reference argument is null, an ArgumentNullException with no parameter
            // name is thrown, so callers cannot tell which one was missing.
            if(relevanceContext == null || previouslySuccessfulEvents == null)
            {
                throw new ArgumentNullException();
            }

            RelevanceContext = relevanceContext;
            CurrentIntegrationEvent = currentEvent;
            // ToArray enumerates the sequence once and keeps its own array, so later changes to
            // the caller's collection are not seen through PreviouslySuccessfulIntegrationEvents.
            _PreviouslySuccessfulIntegrationEvents = previouslySuccessfulEvents.ToArray();
        }

        /// <summary>
        /// The constructor does not check context; it is dereferenced directly, and its Year is
        /// narrowed to short by an explicit cast.
        /// </summary>
        public static IDataIntegrationContext CreateContext(ITaxContext context
            , IRelevanceContext relevanceContext
            , EventType currentEvent
            , IEnumerable<EventType> previouslySuccessfulEvents)
        {
            return new DataIntegrationContext(relevanceContext, currentEvent, previouslySuccessfulEvents)
            {
                TaxType = context.TaxMode,
                TaxYear = (short)context.Year
            };
        }

        public static IDataIntegrationContext CreateContext(ITaxContext context
            , IRelevanceContext relevanceContext
            , EventType currentEvent)
        {
            return new DataIntegrationContext(relevanceContext, currentEvent, Enumerable.Empty<EventType>())
            {
                SelectionOnly = false,
                TaxType = context.TaxMode,
                TaxYear = (short)context.Year
            };
        }

        public TaxTypeEnum TaxType { get; private set; }
        public short TaxYear { get; private set; }
        public EventType CurrentIntegrationEvent { get; private set; }
        public IEnumerable<EventType> PreviouslySuccessfulIntegrationEvents => _PreviouslySuccessfulIntegrationEvents;
        public IRelevanceContext RelevanceContext { get; private set; }
        /// <summary>
        /// The debugger hides this backing array; its contents are exposed through
        /// PreviouslySuccessfulIntegrationEvents.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private EventType[] _PreviouslySuccessfulIntegrationEvents;
    }
}
