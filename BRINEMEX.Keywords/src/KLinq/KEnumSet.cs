/*
 * Builds a flat enum set from raw items. Items with a nonzero handle become KEnumOption objects.
 * The other-text handle is kept only if it matches an option. The letters A to Z name subsets,
 * which are decoded from the bit mask in each item's SubSetMembership. Each KEnumSubset stores
 * only the set ID and its member handles. It resolves its options lazily through the dictionary's
 * GetEnumSet and yields them in the set's own option order. IsValidOption and GetSubset are
 * lookups over this prebuilt data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.KLinq.Internals;

namespace BRINEMEX.Keywords.KLinq
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class KEnumSet : KDictionaryItem, IEnumSetDefinition
    {
        private readonly IEnumOptionDefinition[] _EnumSetOptions;
        private readonly IDictionary<char, IEnumSubsetDefinition> _Subsets
            = new Dictionary<char, IEnumSubsetDefinition>();

        private static readonly int[] _SubsetMasks;


        static KEnumSet()
        {
            // Entry i is 1 << i, so 'A' maps to 1, 'C' to 4 and 'Z' to 1 << 25.
            _SubsetMasks =
                "ABCDEFGHIJKLMNOPQRSTUVWXYZ"
                    .ToCharArray().Select(x => 1 << (x - 'A')).ToArray();
        }

        internal KEnumSet(KDictionary dictionary,
            enumSet_raw rawEnumSet,
            int enumSetID,
            IEnumerable<enumItemStruct_raw> rawOptions,
            Func<enumItemStruct_raw, string> textFinder)
            : base(dictionary)
        {
            if (enumSetID == 0)
            {
                throw new ArgumentException();
            }

            EnumSetID = enumSetID;

            // Items with a zero handle are dropped here, because the KEnumOption constructor would
            // throw for them.
            _EnumSetOptions = rawOptions.Where(x => x.Handle != 0).Select(x => new KEnumOption(dictionary, x, textFinder)).ToArray();

            // OtherTextOption stays null unless the handle is positive and equals the Value of
            // some option.
            if (rawEnumSet.OtherTextHandle > 0
                 && _EnumSetOptions.Any(x => x.Value == rawEnumSet.OtherTextHandle))
            {
                OtherTextOption = rawEnumSet.OtherTextHandle;
            }

            // The 26-letter scan is skipped entirely when no item has any membership bit set.
            if (rawOptions.Any(x => x.SubSetMembership > 0))
            {
                for (var subsetChar = 0; subsetChar < _SubsetMasks.Length; subsetChar++)
                {
                    var subsetMask = _SubsetMasks[subsetChar];
                    // An item with SubSetMembership 5 (bits 0 and 2) joins subsets 'A' and 'C'.
                    // The query is deferred and runs again on each enumeration.
                    var participatingHandles =
                        rawOptions
                            .Where(x => (x.SubSetMembership & subsetMask) > 0)
                            .Select(x => x.Handle);
                    if (participatingHandles.Any())
                    {
                        // Only letters that have at least one member get an entry, so GetSubset
                        // returns null for empty letters.
                        var subsetId = (char)('A' + (subsetChar));
                        _Subsets.Add(subsetId, new KEnumSubset(dictionary, enumSetID, subsetId,
                            participatingHandles.Select(x => (int)x)));
                    }
                }
            }

        }

        public int EnumSetID { get; private set; }


        public int? OtherTextOption { get; private set; }

        public IEnumerable<IEnumOptionDefinition> EnumSetOptions {
            get { return _EnumSetOptions; }
        }

        /// <summary>
        /// Protects the dictionary against invalid values: returns whether
        /// the value parses to one of the options of this enum-set.
        /// </summary>
        public bool IsValidOption(string value)
        {
            var result = false;
            int option;
            // Text that is not numeric, or that falls outside the int range, fails TryParse and
            // yields false. For example, "3" is valid only when an option has Value 3.
            if (int.TryParse(value, out option))
            {
                result = EnumSetOptions.Any(x => x.Value == option);
            }
            return result;
        }

        public IEnumerable<IEnumSubsetDefinition> Subsets
        {
            get { return _Subsets.Values; }
        }

        public IEnumSubsetDefinition GetSubset(char subsetID)
        {
            IEnumSubsetDefinition output = null;
            // An unknown letter returns null rather than throwing.
            return _Subsets.TryGetValue(subsetID, out output)
                ? output : null;
        }



        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay
        {
            get
            {
                return string.Format("Enum {0}", EnumSetID);
            }
        }

    }



    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    internal class KEnumSubset : KDictionaryItem, IEnumSubsetDefinition
    {
        private IEnumSetDefinition _EnumSet;
        private readonly int _EnumSetID;
        private readonly HashSet<int> _ParticipatingHandles;

        internal KEnumSubset(KDictionary dictionary, int enumSetID, char subsetID,
            IEnumerable<int> participatingHandles)
            : base(dictionary)
        {
            if (participatingHandles == null)
            {
                throw new ArgumentNullException();
            }
            // The accepted range matches the letters that KEnumSet generates, from 'A' to 'Z'.
            if (enumSetID <= 0 || subsetID < 'A' || subsetID > 'Z')
            {
                throw new ArgumentException();
            }
            _EnumSetID = enumSetID;
            SubSetID = subsetID;
            _ParticipatingHandles = new HashSet<int>(participatingHandles);
        }


        public IEnumSetDefinition EnumSet
        {
            get
            {
                // The set is looked up on first access and then cached. If GetEnumSet returns
                // null, the lookup is tried again on the next access.
                if (_EnumSet == null)
                {
                    _EnumSet = Dictionary.GetEnumSet(_EnumSetID);
                }
                return _EnumSet;
            }
        }

        public char SubSetID { get; private set; }

        public IEnumerable<IEnumOptionDefinition> Options
        {
            get
            {
                // The loop walks the owning set's options, not the stored handles. The result
                // therefore follows set order, and a handle with no matching option is left out.
                foreach (var option in EnumSet.EnumSetOptions)
                {
                    if (_ParticipatingHandles.Contains(option.Value))
                    {
                        yield return option;
                    }
                }
            }
        }



        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay
        {
            get
            {
                return string.Format("Enum {0} Subset {1}", this._EnumSetID, this.SubSetID);
            }
        }

    }
}
