/*
 * Helpers for walking a tree of structure data: parsing a path string, flattening the tree
 * depth-first, and finding nodes. Nodes are found either by following a path of identifiers level
 * by level or by searching the whole tree for a default-part ID. The searches are lazy iterators,
 * so nothing runs until the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;

namespace Modules.T1.Conversions.FENVALIN.Tools
{
    internal static class StructureDataHelper
    {
        #region Methods

        #region TryParsePath

        public static Boolean TryParsePath(String path, out IdentifierPath result)
        {
            result = null;

            if (!String.IsNullOrEmpty(path))
            {
                try
                {
                    // A parse failure is turned into a false result rather than an exception.
                    result = IDT.ParsePath(path);
                }
                catch (Exception)
                {
                    result = null;
                }
            }

            return result != null;
        }

        #endregion


        #region EnumerateStructure

        public static IEnumerable<IStructureData> EnumerateStructure(IEnumerable<IStructureData> allStructure)
        {
            foreach (var s in allStructure)
            {
                yield return s;
                // Each node is yielded before its children, giving pre-order; for A with children
                // B (holding D) and C, the order is A, B, D, C.
                foreach (var x in EnumerateStructure(s.GetChildren))
                    yield return x;
            }
        }

        #endregion

        #region LocateStructure

        public static IEnumerable<IStructureData> LocateStructure(IEnumerable<IStructureData> allStructure, IdentifierPath path)
        {
            return LocateStructure(allStructure, path.GetPath);
        }

        private static IEnumerable<IStructureData> LocateStructure(IEnumerable<IStructureData> allStructure, IEnumerable<Identifier> identifiers)
        {
            // Each level matches the first identifier against the current siblings and recurses
            // into the children of every match with the rest, so all matching branches contribute
            // results, not just the first. An empty path yields nothing.
            if (identifiers.Any())
            {
                var first = identifiers.First();
                var remainder = identifiers.Skip(1);
                foreach (var s in allStructure)
                {
                    if (IDT.CompareParts(s.GetID, first))
                    {
                        if (remainder.Any())
                        {
                            foreach (var x in LocateStructure(s.GetChildren, remainder))
                                yield return x;
                        }
                        else
                        {
                            yield return s;
                        }
                    }
                }
            }
        }

        public static IEnumerable<IStructureData> LocateStructureByID(IEnumerable<IStructureData> allStructure, String id)
        {
            if (!String.IsNullOrEmpty(id))
            {
                foreach (var s in allStructure)
                {
                    // Once a node matches, its children are not searched, so a match nested under
                    // another match is not returned.
                    if (IDT.CompareIdentPart(s.GetID, PartKey.Default, id))
                    {
                        yield return s;
                    }
                    else
                    {
                        foreach (var x in LocateStructureByID(s.GetChildren, id))
                            yield return x;
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
