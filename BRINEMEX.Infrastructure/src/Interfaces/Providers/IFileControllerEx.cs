/*
 * Disposable registry of IFileProviderEx objects: add one, then fetch or remove it by Guid, with
 * removal reporting a bool.
 */
using System;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    public interface IFileControllerEx : IDisposable
    {
        void AddProvider(IFileProviderEx provider);
        IFileProviderEx GetProvider(Guid id);
        bool RemoveProvider(Guid filingID);
    }
}
