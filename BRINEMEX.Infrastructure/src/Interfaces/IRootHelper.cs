/*
 * Root helper for one applicant and plan that combines the base, structure and toc helper roles
 * and holds the globals, toc items and structures of the live model.
 */
using System;
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IRootHelper : IBaseHelper, IStructureHelper, ITocHelper
    {
        event EventHandler DataChanged;

        short ApplicantID { get; }
        short PlanID { get; }
        bool Triggered { get; set; }
        bool Primary { get; set; }

        IEnumerable<IGlobalLive> Globals { get; }
        IEnumerable<ITocLive> Toc { get; }
        IEnumerable<IStructureItem> Structures { get; }

        /// <summary>
        /// Globals, toc items and structures come in through these Add methods and are read back
        /// through the matching properties and lookups below.
        /// </summary>
        void AddGlobals(IEnumerable<IGlobalLive> globals);
        void AddItems(IEnumerable<ITocLive> items);
        void AddStructures(IEnumerable<IStructureItem> structures);

        IStructureHelper LoadPageData(IdentifierPath toc);
        IGlobalLive GetGlobal(string key);
        ITocItem GetTocItem(IdentifierPath path);
        IStructureLive GetStructureItem(IdentifierPath path);
    }
}
