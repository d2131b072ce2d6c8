/*
 * Exposes a data set as three get-only sequences: globals, table-of-contents items and structure
 * items.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Library
{
    public interface IDataSet
    {
        IEnumerable<IGlobalItem> Globals { get; }
        IEnumerable<ITocItem> Toc { get; }
        IEnumerable<IStructureItem> Structure { get; }
    }
}
