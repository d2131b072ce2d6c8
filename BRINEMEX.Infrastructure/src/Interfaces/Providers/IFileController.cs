using System;
using System.Collections.Generic;
using System.Reflection;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface IFileController : IDisposable
    {
        /// <summary>
        /// Close all loaded file and respective files
        /// </summary>
        void Dispose();

        /// <summary>
        /// Add an already lodded FileProvider to the internal list.
        /// </summary>
        bool AddFileProvider(Guid filingID, IFileProvider provider);

        /// <summary>
        /// Remove an already lodded FileProvider from the internal list AND replasce by a given one.
        /// </summary>
        bool ReplaceFileProvider(Guid filingID, IFileProvider provider);

        /// <summary>
        /// Remove and Dispose an already lodded FileProvider from the internal list 
        /// </summary>
        bool RemoveFileProvider(Guid filingID);

        /// <summary>
        /// Retrieve an already lodded FileProvider from internal list 
        /// </summary>
        IFileProvider GetFileProvider(Guid filing);

        /// <summary>
        /// Retrieve an already lodded FileProvider from its index position in the internal List
        /// </summary>
        IFileProvider GetIndexedProvider(int i);

        /// <summary>
        /// Writes the structure data to the provider named by the request and returns whether the
        /// update took place.
        /// </summary>
        bool UpdateData(IDataRequest request, IEnumerable<IStructureData> data);

        /// <summary>
        /// Issue commit on all lodded provider (SaveData)
        /// </summary>
        void PersistAllProviders();

        /// <summary>
        /// Issue force commit on all lodded file providers (ForceSaveData)
        /// </summary>
        void FlushAllProviders();
    }
}
