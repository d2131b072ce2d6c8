/*
 * Per-session store of filings keyed by Guid, with store, test, fetch and remove operations, plus
 * culture and capability settings and a Cleanup call.
 */
using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface ISession
    {
        Capabilities Capabilities { get; }
        bool HasFiling(Guid filingID);
        void StoreFiling(IFiling filing);
        void RemoveFiling(Guid filingID);
        IFiling GetFiling(Guid id);
        DataRequest ReturnRequest(Guid id);
        void SetCulture(LanguageEnum lang);
        void SetCapabilities(Capabilities capabilities);

        void Cleanup();
    }
}
