using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Extensions;

using IKeywordDef = BRINEMEX.Infrastructure.Keywords.IKeywordDefinition;
using TaxTypeEnum = BRINEMEX.Infrastructure.Enums.TaxTypeEnum;
using TaxYear = BRINEMEX.Infrastructure.TaxYear;

namespace BRINEMEX.Keywords.KLinq
{
    public class KDictionary : KObject, Infrastructure.Keywords.IKeywordDictionary, Infrastructure.ITaxContext
    {
        protected char[] _SuperSubset;
        private Internals.KWDICT_raw[] m_kws;

        private IDictionary<Int32, IKeywordDef> _KeywordsByID;
        private IDictionary<String, IKeywordDef> _KeywordsByName;

        protected const UInt32 MaskBitNumber = 17;

        protected Byte[] _SuperJur;
        private ILookup<byte, Infrastructure.Enums.TaxJurisdiction> _JurisdictionSets;

        /// <summary>
        /// These are the jurisdictions returned when a keyword names no jurisdiction set.
        /// </summary>
        private static readonly Infrastructure.Enums.TaxJurisdiction[] _DefaultJurisdictions = new[]
        {
            (Infrastructure.Enums.TaxJurisdiction)2, // Federal - keyword_NTNL
            (Infrastructure.Enums.TaxJurisdiction)1, // State - keyword_STATn
            (Infrastructure.Enums.TaxJurisdiction)3, // State - keyword_STAT
            (Infrastructure.Enums.TaxJurisdiction)4 // local - keyword_LCLn
        };

        private Int32 _YearMask;
        protected readonly IList<Infrastructure.Keywords.IKeywordDefinition> _AllKeywords = new List<IKeywordDef>();
        protected readonly IList<Infrastructure.Keywords.IKeywordDictionarySection> _Sections = new List<Infrastructure.Keywords.IKeywordDictionarySection>();
        private readonly IList<Infrastructure.Keywords.IGroupDefinition> _AllGroups = new List<Infrastructure.Keywords.IGroupDefinition>();
        private readonly IList<KSubGroup> _SubGroups = new List<KSubGroup>();
        private readonly IList<BRINEMEX.Infrastructure.Keywords.IEnumSetDefinition> _AllEnumSets = new List<BRINEMEX.Infrastructure.Keywords.IEnumSetDefinition>();

        protected const Int32 MaxKeywordLen = 18; /* 16 characters in name; 17th character is zero; 18th is an LF/CR depending on OS */
        protected const Int32 KEYLEN = 18;
        protected const Int32 SUBGROUP_MEM = 0;

        public static readonly decimal DefaultHighLimit = 9999999999.99M;
        public static readonly decimal DefaultLowLimit = -9999999999.99M;

        private volatile Boolean _IsLoaded;
        private readonly Object _LoadLock = new Object();
        private Infrastructure.ITaxContext _TaxContext = new TaxContext();

        /// <summary>
        /// The copy shares the group and keyword lists with the source and does not duplicate them.
        /// The other lookups and caches start empty.
        /// </summary>
        protected KDictionary(KDictionary other)
        {
            if (other == null) { throw new ArgumentNullException(); }
            this.Context = other.Context;
            this._AllGroups = other._AllGroups;
            this._AllKeywords = other._AllKeywords;
        }

        #region Loading
        private KDictionary(String path)
        {
            this.Context = TaxContext.FromPath(path);
            this._Load(path);
        }

        /// <summary>
        /// Load the keyword dictionary matching the supplied context (tax mode, tax year, and language). Ignores <see cref="Infrastructure.ITaxContext.IsAmending"/>
        /// </summary>
        /// <param name="context">The tax mode, tax year, and language to use</param>
        /// <remarks>The caller will get a different instance for each call. If your application can make use of a shared instance, the supported way to access the instance is via <see cref="GlobalKeywords"/>.</remarks>
        /// <returns>A keyword dictionary initialized to the supplied context (tax mode, tax year, language)</returns>
        /// <exception cref="System.IO.FileNotFoundException">If the current directory does not contain a dictionary that matches the attributes of the supplied context</exception>
        public static KDictionary Load(Infrastructure.ITaxContext context)
        {
            if (context == null) { throw new ArgumentNullException(); }
            return Load(context.TaxMode, context.Year, context.Language, null);
        }

