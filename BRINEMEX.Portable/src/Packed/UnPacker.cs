/*
 * Reads a PackedSession back in two ways. Structure and the Unpack overloads build plain xData,
 * xVal and xNote trees from the packed structure list. The Merge overloads write packed flags and
 * values onto an existing live session: globals are matched by key, toc and structure items by
 * identifier, and the code recurses into the children of each toc or structure match. Identifiers
 * are parsed through a per-instance cache keyed by their printed string, so a repeated identifier
 * is parsed only once.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Packed
{
    using static BRINEMEX.Portable.Packed.PackedSession;

    /// <summary>
    /// Parser for packed session
    /// </summary>
    public class UnPacker
    {
        protected readonly PackedSession packed = null;

        /// <summary>
        /// Maps each printed identifier to its parsed form; the instance part is reapplied on every
        /// later lookup.
        /// </summary>
        private ConcurrentDictionary<string, Identifier> identifiers = new ConcurrentDictionary<string, Identifier>();

        /// <summary>
        /// Create object but dont do anything yet
        /// </summary>
        public UnPacker(PackedSession packed)
        {
            this.packed = packed;
        }

        public IEnumerable<IStructureData> Structure() => Unpack(packed.Structure);

        public List<Data.xData> Unpack(IEnumerable<PackedStructure> structure)
        {
            var data = new List<Data.xData>();

            foreach (var item in structure)
            {
                var d = new Data.xData();

                // Only the ID, IsRemoved, Page, children, values and notes are carried into the
                // data objects; the other packed flags and the hash references are not read here.
                d.ID = Common.CommonPort.CopyIdentifier(UnpackIdentifier(item.ID));
                d.IsRemoved = item.IsRemoved;
                d.Page = item.Page;
                d.Children = Unpack(item.Children);
                d.Values = Unpack(item.Values);
                d.Notes = Unpack(item.Notes);

                data.Add(d);
            }

            return data;
        }

        public List<Data.xVal> Unpack(IEnumerable<PackedValue> values)
        {
            var data = new List<Data.xVal>();

            foreach (var item in values)
            {
                var d = new Data.xVal();
                d.ID = item.ID;
                d.Type = item.Type;
                // Packed values are raw objects, while the data form holds them as strings.
                d.Value = Infrastructure.Conversion.ConvertToString(item.Value);
                data.Add(d);
            }

            return data;
        }

        public List<Data.xNote> Unpack(IEnumerable<PackedNote> notes)
        {
            var data = new List<Data.xNote>();

            foreach (var item in notes)
            {
                var d = new Data.xNote();
                d.DateCreated = item.DateCreated;
                d.DateModified = item.DateModified;
                d.Flag = item.Flag;
                d.IsRemoved = item.IsRemoved;
                d.ModifiedBy = item.ModifiedBy;
                d.Note = item.Note;
                d.Priority = item.Priority;
                data.Add(d);
            }

            return data;
        }

        public Identifier UnpackIdentifier(PackedID packed)
        {
            Identifier initIdt;
            // On a cache hit, the cached identifier is combined with this entry's Instance. For
            // example, two entries with the same String and instances 1 and 2 are parsed once and
            // differ only in instance. On a miss, the string is parsed with its instance and the
            // result is cached.
            if (identifiers.TryGetValue(packed.String, out initIdt))
            {
                return IDT.FromCombineInstance(initIdt, packed.Instance);
            }

            initIdt = IDT.Parse(packed.String, packed.Instance);
            // TryAdd keeps an existing entry if another call added the same string first.
            identifiers.TryAdd(packed.String, initIdt);
            return initIdt;
        }

        public void Merge(IEnumerable<IGlobalItem> globals, IEnumerable<PackedSession.PackedGlobal> packed)
        {
            foreach (var pGlobal in packed)
            {
                // Only the first global with the same key is updated, and only if it is live;
                // packed globals with no match are ignored.
                var matchingGlobal = globals.FirstOrDefault(q => q.Key == pGlobal.Key) as IGlobalLive;
                if (matchingGlobal != null)
                {
                    matchingGlobal.Val = pGlobal.Value;
                }
            }
        }

        public void Merge(IEnumerable<ITocItem> toc, IEnumerable<PackedSession.PackedToc> packed)
        {
            foreach (var pToc in packed)
            {
                var tocidt = UnpackIdentifier(pToc.ID);
                // Matched by identifier comparison; the packed hashes are not used for merging.
                var matchingToc = toc.FirstOrDefault(q => IDT.Compare(q.ID, tocidt)) as ITocLive;
                if (matchingToc != null)
                {
                    matchingToc.IsEnabled = pToc.IsEnabled;
                    matchingToc.IsRelevant = pToc.IsRelevant;
                    matchingToc.IsVisible = pToc.IsVisible;
                    matchingToc.Label = pToc.Label;
                    matchingToc.Page = pToc.Page;
                    matchingToc.Tooltip = pToc.Tooltip;
                    matchingToc.SortValue = pToc.SortValue;
                    matchingToc.Value = pToc.Value;

                    // Recursion follows only matched entries, so a packed subtree whose parent has
                    // no live match is skipped entirely.
                    Merge(matchingToc.Children, pToc.Children);
                }
            }
        }

        public void Merge(IEnumerable<IStructureItem> structure, IEnumerable<PackedSession.PackedStructure> packed)
        {
            foreach (var pStructure in packed)
            {
                var stridt = UnpackIdentifier(pStructure.ID);
                var matchingStr = structure.FirstOrDefault(q => IDT.Compare(q.ID, stridt)) as IStructureLive;
                if (matchingStr != null)
                {
                    matchingStr.EnumState = pStructure.EnumState;
                    matchingStr.IsJur = pStructure.IsJur;
                    matchingStr.IsRelevant = pStructure.IsRelevant;
                    matchingStr.IsRemoved = pStructure.IsRemoved;
                    matchingStr.IsSubset = pStructure.IsSubset;
                    matchingStr.IsVisible = pStructure.IsVisible;
                    matchingStr.Page = pStructure.Page;

                    // The cast makes Children the IStructureItem sequence this overload takes, so
                    // the recursion stays within structure merging; values and notes are not
                    // merged.
                    Merge(((IStructureItem)matchingStr).Children, pStructure.Children);
                }
            }
        }
    }
}
