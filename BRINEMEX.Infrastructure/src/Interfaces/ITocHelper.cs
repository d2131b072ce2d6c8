using System;
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces
{
    /// <summary>
    /// These are the methods a toc needs to expose and maintain that the scripting engine needs to interact with it
    /// </summary>
    public interface ITocHelper : IBaseHelper
    {
        /// <summary>
        /// The live table-of-contents item this helper serves.
        /// </summary>
        ITocLive Item { get; }
        IEnumerable<IStructureItem> Structures { get; }
        ITocItem FindItem(Func<ITocItem, bool> func);
        IEnumerable<ITocItem> FindItems(Func<ITocItem, bool> func);
        /// <summary>
        /// Copies a child item under a new identifier.
        /// </summary>
        ITocLive DuplicateChild(ITocItem item, Identifier id);
        /// <summary>
        /// References link table-of-contents entries to live structure nodes and can be cleared in
        /// one call.
        /// </summary>
        void AddReference(IStructureLive item);
        void ClearReferences();
        IdentifierPath GetTocPath();
        /// <summary>
        /// Null instance counts mean the identifier is not present.
        /// </summary>
        short? InstancesOf(Identifier id);
        short? GetNextInstance(Identifier id);
        ITocHelper GetTocSet();
    }
}