        /// <summary>
        /// Load the keyword dictionary matching the supplied context (tax mode, tax year, language, and optional path).
        /// </summary>
        /// <param name="taxMode"></param>
        /// <param name="taxYear"></param>
        /// <param name="language"></param>
        /// <param name="initialPath">The directory in which to look for the matching dictionary; defaults to the current directory.</param>
        /// <remarks>The keyword module (.dll) ignores <see cref="Infrastructure.TaxYear.Instance"/> when loading dictionaries.</remarks>
        /// <returns>A keyword dictionary initialized to the supplied context (tax mode, tax year, language, and path)</returns>
        /// <exception cref="System.IO.FileNotFoundException">If the supplied directory does not contain a dictionary matching the tax mode, year, and language</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">If the supplied directory does not exist</exception>
        public static KDictionary Load(Infrastructure.Enums.TaxTypeEnum taxMode, Infrastructure.TaxYear taxYear, Infrastructure.Enums.LanguageEnum language, String initialPath)
        {
            return Load(TaxContext.BuildPath(taxMode, taxYear, language, initialPath));
        }

        /// <summary>
        /// Load the keyword dictionary from the specified file path
        /// </summary>
        /// <param name="path">The path to the dictionary's system data file. See remarks.</param>
        /// <remarks>Unlike the overloaded forms of this method, this form does not accept a language parameter; however, it does support an optional year parameter. If no
        /// year/language suffix is provided, no such validation is performed; otherwise, the supplied year/language suffix must match the underlying dictionary.
        /// Similarly, the keyword module (.dll) ignores <see cref="Infrastructure.TaxYear.Instance"/> when loading dictionaries.
        /// </remarks>
        /// <exception cref="System.IO.DirectoryNotFoundException">If the supplied directory does not exist</exception>
        public static KDictionary Load(String path)
        {
            return new KDictionary(path);
        }

        /// <summary>
        /// Gets the tax context (mode, tax year, language) from the supplied path, based on the dictionary's file structure.
        /// </summary>
        /// <param name="path">A full path to a keyword dictionary system data file. E.g., "C:\Program Files (x86)\TaxApp\CurrentYear\dt0w1_undef.dtf"</param>
        /// <returns>If successful, an <see cref="Infrastructure.ITaxContext"/> instance corresponding to the supplied path; otherwise, null.</returns>
        public static Infrastructure.ITaxContext GetContextFromPath(String path)
        {
            Infrastructure.ITaxContext context = null;

            // The year group takes any number of digits and the dot matches any character. The
            // FromPath regex is stricter, so a name can pass here and still be rejected by Load.
            var m = System.Text.RegularExpressions.Regex.Match(System.IO.Path.GetFileName(path), @"^dt(\d+)w1_(\d+).dt([eEfF])$");

            if (m.Success)
            {
                var taxModeText = m.Groups[1].Value;
                var taxYearText = m.Groups[2].Value;
                var languageSuffix = m.Groups[3].Value;

                TaxTypeEnum taxmode;
                TaxYear taxYear = default(TaxYear);
                // Returns null instead of throwing when the mode or year does not parse.
                if (taxModeText != null && taxYearText != null && Enum.TryParse<TaxTypeEnum>(taxModeText, true, out taxmode) && TaxYear.TryParse(taxYearText, out taxYear))
                {
                    var language = Char.ToLowerInvariant(languageSuffix[0]) == 'f'
                      ? BRINEMEX.Infrastructure.Enums.LanguageEnum.French
                      : BRINEMEX.Infrastructure.Enums.LanguageEnum.English;

                    context = Infrastructure.TaxContext.Create(taxmode, (Int16)taxYear, language);
                }
            }

            return context;
        }
        #endregion

        #region IKeywordDictionary implementations
        /// <remarks>For performance, prefer this form over the other overload of GetGroup.</remarks>
        /// <see cref="GetGroupByHeaderId(Int32)"/>
        public Infrastructure.Keywords.IGroupDefinition GetGroup(Int32 groupId)
        {
            // SingleOrDefault throws if two groups share an ID. Groups are built from distinct
            // IDs, which avoids that.
            return this._AllGroups.SingleOrDefault(x => x.GroupID == groupId);
        }

        /// <inheritdoc />
        public Infrastructure.Keywords.IKeywordDefinition GetKeyword(Int32 id)
        {
            Infrastructure.Keywords.IKeywordDefinition result;

            if (id > 0 && this.KeywordsByID.TryGetValue(id, out result))
            {
                return result;
            }

            return null;
        }

        /// <inheritdoc />
        public Infrastructure.Keywords.IEnumSetDefinition GetEnumSet(Int32 id)
        {
            Infrastructure.Keywords.IEnumSetDefinition result = null;
            if (id > 0)
            {
                result = this.GetEnumSetByID(id);
            }
            return result;
        }

        /// <remarks>
        /// Unless and until there is strong evidence to the contrary (e.g., benchmark test showing performance improvement),
        /// Properties should not be used to return IEnumerable collections. This inconsistency exists for backwards compatibility and should not be used as an example.
        /// </remarks>
        public virtual IEnumerable<Infrastructure.Keywords.IKeywordDefinition> Keywords
        {
            get { return this._AllKeywords; }
        }

