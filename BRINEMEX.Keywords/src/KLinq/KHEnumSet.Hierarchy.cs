/*
 * Builds a hierarchical enum set. Raw items flagged as headings open nested sections, and every
 * other item becomes an option of the current section. KHEnumSet walks the raw items in order
 * while tracking a current section. For each heading, _FindParent uses the heading's AccelCol
 * indent to choose the section it attaches to. Options are also gathered into one flat array for
 * EnumSetOptions and IsValidOption. Subsets and the other-text option are derived the same way as
 * in the flat enum set. The IHEnumSetSection members forward to a root section that has no heading
 * and indent 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.KLinq.Internals;

namespace BRINEMEX.Keywords.KLinq
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class KHEnumSetSection : KDictionaryItem, IHEnumSetSection
    {

        /// <summary>
        /// Only the child-section constructor overwrites this value, so the root keeps an empty
        /// heading.
        /// </summary>
        public String Heading { get; private set; } = string.Empty;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<IEnumOptionDefinition> _Options = new List<IEnumOptionDefinition>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<IHEnumSetSection> _SubSections = new List<IHEnumSetSection>();


        /// <summary>
        /// This is the root-section constructor: no parent, empty heading and IndentLevel 0.
        /// </summary>
        internal KHEnumSetSection(IKeywordDictionary dictionary) : base(dictionary)
        {
        }

        internal KHEnumSetSection(KHEnumSetSection parent, enumItemStruct_raw rawOption,
            Func<enumItemStruct_raw, string> textFinder)
            : base(parent.Dictionary)
        {
            ParentSection = parent;
            // A child section takes its heading text from textFinder and its indent from the
            // heading item's AccelCol.
            Heading = textFinder(rawOption);
            IndentLevel = rawOption.AccelCol;
        }

        public int IndentLevel { get; private set; }

        public IEnumerable<IEnumOptionDefinition> Options
        {
            get { return _Options; }
        }

        public IEnumerable<IHEnumSetSection> SubSections
        {
            get { return _SubSections; }
        }

        internal KHEnumSetSection ParentSection { get; private set; }

        internal void AddOption(IEnumOptionDefinition option)
        {
            // A null option is silently ignored.
            if (option != null)
            {
                _Options.Add(option);
            }
        }

        internal IHEnumSetSection AddSubSection(IHEnumSetSection section)
        {
            _SubSections.Add(section);
            return section;
        }



        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _DebuggerDisplay
        {
            get
            {
                var stringBuilder = new StringBuilder();
                // The root, at indent 0, shows only counts, such as ", 3 options". A level-2
                // section might show Heading2 'Colors', 4 options.
                if (IndentLevel > 0)
                {
                    stringBuilder.AppendFormat("Heading{0}", IndentLevel);
                    if (!string.IsNullOrEmpty(Heading))
                    {
                        stringBuilder.AppendFormat(" '{0}'", Heading);
                    }
                }
                if (Options.Any())
                {
                    stringBuilder.AppendFormat(", {0} options", Options.Count());
                }
                if (SubSections.Any())
                {
                    stringBuilder.AppendFormat(", {0} sections", SubSections.Count());
                }

                return stringBuilder.ToString();
            }
        }

    }

    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class KHEnumSet : KDictionaryItem, IEnumSetDefinition, IHEnumSetSection
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IEnumOptionDefinition[] _EnumSetOptions;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly KHEnumSetSection _RootSection;

        internal KHEnumSet(IKeywordDictionary dictionary,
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

            var optionList = new List<KEnumOption>();

            _RootSection = new KHEnumSetSection(dictionary);

            var currentSection = _RootSection;

            foreach (var item in rawOptions)
            {
                // A heading is an item with a zero handle and bit 0x02 set in bFlags. Every other
                // item takes the else branch, where KEnumOption throws ArgumentException for a
                // zero handle.
                if (item.Handle == 0 && (item.bFlags & 0x02) == 2)
                {
                   
                    //  We have a hierarchy change!
                    currentSection = _FindParent(currentSection, item.AccelCol);

                    // At this point currentSection has already been replaced by the parent that
                    // _FindParent chose for the heading's indent.
                    var newSection = new KHEnumSetSection(currentSection, item,  textFinder);
                    currentSection.AddSubSection(newSection);
                    // The new section becomes current, so the options that follow land in it until
                    // the next heading.
                    currentSection = newSection;
                }
                else
                {
                    var option = new KEnumOption(dictionary as KDictionary, item , textFinder);
                    // Each option is recorded twice: in the flat list used by EnumSetOptions, and
                    // in its section for the tree view.
                    optionList.Add(option);
                    currentSection.AddOption(option);
                }
            }

            _EnumSetOptions = optionList.ToArray();

            if (rawEnumSet.OtherTextHandle > 0
                 && _EnumSetOptions.Any(x => x.Value == rawEnumSet.OtherTextHandle))
            {
                // OtherTextOption stays null unless the handle is positive and matches the Value
                // of some flat option.
                OtherTextOption = rawEnumSet.OtherTextHandle;
            }

            // Subsets are decoded as in KEnumSet: bit i of SubSetMembership puts the item's handle
            // into the subset for letter 'A' + i.
            if (rawOptions.Any(x => x.SubSetMembership > 0))
            {
                for (var subsetChar = 0; subsetChar < _SubsetMasks.Length; subsetChar++)
                {
                    var subsetMask = _SubsetMasks[subsetChar];
                    var participatingHandles =
                        rawOptions
                            .Where(x => (x.SubSetMembership & subsetMask) > 0)
                            .Select(x => x.Handle);
                    if (participatingHandles.Any())
                    {
                        var subsetId = (char)('A' + (subsetChar));
                        _Subsets.Add(subsetId, new KEnumSubset(dictionary as KDictionary, enumSetID, subsetId,
                            participatingHandles.Select(x => (int)x)));
                    }
                }
            }

        }


       
        /// <summary>
        /// Chooses the section that a heading at indentLevel attaches to. An equal indent returns
        /// the current section's parent, making the heading a sibling. An indent one deeper returns
        /// the current section, making it a child. A shallower indent climbs recursively. For
        /// example, with the current section at indent 2 and a heading at indent 1, the method
        /// recurses to the level-1 parent, where the difference of 0 returns that section's parent.
        /// A jump of two or more levels deeper throws NotImplementedException.
        /// </summary>
        private static KHEnumSetSection _FindParent(KHEnumSetSection current, int indentLevel)
        {
            if (current == null)
            {
                throw new ArgumentNullException();
            }
            var levelDifference = indentLevel - current.IndentLevel;
            if (levelDifference == 0)
            {
                return current.ParentSection;
            }
            if (levelDifference == 1)
            {
                return current;
            }
            if (levelDifference < 0)
            {
                return _FindParent(current.ParentSection, indentLevel);
            }
            throw new NotImplementedException();
        }


        public int EnumSetID { get; private set; }

        public IEnumerable<IEnumOptionDefinition> EnumSetOptions
        {
            // Returns an empty sequence instead of null if the array is unset.
            get { return _EnumSetOptions ?? Enumerable.Empty<IEnumOptionDefinition>(); }
        }



        public int? OtherTextOption { get; private set; }

        /// <summary>
        /// Protects the dictionary against invalid values: returns whether
        /// the value parses to one of the options of this enum-set.
        /// </summary>
        public bool IsValidOption(string value)
        {
            var result = false;
            int option;
            // Only flat options can match, because section headings are never added to
            // _EnumSetOptions.
            if (int.TryParse(value, out option))
            {
                result = EnumSetOptions.Any(x => x.Value == option);
            }
            return result;
        }



        #region Subsets
        /// <summary>
        /// These are the same masks as in KEnumSet, from 1 &lt;&lt; 0 for 'A' up to 1 &lt;&lt; 25
        /// for 'Z'.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly static int[] _SubsetMasks =
                "ABCDEFGHIJKLMNOPQRSTUVWXYZ"
                    .ToCharArray().Select(x => 1 << (x - 'A')).ToArray();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IDictionary<char, IEnumSubsetDefinition> _Subsets
            = new Dictionary<char, IEnumSubsetDefinition>();

        public IEnumerable<IEnumSubsetDefinition> Subsets
        {
            get { return _Subsets.Values; }
        }

        public IEnumSubsetDefinition GetSubset(char subsetID)
        {
            IEnumSubsetDefinition output = null;
            // Returns null for any letter that has no members.
            return _Subsets.TryGetValue(subsetID, out output)
                ? output : null;
        }
        #endregion

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay
        {
            get
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendFormat("HEnum {0}", EnumSetID);
                // The root's text is appended directly. A set with 5 options and 2 sections gives
                // "HEnum 7, 5 options, 2 sections", and an empty set gives just "HEnum 7".
                stringBuilder.Append(_RootSection._DebuggerDisplay);

                return stringBuilder.ToString();
            }
        }


        #region IHEnumSetSection Interface
        /// <summary>
        /// The set itself acts as the root section, so Heading is empty and IndentLevel is 0 at the
        /// top of the tree.
        /// </summary>
        public string Heading
        {
            get { return _RootSection.Heading; }
        }
        
        public int IndentLevel
        {
            get { return _RootSection.IndentLevel; }
        }

        public IEnumerable<IEnumOptionDefinition> Options
        {
            // This returns only the options that come before the first heading. EnumSetOptions
            // holds every option from all sections.
            get { return _RootSection.Options ; }
        }

        public IEnumerable<IHEnumSetSection> SubSections
        {
            get { return _RootSection.SubSections; }
        }
        #endregion
    }
}
