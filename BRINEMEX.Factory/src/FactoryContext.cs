/*
 * Tracks a cursor into a live structure tree while a BRINEMEX file is built. OpenGroup and
 * CloseGroup push and pop entries on two parallel stacks: one holds identifiers, the other holds
 * the structure items they resolve to, starting from the root. The context also carries keywords,
 * resources, language and page name, and it collects enum texts.
 */
namespace BRINEMEX.Factory
{
    using System.Collections.Generic;
    using System.Linq;

    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Infrastructure.Keywords;

    /// <summary>
    /// Provides context for building and manipulating a BRINEMEX file.
    /// </summary>
    public class FactoryContext : IFactoryContext
    {
        private readonly List<Identifier> path = new List<Identifier>();
        /// <summary>
        /// Starts with the root, so it holds one more entry than path; entry i+1 is the item for
        /// path[i].
        /// </summary>
        private readonly List<IStructureItem> data = new List<IStructureItem>();
        private readonly Dictionary<int, Dictionary<ushort, Dictionary<LanguageEnum, string>>> kwEnums = new Dictionary<int, Dictionary<ushort, Dictionary<LanguageEnum, string>>>();

        public FactoryContext(IGlobalKeywordDictionary vr, IStructureLive root)
        {
            Structure = root;
            data.Add(root);
            VR = vr;
            Resources = new Dictionary<string, IResourceItem>();

            Language = LanguageEnum.English_US;

            PageName = null;
        }

        public IStructureLive Structure { get; set; }

        public IGlobalKeywordDictionary VR { get; private set; }

        public IDictionary<string, IResourceItem> Resources { get; private set; }

        public LanguageEnum Language { get; set; }

        public Identifier Current
        {
            get
            {
                return path.LastOrDefault();
            }
        }

        public IStructureItem CurrentGroup
        {
            get
            {
                return data.LastOrDefault();
            }
        }

        public void OpenGroup(Identifier id)
        {
            if (id == null)
            {
                return;
            }

            path.Add(id);
            // Pushes the child whose ID matches under IDT.CompareParts. If the parent is null or
            // no child matches, it pushes null, which keeps both stacks the same length and makes
            // groups nested under an unknown group resolve to null too.
            data.Add(data.Last() == null ? null : data.Last().Children.FirstOrDefault(q => IDT.CompareParts(q.ID, id)));
        }

        public void CloseGroup(Identifier id)
        {
            if (id == null)
            {
                return;
            }

            // The id is only checked for null, and the last entries are popped whatever it names.
            path.Remove(path.Last());
            data.Remove(data.Last());
        }

        /// <summary>
        /// The name of the currently open page or tabbed page.
        /// </summary>
        public string PageName { get; set; }

        #region Enums

        /// <summary>
        /// Storage for keyword enums, first by keyword, second by value, and third by language.
        /// </summary>
        public IDictionary<int, Dictionary<ushort, Dictionary<LanguageEnum, string>>> EnumCollections
        {
            // Returns the live dictionary, so edits made through it change AddEnum's storage.
            get { return kwEnums; }
        }

        /// <summary>
        /// Adds a language-enum entry.
        /// </summary>
        public void AddEnum(int keywordID, ushort value, string text, LanguageEnum lang)
        {
            if (keywordID == 0)
            {
                return;
            }

            if (!kwEnums.ContainsKey(keywordID))
            {
                kwEnums.Add(keywordID, new Dictionary<ushort, Dictionary<LanguageEnum, string>>());
            }

            if (!kwEnums[keywordID].ContainsKey(value))
            {
                kwEnums[keywordID].Add(value, new Dictionary<LanguageEnum, string>());
            }

            // Keeps the first text for a given keyword, value and language. AddEnum(5, 1, "On",
            // English_US) followed by AddEnum(5, 1, "Ein", English_US) leaves "On".
            if (kwEnums[keywordID][value].ContainsKey(lang))
            {
                return;
            }

            kwEnums[keywordID][value].Add(lang, text);
        }

        #endregion
    }
}