        /// <inheritdoc />
        public Infrastructure.Enums.TaxJurisdiction GetJurisdiction(Int32 enumValue)
        {
            return KLinqTaxJurisdiction.TaxJurisdictionFromEnum(this, enumValue);
        }

        /// <inheritdoc/>
        public Int32 FromJurisdiction(Infrastructure.Enums.TaxJurisdiction jur)
        {
            return KLinqTaxJurisdiction.EnumFromTaxJurisdiction(this, jur);
        }

        public IEnumerable<Infrastructure.Keywords.IKeywordDictionarySection> Sections { get { return this._Sections; } }

        public Char[] SuperSubset { get { return this._SuperSubset; } }
        #endregion

        #region IKeywordDictionary and derivatives
        /// <summary>
        /// Get's the keyword with the specified name
        /// </summary>
        /// <param name="name">The case-insensitive name of the keyword to retrieve.</param>
        /// <remarks>For performance, prefer the overloaded version that accepts a line number as the parameter.</remarks>
        /// <returns>If name is found, the matching keyword definition; otherwise, null.</returns>
        public IKeywordDef GetKeyword(String name)
        {
            Infrastructure.Keywords.IKeywordDefinition result;

            if (!String.IsNullOrWhiteSpace(name) && this.KeywordsByName.TryGetValue(name, out result)) { return result; }
            return null;
        }

        protected IDictionary<Int32, IKeywordDef> KeywordsByID
        {
            get
            {
                if (this._KeywordsByID == null)
                {
                    // Built on first use, after which the dictionary is fixed. Keywords added
                    // later are not indexed, and duplicate IDs or names make ToDictionary throw.
                    this._KeywordsByID = this.Keywords.ToDictionary(x => x.KeywordID);
                }
                return this._KeywordsByID;
            }
        }

        protected IDictionary<String, IKeywordDef> KeywordsByName
        {
            get
            {
                if (this._KeywordsByName == null)
                {
                    // Name lookups ignore case under the invariant culture.
                    this._KeywordsByName = this.Keywords.ToDictionary(x => x.Name, StringComparer.InvariantCultureIgnoreCase);
                }
                return this._KeywordsByName;
            }
        }

        /// <summary>
        /// Retrieves the specified shell term using its header ID
        /// </summary>
        /// <param name="headerId">The keyword ID corresponding to the Grp_Hdr keywords</param>
        /// <returns>The matching shell term</returns>
        public Infrastructure.Keywords.IGroupDefinition GetGroupByHeaderId(Int32 headerId)
        {
            if (headerId > 0)
            {
                return this._AllGroups
                  .Select(x => new { x, header = x.GroupHeader })
                  .Where(c => c.header != null && c.header.KeywordID == headerId)
                  .Select(c => c.x).SingleOrDefault();
            }
            return null;
        }

        public virtual IEnumerable<Infrastructure.Keywords.IGroupDefinition> Groups
        {
            get
            {
                return this._AllGroups;
            }
        }

        public KSubGroup GetSubGroup(Int32 branchId)
        {
            if (branchId > 0)
            {
                return this._SubGroups
                  .Select(x => new { x, branch = x.BranchKeyword })
                  .Where(c => c.branch != null && c.branch.KeywordID == branchId)
                  .Select(c => c.x).SingleOrDefault();
            }

            return null;
        }


        public IEnumerable<KSubGroup> GetSubGroups(Int32 groupId)
        {
            return this._SubGroups.Select(x => new { x, id = x.GroupID })
                .Where(c => c.id == groupId)
                .Select(c => c.x);
        }

        /// <summary>
        /// Get the IEnumSetDefinition matching the enumSet. Returns null if the specified enumSet is not defined, or if the group is a raw enumSet (i.e., not a normal enumSet)
        /// </summary>
        /// <param name="enumSetID">An EnumSet ID</param>
        /// <returns>The EnumSetData corresponding to the value of the EnumSetID</returns>
        public Infrastructure.Keywords.IEnumSetDefinition GetEnumSetByID(Int32 enumSetID)
        {
            return GetEnumSetByID(enumSetID, null, null, null);
        }

