/*
 * Gives access to the current session, builds a DataRequest for a filing id, and sets
 * capabilities.
 */
using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ISessionProvider
    {
        ISession Current { get; }
        DataRequest GetRequest(Guid filingID);
        void SetCapabilities(Capabilities capabilities);
    }
}
