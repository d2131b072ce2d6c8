/*
 * Plain data form of a structure node: its identifier, child nodes, values, notes, removed flag
 * and page, forming a tree through GetChildren.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IStructureData
    {
        Identifier GetID { get; }
        IEnumerable<IStructureData> GetChildren { get; }
        IEnumerable<IValueData> GetValues { get; }
        IEnumerable<IStructureNote> GetNotes { get; }
        bool GetIsRemoved { get; }
        string GetPage { get; }
    }
}