        protected Infrastructure.Keywords.IEnumSetDefinition GetEnumSetByID(Int32 enumSetID, IEnumerable<Internals.enumSet_raw> enumSetRaws, IEnumerable<Internals.enumItemStruct_raw> enumItemRaws, Func<Internals.enumItemStruct_raw, String> textFinder)
        {
            Infrastructure.Keywords.IEnumSetDefinition result = null;
            if (enumSetID > 0)
            {
                result = this._AllEnumSets.FirstOrDefault(x => x.EnumSetID == enumSetID);
                if (result == null && enumSetRaws != null)
                {
                    // The raw set is taken by position, so enumSetID is also the index into
                    // enumSetRaws. If the index is past the end, a default struct comes back with
                    // ItemCount 0, and no set is created or cached.
                    var enumSet = enumSetRaws.ElementAtOrDefault(enumSetID);

                    if (enumSet.ItemCount > 0)
                    {
                        // An ItemCount above 10000 marks a set to be built as KHEnumSet, and the
                        // real count is the remainder. For example, 10025 gives a KHEnumSet of 25
                        // items and 25 gives a KEnumSet of 25 items. A count of exactly 10000
                        // gives a KEnumSet with 0 items.
                        var isHuge = enumSet.ItemCount > 10000;
                        var itemCount = enumSet.ItemCount % 10000;
                        var items = enumItemRaws.Skip(enumSet.ItemStartIdx).Take(itemCount);
                        if (isHuge)
                        {
                            result = new KHEnumSet(this, enumSet, enumSetID, items, textFinder);
                        }
                        else
                        {
                            result = new KEnumSet(this, enumSet, enumSetID, items, textFinder);
                        }
                        // Each built set is cached here, so a later call with the same ID returns
                        // it without the raw lists. The public overload passes no raw lists, so it
                        // only finds sets already cached during the load.
                        this._AllEnumSets.Add(result);
                    }
                }
            }
            return result;
        }

        public virtual IEnumerable<Infrastructure.Keywords.IEnumSetDefinition> EnumSets
        {
            get
            {
                return this._AllEnumSets;
            }
        }

        /// <summary>
        /// Converts the integer representation of a jurisdiction mask into a string representation, loosely approximating the manner in which one might view the
        /// constituent bits of a binary representation of an integer.
        /// </summary>
        /// <param name="singleJurMask">The jurisdiction mask to convert into a string</param>
        /// <returns>A string, beginning with a J, where each successive character in the string represents a bit of the source data, partitioned by where the
        /// string may be split appropriately.</returns>
        public static String StringJurMask(Int32 singleJurMask)
        {
            var result = "J";
            var div = 1;
            for (var j = 0; j < KDictionary.MaskBitNumber; j++)
            {
                // Bit j of the mask becomes character j + 1 of the string, so the lowest bit comes
                // first. For example, a mask of 5 gives "J10100000000000000", which is J followed
                // by 17 digits.
                var mask = div << j;
                if ((singleJurMask & mask) > 0)
                {
                    result += "1";
                }
                else
                {
                    result += "0";
                }
            }
            return result;
        }

        internal IEnumerable<Infrastructure.Enums.TaxJurisdiction> GetJurisdictionSet(Byte? jurisdictionSet)
        {
            // An unset or zero set number, or a dictionary with no loaded sets, falls back to the
            // default list in federal, state and local order.
            if (_JurisdictionSets != null && jurisdictionSet.HasValue && jurisdictionSet.Value > 0)
            {
                return _JurisdictionSets[jurisdictionSet.Value];
            }
            return _DefaultJurisdictions;
        }
        #endregion

        #region Keyword File Parsing
        protected void _Load(String path)
        {
            // Threadsafe lazy init (double-checked locking):
            if (!this._IsLoaded)
            {
                lock (this._LoadLock)
                {
                    if (!this._IsLoaded)
                    {
                        using (var sysFile = new Internals.CSysFile(path))
                        {
                            this._ReadKeywordSection(sysFile);
                        }
                        this._IsLoaded = true;
                    }
                }
            }
        }

        private void InitYearMask(Internals.CSysFile.KwSectHeader kwSectionHeader)
        {
            var cSYFirstYear = kwSectionHeader.TxvrStartYear;
            // Two-digit start years below 90 are read as 20xx, and values from 90 to 100 as 19xx.
            // Values above 100 are taken as full years.
            if (cSYFirstYear < 90)
            {
                cSYFirstYear += 2000;
            }
            else if (cSYFirstYear <= 100)
            {
                cSYFirstYear += 1900;
            }

            // The offset is clamped to 0..7, so the mask is a single bit from 0x80 down to 0x01.
            // For example, a start year of 20 becomes 2020, tax year 2023 gives offset 3, and the
            // mask is 0x10. Years before the start all map to 0x80, and years 7 or more after it
            // all map to 0x01.
            var offset = (Int16)this.Year - cSYFirstYear;
            offset = Math.Max(Math.Min(offset, 7), 0);
            this._YearMask = 0x80 >> offset;
        }

