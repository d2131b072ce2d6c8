/*
 * Writes structure data through a BinaryWriter given by SetWriter. The input is either live items
 * filtered by a relevance context or plain structure data, and the converter is disposable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces.Keywords
{
    public interface IDataConversion : IDisposable
    {
        void SetWriter(BinaryWriter writer);
        bool WriteFromStructure(IEnumerable<IStructureItem> data, IRelevanceContext context);
        bool WriteFromStructure(IEnumerable<IStructureData> data);
    }
}
