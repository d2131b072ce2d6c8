/*
 * Reads one group of binary records into a tree of child items, starting either from a group
 * header record or from a page record with ID 9990. Read dispatches on the current record, and
 * ReadComposite first collects all records of one page into a list. That list is reframed as a
 * header, keywords and a sentinel, then handed to Read through an in-memory reader. The instance
 * Read consumes the shared reader up to the matching sentinel. Along the way it adds keyword and
 * sub-group children and repairs misplaced branches and sub-groups. The group header is resolved
 * lazily from the children after reading, or synthesised when absent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
    /// <summary>
    /// Group node built from records. Type and GroupID come either from the header record or from a
    /// group definition, depending on which constructor ran.
    /// </summary>
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    internal class BinaryGroupData : BinaryBaseReader, IGroupData
    {
        /// <summary>
        /// Null when the header-record constructor finds no header definition, in which case
        /// GroupHeader returns null.
        /// </summary>
        private readonly Lazy<IKeywordData> _GroupHeader;
        /// <summary>
        /// Matches a leading G&lt;digits&gt;E&lt;digits&gt;. For example, "G12E4" gives group 12
        /// and enum 4.
        /// </summary>
        private const string _GroupPageRegex = @"^G(\d+)E(\d+)";
        /// <summary>
        /// Matches a leading S&lt;digits&gt;E&lt;digits&gt; with up to two optional
        /// "-&lt;digits&gt;" suffixes. For "S120E3-1", group 1 is "120" and group 2 is "3".
        /// </summary>
        private const string _SubGroupPageRegex = @"^S(\d+)E(\d+)(-\d+)?(-\d+)?";
        private readonly Char _Type = 'G';

        /// <summary>
        /// Requires the reader to sit on the group header record. Field1 must parse as an Int16, or
        /// Int16.Parse throws.
        /// </summary>
        protected BinaryGroupData(IBinaryRecordReader reader) : base(reader)
        {
            if (Reader.Current == null)
            {
                throw new InvalidOperationException();
            }

            _Type = BinaryHelper.KeywordToType(Reader.Current.ID);
            GroupID = Int16.Parse(Reader.Current.Field1);            

            var groupDefinition = reader.KeywordDictionary.GetGroup(GroupID);
            if (groupDefinition != null && groupDefinition.GroupHeader != null)
            {
                // Evaluated on first GroupHeader access, so it sees whatever children Read has
                // added by then. The header is taken from a child with the definition's keyword
                // ID, or else a default is created. The default's instance is set to
                // Children.Count() + 1, and its delegate yields the highest child instance + 1.
                _GroupHeader = new Lazy<IKeywordData>(() =>
                {
                    var groupHeader = Children.OfType<IKeywordData>().FirstOrDefault(x => x.KeywordID == groupDefinition.GroupHeader.KeywordID);
                    if (groupHeader == null)
                    {
                        groupHeader = BinaryDefaultKeywordData.Create(groupDefinition.GroupHeader, () => Children.Select(x => x.Instance).Max().Value + 1);
                        (groupHeader as IInstantiableTaxDataItem).Instance = (Children.Count() + 1);
                    }
                    return groupHeader;
                });
            }
        }

        /// <summary>
        /// Used for page records, where no header record exists. The definition supplies Type and
        /// GroupID, and enumValue seeds the default header keyword when no child carries it.
        /// </summary>
        protected BinaryGroupData(IGroupDefinition groupDefinition, int? enumValue, IBinaryRecordReader reader) : base(reader)
        {
            _Type = groupDefinition.GroupType;
            GroupID = groupDefinition.GroupID;

            _GroupHeader = new Lazy<IKeywordData>(() =>
            {
                var groupHeader = Children.OfType<IKeywordData>().FirstOrDefault(x => x.KeywordID == groupDefinition.GroupHeader.KeywordID);
                if (groupHeader == null)
                {
                    groupHeader = BinaryDefaultKeywordData.Create(groupDefinition.GroupHeader, enumValue, () => Children.Select(x => x.Instance).Max().Value + 1);
                    (groupHeader as IInstantiableTaxDataItem).Instance = (Children.Count() + 1);
                }
                return groupHeader;
            });
        }
        
        /// <summary>
        /// Returns null for any current record other than ID 9990 or the group header. For 9990,
        /// the first number of the sub-group pattern is looked up as a keyword ID. That keyword's
        /// group is then read with the second number as its enum value.
        /// </summary>
        internal static ITaxDataItem Read(IBinaryRecordReader reader)
        {
            ITaxDataItem result = null;
            switch (reader.Current.ID)
            {
                case 9990:
                    var match = Regex.Match(reader.Current.Field1, _SubGroupPageRegex);
                    int groupID;
                    if (match.Success && Int32.TryParse(match.Groups[1].Value, out groupID))
                    {
                        var keyword = reader.KeywordDictionary.GetKeyword(groupID);
                        if (keyword != null)
                        {
                            var group = keyword.Group;
                            if (group != null)
                            {
                                var enumValue = match.Groups[2].Value.ConvertToInteger();
                                result = (new BinaryGroupData(group, enumValue, reader)).Read();
                            }
                        }
                    }
                    break;
                case ReservedKeywordID.GROUP_HEADER:
                    result = (new BinaryGroupData(reader)).Read();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Collects the records following a 9990 page record until a page record of a different
        /// collection or instance appears, or a group sentinel is consumed. It then rebuilds them
        /// as a framed group and reads that through an in-memory reader. Collection comes from
        /// Field2 and instance from OtherText.
        /// </summary>
        internal static ITaxDataItem ReadComposite(IBinaryRecordReader reader)
        {
            ITaxDataItem result = null;
            if (reader != null && reader.Current.ID == 9990)
            {
                int? currentPageCollection = reader.Current.Field2.ConvertToInteger();
                int? currentPageInstance = reader.Current.OtherText.ConvertToInteger();

                // The starting page record is kept so it can be re-inserted just before the
                // sentinel of the rebuilt group.
                var currentPage = reader.Current;

                var records = new List<IBinaryRecord>();

                int? nextPageCollection = currentPageCollection;
                int? nextPageInstance = currentPageInstance;

                int? groupID = null;
                int? matchingKeywordID = null;
                int? nextPageID = null;

                // Records are peeked before being consumed. Inside this do-while, continue jumps
                // to the loop condition, so MoveToNextRecord still runs unless an earlier term
                // fails. A page record from another page stops the loop while it is still only
                // peeked.
                do
                {
                    var record = reader.Peek();
                    if (record == null)
                    {
                        // A null peek skips straight to the condition, where MoveToNextRecord
                        // decides whether the loop goes on.
                        continue;
                    }

                    switch (record.ID)
                    {
                        case 9990:
                            nextPageCollection = record.Field2.ConvertToInteger();
                            nextPageInstance = record.OtherText.ConvertToInteger();
                            // Page records are never added to the list; they only update the page
                            // numbers used by IsSame. This branch handles a G page followed by an
                            // S page on the same page. There, the group ID, its header keyword ID
                            // and the enum number are taken from the G page's text.
                            if (reader.Current.ID == 9990 && reader.Current.Field1[0] == 'G' && record.Field1[0] == 'S' && IsSame(currentPageCollection, currentPageInstance, nextPageCollection, nextPageInstance))
                            {
                                var match = Regex.Match(reader.Current.Field1, _GroupPageRegex);
                                int gid;
                                if (match.Success && Int32.TryParse(match.Groups[1].Value, out gid))
                                {
                                    var groupDefinition = reader.KeywordDictionary.GetGroup(gid);
                                    if (groupDefinition != null)
                                    {
                                        groupID = gid;
                                        matchingKeywordID = groupDefinition.GroupHeader.KeywordID;
                                        int enumID;
                                        if (!Int32.TryParse(match.Groups[2].Value, out enumID))
                                        {
                                            continue;
                                        }
                                        nextPageID = enumID;
                                        continue;
                                    }
                                }
                            }
                            continue;
                        // Keyword 12002 on the same page, when no group is known yet, supplies the
                        // group, the header keyword ID and the enum number from Field1. The record
                        // itself is dropped and later re-created at index 1 with only Field1.
                        case 12002:
                            if (!groupID.HasValue && IsSame(currentPageCollection, currentPageInstance, nextPageCollection, nextPageInstance))
                            {
                                groupID = reader.KeywordDictionary.GetKeyword(record.ID).Group.GroupID;
                                matchingKeywordID = record.ID;
                                nextPageID = record.Field1.ConvertToInteger();
                            }
                            continue;
                        // The sentinel is consumed here, and int.MinValue makes the loop condition
                        // fail on its first term, so the reader is not advanced again.
                        case ReservedKeywordID.GROUP_SENTINEL:
                            records.Add(record);
                            reader.MoveToNextRecord();
                            nextPageCollection = int.MinValue;
                            nextPageInstance = int.MinValue;
                            continue;
                    }

                    records.Add(record);

                } while (nextPageCollection != int.MinValue && IsSame(currentPageCollection, currentPageInstance, nextPageCollection, nextPageInstance) && reader.MoveToNextRecord());

                // Only when a header keyword was identified is the list wrapped with a header, a
                // sentinel and a header keyword at index 1. The wrapping makes Count at least 2,
                // so Skip(1).First() cannot run out. For example, [k1, k2] becomes [GROUP_HEADER
                // gid, hdrKw, k1, k2, page, GROUP_SENTINEL].
                if (records.Count > 0)
                {
                    if (matchingKeywordID.HasValue)
                    {
                        if (records.First().ID != ReservedKeywordID.GROUP_HEADER)
                        {
                            records.Insert(0, new BinaryRecord(ReservedKeywordID.GROUP_HEADER, groupID.Value.ToString(), null, null, null));
                        }
                        if (records.Last().ID != ReservedKeywordID.GROUP_SENTINEL)
                        {
                            records.Add(new BinaryRecord(ReservedKeywordID.GROUP_SENTINEL, null, null, null, null));
                        }
                        if (records.Skip(1).First().ID != matchingKeywordID.Value)
                        {
                            records.Insert(1, new BinaryRecord(matchingKeywordID.Value, nextPageID?.ToString(), null, null, null));
                        }
                    }

                    // Without a sentinel the page record goes last. Read then returns null unless
                    // the first record is a group header or a page record.
                    var trailerIndex = records.FindIndex(x => x.ID == ReservedKeywordID.GROUP_SENTINEL);
                    if (trailerIndex >= 0)
                    {
                        records.Insert(trailerIndex, currentPage);
                    }
                    else {
                        records.Add(currentPage);
                    }
                }
                var r = new MemoryBinaryRecordReader(reader.KeywordDictionary, records);
                if (r.MoveToNextRecord())
                {
                    result = BinaryGroupData.Read(r);
                }
            }
            return result;
        }

        /// <summary>
        /// Compares by instance when the current page has one, otherwise by collection; with
        /// neither, every page counts as the same.
        /// </summary>
        private static bool IsSame(int? pageCollection, int? pageInstance, int? nextPageCollection, int? nextPageInstance)
        {
            // For example, instances 2 and 2 give true. With no instances, collections 5 and 7
            // give false.
            if (pageInstance.HasValue)
            {
                if (nextPageInstance.HasValue)
                {
                    return (pageInstance == nextPageInstance);
                }
                return false;
            }
            else if (pageCollection.HasValue)
            {
                if (nextPageCollection.HasValue)
                {
                    return (pageCollection == nextPageCollection);
                }
                return false;
            }
            return true;
        }

        public override Char Type { get { return _Type; } }

        public int GroupID { get; private set; }

        public virtual IKeywordData GroupHeader
        {
            get
            {
                return _GroupHeader != null ? _GroupHeader.Value : null;
            }
        }

        /// <summary>
        /// Advances the shared reader until the group's sentinel or a record that cannot belong to
        /// this group. Returns this in every case. On an early return the reader is left on the
        /// offending record.
        /// </summary>
        public override ITaxDataItem Read()
        {
            if (Reader != null)
            {
                var group = Reader.KeywordDictionary.GetGroup(GroupID);
                while (Reader.MoveToNextRecord())
                {
                    switch (Reader.Current.ID)
                    {
                        // A second group header means this group was never closed. Reading stops
                        // and the new header stays current for the caller.
                        case ReservedKeywordID.GROUP_HEADER:
                            _TraceError(String.Format("Unexpected record '{0}' in unclosed G{1}", Reader.Current, GroupID));
                            return this;

                        case ReservedKeywordID.GROUP_SENTINEL:
                            return this;

                        // The break here leaves only the switch, so a page record of a sub-group
                        // belonging to this group is skipped and reading continues. Any other page
                        // record that is not directly followed by the sentinel ends the group.
                        case 9990:
                            // A page record directly before the sentinel is kept as an ordinary
                            // keyword child.
                            if (Reader.Peek()?.ID == ReservedKeywordID.GROUP_SENTINEL)
                            {
                                AddItem(BinaryKeywordData.Read(Reader));
                            }
                            else
                            {
                                var match = Regex.Match(Reader.Current.Field1, _SubGroupPageRegex);
                                int groupID;
                                if (match.Success && Int32.TryParse(match.Groups[1].Value, out groupID))
                                {
                                    var keyword = Reader.KeywordDictionary.GetKeyword(groupID);
                                    if (keyword != null)
                                    {
                                        var keywordGroup = keyword.Group;
                                        if (keywordGroup != null && keywordGroup.GroupID == GroupID)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            return this;
                        // A sub-group should follow its branch keyword. If the last child is not a
                        // branch for any sub-group of this group, the first matching branch
                        // keyword is pulled out of the sub-group. That keyword is added before a
                        // copy of the sub-group, with its branch set to it.
                        case ReservedKeywordID.SUB_GROUP_HEADER:
                            var found = false;
                            var subGroupData = BinarySubGroupData.Read(Reader);

                            if (subGroupData is ISubGroupData && group != null)
                            {
                                var subGroups = group.Items
                                    .OfType<ISubGroupDefinition>()
                                    .Where(d => d.BranchKeyword != null)
                                    .ToLookup(d => d.BranchKeyword.KeywordID);
                                var previousKeyword = Children.LastOrDefault() as IKeywordData;
                                // A missing group definition or an existing branch before the
                                // sub-group skips the repair. The sub-group is then added as read.
                                if (previousKeyword == null || !subGroups[previousKeyword.KeywordID].Any())
                                {
                                    var builder = TaxDataBuilder.S.Copy((ISubGroupData)subGroupData);

                                    var branchKeyword = builder.ExtractChildFirstOrDefault<IKeywordData>(k =>
                                        subGroups[k.KeywordID].Any()
                                        );

                                    if (branchKeyword != null)
                                    {
                                        builder.BranchKeyword = branchKeyword;

                                        _TraceWarning(string.Format("Flipped branch and subgroup S{0}", ((ISubGroupData)subGroupData).GroupID));
                                        AddItem(branchKeyword);
                                        AddItem(builder);
                                        found = true;
                                    }
                                    else
                                    {
                                        _TraceError(string.Format("Branch for S{0} is found neither as previous kw nor within subgroup", ((ISubGroupData)subGroupData).GroupID));
                                    }
                                }
                            }
                            if (found == false)
                            {
                                AddItem(subGroupData);
                            }
                            break;
                        // A stray sub-group sentinel is reported and skipped without ending the
                        // group.
                        case ReservedKeywordID.SUB_GROUP_SENTINEL:
                            _TraceError(String.Format("Unexpected record '{0}' in unclosed G{1} - Skipping", Reader.Current, GroupID));
                            // ignore errors
                            break;
                        default:
                            // Invalid IDs and jurisdiction keywords end the group.
                            if (!BinaryKeywordData.IsValidKeywordID(Reader.Current.ID) || BinaryAltJData.IsAltJ(Reader.Current.ID))
                            {
                                _TraceError(String.Format("Unexpected keyword record '{0}' in unclosed G{1}", Reader.Current, GroupID));
                                return this;
                            }
                            else if (group != null && group.Keywords.Any(k => k.KeywordID == Reader.Current.ID))
                            {
                                AddItem(BinaryKeywordData.Read(Reader));
                            }
                            else
                            {
                                // A keyword of one of this group's sub-groups that appears without
                                // its sub-group header is repaired. A branch record with Field1
                                // "0" is added if the last child is not that branch. The sub-group
                                // is then read from a synthetic sub-group header chained in front
                                // of the live reader.
                                var kw = Reader.KeywordDictionary.GetKeyword(Reader.Current.ID);
                                var sg = group?.Items.OfType<ISubGroupDefinition>().FirstOrDefault(s =>
                                    s.GroupID == (kw?.Group?.GroupID ?? 0)
                                );
                                if (sg != null && sg.BranchKeyword?.KeywordID != null)
                                {
                                    _TraceWarning(string.Format("Unexpected keyword record '{0}' in G{1}, was expected in S{2}", Reader.Current.ID, GroupID, sg.GroupID));

                                    var branch = (Children.LastOrDefault() as IKeywordData)?.KeywordID;
                                    if (branch != sg.BranchKeyword.KeywordID)
                                    {
                                        _TraceWarning(string.Format("Adding missing branch for S{0}", sg.GroupID));
                                        var mr = new MemoryBinaryRecordReader(Reader.KeywordDictionary, new[]{
                                            BinaryRecordFactory.BuildRecord(sg.BranchKeyword.KeywordID,"0", null, null,null)});
                                        mr.MoveToNextRecord();
                                        AddItem(BinaryKeywordData.Read(mr));
                                    }

                                    var rr = new CompositeBinaryRecordReader(
                                        new MemoryBinaryRecordReader(Reader.KeywordDictionary, new[] {
                                            BinaryRecordFactory.CreateSubGroupHeaderKeyword(sg.GroupID) }),
                                        Reader);
                                    _TraceWarning(string.Format("Building S{0}", sg.GroupID));
                                    rr.MoveToNextRecord();
                                    AddItem(BinarySubGroupData.Read(rr));
                                    // If the sub-group read stopped on the group sentinel, this
                                    // group is complete as well.
                                    if (rr.Current?.ID == ReservedKeywordID.GROUP_SENTINEL)
                                    {
                                        return this;
                                    }
                                    else {
                                        break;
                                    }

                                }
                                // Keywords that belong neither to this group nor to a branched
                                // sub-group of it end the group.
                                _TraceError(String.Format("Unexpected keyword record '{0}' in unclosed G{1}", Reader.Current.ID, GroupID));
                                return this;
                            }
                            break;
                    }
                }
            }
            return this;
        }

        protected override string _DebuggerDisplay
        {
            get
            {
                return $"{Type}{GroupID}, {base._DebuggerDisplay}";
            }
        }

        /// <summary>
        /// Calls are compiled away unless TRACE is defined. Each call creates a fresh source named
        /// "BRINEMEX.IO" and uses the managed thread ID as the event ID.
        /// </summary>
        [Conditional("TRACE")]
        private static void _TraceError(string message)
        {
            System.Diagnostics.TraceSource traceSource = new System.Diagnostics.TraceSource("BRINEMEX.IO");
            traceSource.TraceEvent(TraceEventType.Error, Thread.CurrentThread.ManagedThreadId, message);
        }

        [Conditional("TRACE")]
        private static void _TraceWarning(string message)
        {
            System.Diagnostics.TraceSource traceSource = new System.Diagnostics.TraceSource("BRINEMEX.IO");
            traceSource.TraceEvent(TraceEventType.Warning, Thread.CurrentThread.ManagedThreadId, message);
        }

        /// <summary>
        /// Always null for groups read here.
        /// </summary>
        public int? EnumID => null;
    }
}