        private void _ReadKeywordSection(Internals.CSysFile sysFile)
        {
            if (sysFile == null) { throw new ArgumentNullException(); }

            try
            {
                sysFile.MoveToSection(CSysFileSections.KW_SECTION);
                var kwSectionHeader = sysFile.ReadStructure<Internals.CSysFile.KwSectHeader>();
                this.InitYearMask(kwSectionHeader);

                this.m_kws = new Internals.KWDICT_raw[kwSectionHeader.nLines];
                for (var kw = 0; kw < kwSectionHeader.nLines; kw++)
                {
                    this.m_kws[kw] = sysFile.ReadStructure<Internals.KWDICT_raw>();
                }
                // Skips one 2-byte value per keyword record. This lands on the one-byte count of
                // limit entries.
                sysFile.Position += (2 * kwSectionHeader.nLines);

                var giLimitCount_b = sysFile.ReadBytes(1);

                // The byte holds the highest limit index, not the count, so count + 1 entries are
                // read. Index 0 is never applied, because the keyword loop requires lim > 0.
                var kwLimits = new Internals.valulim[giLimitCount_b[0] + 1];
                for (var val = 0; val < giLimitCount_b[0] + 1; val++)
                {
                    var limbuff = sysFile.ReadBytes(System.Runtime.InteropServices.Marshal.SizeOf(kwLimits[val]));
                    kwLimits[val] = sysFile.MarshalTheBytes<Internals.valulim>(limbuff);
                }
                var gnSuperSubsetSize = sysFile.ReadShort();
                var ifSuper_pu = sysFile.ReadBytes(gnSuperSubsetSize);

                this._SuperSubset = new Char[gnSuperSubsetSize];
                // Only 'A'..'P' and raw 0 or 1 bytes are turned into characters. Any other byte
                // stays as '\0', and enmItemGrpHdrDependence then treats that entry as
                // "participates".
                for (var i = 0; i < gnSuperSubsetSize; i++)
                {
                    if (ifSuper_pu[i] >= 'A' && ifSuper_pu[i] <= 'P')
                    {
                        this._SuperSubset[i] = Convert.ToChar(ifSuper_pu[i]);
                    }
                    if (ifSuper_pu[i] == 0)
                    {
                        this._SuperSubset[i] = '0';
                    }
                    if (ifSuper_pu[i] == 1)
                    {
                        this._SuperSubset[i] = '1';
                    }
                }

                var gnSuperJurisdictionSize = sysFile.ReadShort();
                this._SuperJur = sysFile.ReadBytes(gnSuperJurisdictionSize);

                // Skip 2-byte "nb_question" variables
                sysFile.Position += (2 * kwSectionHeader.nLines);

                var idBytes = sysFile.ReadBytes(kwSectionHeader.nLines * 19);

                // Each record in the id block is a fixed 19 characters with trailing NULs trimmed,
                // so ids[n] is the name for keyword record n. The block holds nLines records, so
                // ids and m_kws share one index.
                var ids = Binary.BinaryHelper.LegacyVREncoding.GetString(idBytes).SplitFixedLength(19).Select(x => x.TrimEnd('\0')).ToArray();

                // grp_dom_i
                var tempBuffer = sysFile.ReadBytes(2);
                // The count is little-endian and is built from two bytes by hand.
                int sected_subgrp = tempBuffer[0] | tempBuffer[1] << 8;
                var subGroupDomains = new Internals.SubGroupDomainItem[sected_subgrp];
                for (int grp_idx = 0; grp_idx < sected_subgrp; grp_idx++)
                {
                    subGroupDomains[grp_idx] = sysFile.ReadStructure<Internals.SubGroupDomainItem>();
                }

                // Q_died1
                tempBuffer = sysFile.ReadBytes(2);
                int nsecteddom = tempBuffer[0] | tempBuffer[1] << 8;
                // These entries are read only to move past them. Their contents are not kept.
                sysFile.ReadBytes(2 * nsecteddom);

                List<Internals.enumSet_raw> enumSets = new List<Internals.enumSet_raw>();
                List<Internals.enumItemStruct_raw> enumItems = new List<Internals.enumItemStruct_raw>();

                // A second reader over the same file is used, so jumping to the enum and item
                // sections does not disturb sysFile. Later steps in this method reposition sysFile
                // explicitly.
                using (var s = new Internals.CSysFile(sysFile))
                {
                    s.MoveToSection(CSysFileSections.ENM_SET_SECTION);

                    var nSecCount = s.ReadUShort();
                    var nTextCount = s.ReadUShort();
                    s.ReadUInt(); //Size

                    for (var i = 0; i < nSecCount; i++)
                    {
                        enumSets.Add(s.ReadStructure<Internals.enumSet_raw>());
                    }

                    s.MoveToSection(CSysFileSections.ENM_ITEM_SECTION);

                    for (var j = 0; j < nTextCount; j++)
                    {
                        enumItems.Add(s.ReadStructure<Internals.enumItemStruct_raw>());
                    }
                    s.ReadUShort();
                }

                // Create the groups
                foreach (var groupId in this.m_kws.Select(x => _GetGroupId(x)).Where(x => x != 0).OrderedDistinct())
                {
                    Infrastructure.Keywords.IGroupDefinition grp = new KGroup(this, groupId);
                    this._AllGroups.Add(grp);
                }

                // Create the subgroups using internal data (not yet in the dictionary, so we can't use GetKeyword)

                foreach (var subGroup in subGroupDomains)
                {
                    // SubGroupKwIs and BranchKwIs are raw record indices. The keyword objects do
                    // not exist yet at this point, so these look up m_kws directly instead of
                    // calling GetKeyword.
                    var parentGroup = this.GetGroup(_GetGroupId(this.m_kws[subGroup.SubGroupKwIs]));
                    if (parentGroup != null)
                    {
                        var subGroupObj = KSubGroup.Create(this, parentGroup, this.m_kws[subGroup.BranchKwIs].data_id);
                        this._SubGroups.Add(subGroupObj);
                    }
                }

                using (var secSup = new Internals.CSysFile(sysFile))
                {
                    Func<Internals.enumItemStruct_raw, String> TextFinder = x =>
                    {
                        // Text entries are stored on 16-byte boundaries within the text section.
                        // StringLen includes a terminator, so one byte less is read.
                        secSup.Position = sysFile.Header.SectionOffset[CSysFileSections.ENM_TEXT_SECTION] + x.TextIdx * CSysFileSections.ENM_TEXTINDEXFACTOR;
                        var bytes = secSup.ReadBytes(x.StringLen - 1);
                        return Binary.BinaryHelper.LegacyVREncoding.GetString(bytes);
                    };

                    // Record 0 is skipped, so _AllKeywords[k] holds the keyword from record k + 1.
                    // The summary loop below relies on this one-off shift when it reads
                    // _AllKeywords[i - 1].
                    for (var kw_idx = 1; kw_idx < kwSectionHeader.nLines; kw_idx++)
                    {
                        var newKW = new KKeyword(this, this.m_kws[kw_idx], ids[kw_idx]);
                        var id = this.m_kws[kw_idx].list;

                        // The bounds check against enumSets.Count stops an out-of-range list index
                        // from ever reaching the by-position lookup.
                        if (id > 0 && id < enumSets.Count)
                        {
                            newKW.EnumSet = this.GetEnumSetByID(id, enumSets, enumItems, TextFinder);
                        }

                        if (this.m_kws[kw_idx].lim > 0 && this.m_kws[kw_idx].lim < kwLimits.Length)
                        {
                            newKW.MaxChars = kwLimits[this.m_kws[kw_idx].lim].maxchar;
                            newKW.MaxOccurs = kwLimits[this.m_kws[kw_idx].lim].maxentry;
                            newKW.LowLimit = Convert.ToDecimal(kwLimits[this.m_kws[kw_idx].lim].lolim);
                            newKW.HighLimit = Convert.ToDecimal(kwLimits[this.m_kws[kw_idx].lim].hilim);
                        }
                        this._AllKeywords.Add(newKW);
                    }
                }

                this._ReadSections(sysFile);

                sysFile.MoveToSection(CSysFileSections.KW_1LINE_HELPIDX_SECT);
                // The table holds one 4-byte summary offset for each record, record 0 included.
                // That is why entry i sits at byte i * 4, for example byte 12 for record 3.
                var offsetData = sysFile.ReadBytes(this.m_kws.Length * 4);
                for (var i = 1; i < this.m_kws.Length; i++)
                {
                    var offset = BitConverter.ToInt32(offsetData, i * 4);
                    // MoveToSection's return value is used as the section's base offset, and the
                    // per-keyword offset is added to it.
                    sysFile.Position = sysFile.MoveToSection(CSysFileSections.KW_1LINE_HELP_SECT) + offset;

                    // The shift set up by the keyword loop means record i maps to _AllKeywords[i -
                    // 1]. The cast only works while every entry in _AllKeywords is a KKeyword.
                    var keyword = this._AllKeywords[i - 1] as KKeyword;
                    keyword.Summary = sysFile.ReadString();

                    // Manual index entries are fixed-size records indexed by keyword record
                    // number, starting with record 0.
                    var idxPosition = i * System.Runtime.InteropServices.Marshal.SizeOf<Internals.ManualIdx_raw>();
                    sysFile.Position = sysFile.MoveToSection(CSysFileSections.KW_MANUAL_INDEX_SECTION) + idxPosition;
                    var manualIndex = sysFile.ReadStructure<Internals.ManualIdx_raw>();

                    // A TextLength of 0 means the keyword has no manual text, and Manual is left
                    // unset.
                    if (manualIndex.TextLength > 0)
                    {
                        sysFile.Position = sysFile.MoveToSection(CSysFileSections.KW_MANUAL_TEXT_SECTION) + manualIndex.FileOffset;
                        keyword.Manual = sysFile.ReadFixedString(manualIndex.TextLength);
                    }
                }
            }
            catch (Exception)
            {
                if (System.Diagnostics.Debugger.IsAttached) { System.Diagnostics.Debugger.Break(); }
                throw;
            }
        }

