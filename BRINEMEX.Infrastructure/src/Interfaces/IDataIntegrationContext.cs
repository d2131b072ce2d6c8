/*
 * Inputs for data integration: tax type and year, the current integration event, earlier
 * successful events, a relevance context and a selection-only flag; ILiveSession.IntegrateData
 * takes this context.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    public interface IDataIntegrationContext {
        TaxTypeEnum     TaxType { get; }
        short           TaxYear { get; }
        EventType       CurrentIntegrationEvent { get; }
        IEnumerable<EventType> PreviouslySuccessfulIntegrationEvents { get; }
        IRelevanceContext RelevanceContext { get; }
        bool SelectionOnly { get; }
    }
}