        public bool enmItemGrpHdrDependence(UInt32 SubSetParticipation, Int32 GrpHdrEnm, Int32 dictIndex)
        {
            return enmItemGrpHdrDependence(SubSetParticipation, GrpHdrEnm, this.m_kws[dictIndex]);
        }

        private bool enmItemGrpHdrDependence(UInt32 SubSetParticipation, Int32 GrpHdrEnm, Internals.KWDICT_raw kw)
        {
            var ret = 1u;

            if (GrpHdrEnm > 0 && kw.GrpEnum > 0)
            {
                // The super-subset table is indexed by the keyword's group enum plus the header
                // enum, less one. An entry of 'A'..'P' selects a bit of SubSetParticipation. '1'
                // or '0' gives a fixed result, and any other entry counts as "participates".
                var index = this._SuperSubset[kw.GrpEnum + GrpHdrEnm - 1];
                if (index >= 'A' && index <= 'P')
                {
                    Convert.ToByte(index);

                    uint bitmask = 1;
                    // The shift uses the character code itself, and C# uses only its low 5 bits as
                    // the shift count. For example, 'A' (65) shifts by 1, and 'P' (80) shifts by
                    // 16.
                    bitmask <<= index;

                    ret = SubSetParticipation & bitmask;
                }
                else
                {
                    if (index == '1')
                    {
                        return true;
                    }
                    else if (index == '0')
                    {
                        return false;
                    }
                }
            }

            if (ret == 0)
            {
                return false;
            }

            return true;
        }

        private void _ReadSections(Internals.CSysFile sysFile)
        {
            if (sysFile != null)
            {
                try
                {
                    sysFile.MoveToSection(CSysFileSections.MAN_SECTIONIDX_SECTION);

                    var numSections = sysFile.ReadShort();
                    var numKeywords = sysFile.ReadShort();

                    Internals.KeyIndex_raw[] data = new Internals.KeyIndex_raw[numSections];

                    for (var i = 0; i < numSections; i++)
                    {
                        data[i] = sysFile.ReadStructure<Internals.KeyIndex_raw>();
                    }

                    // Section entries are processed starting from index 1. Each section's keyword
                    // range runs up to the next entry's Key, and the last one runs up to
                    // numKeywords. An entry whose range is empty or inverted is skipped.
                    int nextKeyword = numSections;
                    for (var i = 1; i < numSections; i++)
                    {
                        if ((i + 1) < numSections)
                        {
                            nextKeyword = data[i + 1].Key;
                        }
                        else
                        {
                            nextKeyword = numKeywords;
                        }

                        if (data[i].Key < nextKeyword)
                        {
                            sysFile.Position = sysFile.Header.SectionOffset[CSysFileSections.MAN_SECTIONDATA_SECTION] + data[i].FileOffset;

                            var sectionIDText = sysFile.ReadString();
                            var sectionNameText = sysFile.ReadString();

                            if (Int32.TryParse(sectionIDText, out var sectionID))
                            {
                                // Key is 1-based, so Key - 1 gives the start index into the
                                // keyword list. The count is the distance to the next section's
                                // start.
                                this._Sections.Add(new KSection(this, sectionID, sectionNameText, data[i].Key - 1, nextKeyword - data[i].Key));
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private static short _GetGroupId(Internals.KWDICT_raw rawKw)
        {
            short curValue = 0;
            curValue = rawKw.group;
            // When the direct group field is zero, the group ID is taken from the bits above the
            // low 6 bits of nCompulsorynSparegroup.
            if (curValue == 0)
            {
                curValue = (short)(rawKw.nCompulsorynSparegroup >> 6);
            }

            return curValue;
        }
        #endregion

        #region Tax Context implementation
        /// <summary>
        /// Gets the tax mode (e.g., basic, corporate, 
        /// fiduciary) of the dictionary.
        /// </summary>
        /// <value>The <see cref="TaxTypeEnum"/> Tax mode 
        /// of the dictionary.</value>
        public TaxTypeEnum TaxMode { get { return this._TaxContext.TaxMode; } }

        /// <summary>
        /// Gets the <see cref="TaxYear"/> tax year of the 
        /// dictionary.
        /// </summary>
        /// <value>The <see cref="TaxYear"/> tax year of the 
        /// dictionary.</value>
        public TaxYear Year { get { return this._TaxContext.Year; } }

        /// <summary>
        /// Gets the <see cref="BRINEMEX.Infrastructure.Enums.LanguageEnum"/> language of the
        /// dictionary.
        /// </summary>
        /// <value>The <see cref="BRINEMEX.Infrastructure.Enums.LanguageEnum"/> language (English or French) of
        /// the dictionary.</value>
        public BRINEMEX.Infrastructure.Enums.LanguageEnum Language { get { return this._TaxContext.Language; } }

        /// <summary>
        /// Gets the keyword dictionary's tax context, comprising the <see cref="TaxTypeEnum">tax mode</see>, <see cref="TaxYear">tax year</see>, and <see cref="BRINEMEX.Infrastructure.Enums.LanguageEnum">language</see>.
        /// </summary>
        protected Infrastructure.ITaxContext Context
        {
            get { return this._TaxContext; }
            private set
            {
                // Null is ignored, so the previous context (initially an empty TaxContext) is
                // kept.
                if (value != null)
                {
                    this._TaxContext = value;
                }
            }
        }

        private class TaxContext : Infrastructure.ITaxContext
        {
            private const String _SysFileFormat = @"dt{0}w1_{1:00}.dt{2}";
            /// <summary>
            /// The mode is a single digit and the year is exactly two digits. Any other shape
            /// throws ArgumentException.
            /// </summary>
            private static readonly System.Text.RegularExpressions.Regex _SysFileRegex = new System.Text.RegularExpressions.Regex(@"^DT(\d)W1_(\d\d).DT([E|F])$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            public static TaxContext Create(BRINEMEX.Infrastructure.Enums.TaxTypeEnum taxMode, TaxYear taxYear, BRINEMEX.Infrastructure.Enums.LanguageEnum language)
            {
                return new TaxContext { TaxMode = taxMode, Year = taxYear, Language = language };
            }

            public static String BuildPath(BRINEMEX.Infrastructure.Enums.TaxTypeEnum taxMode, TaxYear taxYear, BRINEMEX.Infrastructure.Enums.LanguageEnum language, String initialPath = null)
            {
                var context = new TaxContext { TaxMode = taxMode, Year = taxYear, Language = language };
                return System.IO.Path.Combine(initialPath ?? Environment.CurrentDirectory, context.ToDictionaryFileName());
            }

            public static TaxContext FromPath(String path)
            {
                if (String.IsNullOrWhiteSpace(path)) { throw new ArgumentNullException(); }
                var match = _SysFileRegex.Match(System.IO.Path.GetFileName(path));

                if (!match.Success) { throw new ArgumentException(path); }

                BRINEMEX.Infrastructure.Enums.TaxTypeEnum taxMode;

                if (!Enum.TryParse<BRINEMEX.Infrastructure.Enums.TaxTypeEnum>(match.Groups[1].Value, out taxMode)) { throw new ArgumentException(path); }

                var taxYear = TaxYear.Parse(match.Groups[2].Value);

                var language = BRINEMEX.Infrastructure.Enums.LanguageEnum.English;
                var langSuffix = match.Groups[3].Value;
                if (!String.IsNullOrWhiteSpace(langSuffix))
                {
                    if (langSuffix.ToUpperInvariant()[0] == BRINEMEX.Infrastructure.Enums.LanguageEnum.French.ToString().ToUpperInvariant()[0])
                    {
                        language = BRINEMEX.Infrastructure.Enums.LanguageEnum.French;
                    }
                }

                return new TaxContext { TaxMode = taxMode, Year = taxYear, Language = language };
            }

            internal String ToDictionaryFileName()
            {
                // Only the last two digits of the year are used, zero-padded, for example 2007
                // becomes "07". The language is its first letter, upper case (the enum's name may
                // be "en" or "English"), which matches the E/F suffix the regex accepts.
                return String.Format(_SysFileFormat, (Int32)this.TaxMode, (Int16)this.Year % 100, Char.ToUpperInvariant(this.Language.ToString()[0]));
            }

            public TaxTypeEnum TaxMode { get; private set; }

            public TaxYear Year { get; private set; }

            public BRINEMEX.Infrastructure.Enums.LanguageEnum Language { get; private set; }
        }
        #endregion
    }
}
