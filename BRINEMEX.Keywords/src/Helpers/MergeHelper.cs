/*
 * Combines two tax data trees into one tree shaped by a keyword dictionary. Merge builds a root
 * MergedTaxDataItem holding one merged node per dictionary keyword and group, then pushes each
 * input through it. Nested children are routed with dynamic dispatch to the Merge overload that
 * matches their runtime interface: group, keyword, alternate-jurisdiction or plain item.
 * Non-repeatable keywords end up with the field values of the last matching input. Definitions
 * with MaxOccurs above 1 grow a linked chain of instances, one per matching input. Reading
 * Children flattens those chains and skips nodes without data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Helpers
{
    public static class MergeHelper
    {
        /// <summary>
        /// Returns EmptyTaxDataItem.Empty when the dictionary is null or when neither input filled
        /// any keyword or alternate value; otherwise it returns the merged root. data1 goes in
        /// first, so its Type and Instance stick, while data2's values replace data1's for
        /// non-repeatable keywords. A null input is skipped.
        /// </summary>
        public static ITaxDataItem Merge(IKeywordDictionary dictionary, ITaxDataItem data1, ITaxDataItem data2)
        {
            ITaxDataItem result = EmptyTaxDataItem.Empty;
            if (dictionary != null)
            {
                var merged = new MergedTaxDataItem(dictionary);
                merged.Merge(data1);
                merged.Merge(data2);

                // HasData is true only if some keyword field or alternate value was filled, so
                // matching groups with all-empty keywords still give the empty result.
                if (merged.HasData)
                {
                    result = merged;
                }
            }
            return result;
        }

        /// <summary>
        /// Base node of the merged tree, and also the root that holds the dictionary's top-level
        /// keywords and groups. Subclasses fill in and route data through the Merge overloads.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        internal class MergedTaxDataItem : ITaxDataItem
        {
            /// <summary>
            /// The setter writes only while no value is stored, so the first assignment wins and
            /// later merges cannot change it. Before any write, reading gives 'X'.
            /// </summary>
            public char Type { get { return (_Type.HasValue) ? _Type.Value : 'X'; } protected set { if (_Type == null) _Type = value; } } private char? _Type;
            /// <summary>
            /// Same write-once rule as Type; assigning null leaves the slot open for a later
            /// non-null value.
            /// </summary>
            public int? Instance { get { return _Instance; } protected set { if (_Instance == null) _Instance = value; } } private int? _Instance;

            /// <summary>
            /// Flattens the tree for readers. A repeatable child contributes every instance in its
            /// chain that has data. Any other child appears only if its HasData is true, so
            /// untouched definitions stay hidden.
            /// </summary>
            public IEnumerable<ITaxDataItem> Children
            {
                get
                {
                    foreach (ITaxDataItem child in _Children)
                    {
                        var repeatable = child as IRepeatableMergedItem;
                        if (repeatable != null)
                        {
                            foreach (ITaxDataItem instance in repeatable.Instances)
                            {
                                yield return instance;
                            }
                        }
                        else
                        {
                            var merged = child as MergedTaxDataItem;
                            if (merged != null && merged.HasData)
                            {
                                yield return merged;
                            }
                        }
                    }
                    yield break;
                }
            }
            /// <summary>
            /// Holds the definition-shaped nodes built by the constructors; keyword nodes also
            /// append MergedAltJData entries here during merging.
            /// </summary>
            protected readonly IList<MergedTaxDataItem> _Children = new List<MergedTaxDataItem>();

            protected MergedTaxDataItem() { }
            /// <summary>
            /// Seeds the root with one node per dictionary keyword and then one per group, so
            /// incoming data can only land on something the dictionary defines.
            /// </summary>
            protected internal MergedTaxDataItem(IKeywordDictionary dictionary)
            {
                if (dictionary == null) throw new ArgumentNullException();
                foreach (IKeywordDefinition def in dictionary.Keywords) _Children.Add(MergedKeywordData.Create(def));
                foreach (IGroupDefinition def in dictionary.Groups) _Children.Add(MergedGroupData.Create(def));
            }

            /// <summary>
            /// Merges the specified item, based on type.
            /// </summary>
            /// <param name="item">The item to merge.</param>
            internal virtual void Merge(ITaxDataItem item)
            {
                if (item != null)
                {
                    // For the root, the first non-null input fixes Type and Instance because of
                    // the write-once setters.
                    this.Type = item.Type;
                    this.Instance = item.Instance;

                    foreach (ITaxDataItem child in item.Children)
                    {
                        // The dynamic cast picks the overload by the child's runtime type. A child
                        // that is not a group, keyword or alternate item falls back to this
                        // overload, and its own children are merged into this node.
                        this.Merge((dynamic)child);
                    }
                }
            }
            /// <summary>
            /// Merges the specified group information.
            /// </summary>
            /// <param name="data">The group data to merge.</param>
            internal virtual void Merge(IGroupData data)
            {
                // A group with no children is dropped silently. One that no defined group accepts
                // is only reported through Trace.
                if (data != null && data.Children.Any())
                {
                    // The first group whose CanMerge accepts the data takes it, so definition
                    // order decides ties.
                    var group = _Children.OfType<MergedGroupData>().FirstOrDefault(x => x.CanMerge(data));
                    if (group != null)
                    {
                        group.Merge(data);
                    }
                    else { Trace.WriteLine(string.Format("LOST GROUP {0} DURING MERGE", data.GroupID)); }
                }
            }
            /// <summary>
            /// Merges the specified keyword information.
            /// </summary>
            /// <param name="data">The keyword to merge.</param>
            internal virtual void Merge(IKeywordData data)
            {
                if (data != null)
                {
                    // Matching here is by KeywordID alone; any enum validation happens inside the
                    // keyword node's own Merge.
                    var keyword = _Children.OfType<MergedKeywordData>().FirstOrDefault(x => x.KeywordID == data.KeywordID);
                    if (keyword != null)
                    {
                        keyword.Merge(data);
                    }
                    else { Trace.WriteLine(string.Format("LOST KEYWORD {0} DURING MERGE", data.KeywordID)); }
                }
            }
            /// <summary>
            /// Alternate-jurisdiction data arriving at a non-keyword node is ignored; only
            /// MergedKeywordData overrides this.
            /// </summary>
            internal virtual void Merge(IAltJData data)
            {
            }

            /// <summary>
            /// Recursive: a node has data when any child has. Keyword and alternate nodes end the
            /// recursion with field-based overrides.
            /// </summary>
            internal virtual bool HasData { get { return _Children.OfType<MergedTaxDataItem>().Any(x => x.HasData); } }

            protected virtual string _DebuggerDisplay { get { return string.Format("I{0}, Count = {1}", this.Instance, this.Children.Count()); } }

            /// <summary>
            /// Stateless comparers shared by all merged nodes.
            /// </summary>
            protected readonly static IGroupComparer _GroupComparer = new GroupComparer();
            protected readonly static ISubGroupComparer _SubGroupComparer = new SubGroupComparer();
            protected readonly static IKeywordComparer _KeywordComparer = new KeywordComparer();

            #region ITaxDataItem implementation
            /// <summary>
            /// Merged nodes have no stored identity or removal state, so reading either property
            /// throws.
            /// </summary>
            public long? pkID
            {
                get
                {
                    throw new NotSupportedException();
                }
            }
            public bool? IsRemoved
            {
                get
                {
                    throw new NotSupportedException();
                }
            }
            #endregion

        }

        /// <summary>
        /// Merged form of one group definition. It keeps the definition for matching, a header
        /// keyword node, and child nodes for the group's keywords and subgroups.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        internal class MergedGroupData : MergedTaxDataItem, IGroupData
        {
            protected IGroupDefinition Definition { get; private set; }
            #region IGroupData implementation
            public int GroupID { get; protected set; }
            public int? EnumID { get; private set; }
            public IKeywordData GroupHeader { get; protected set; }
            #endregion

            internal MergedGroupData(IGroupDefinition definition)
            {
                if (definition == null) throw new ArgumentNullException();
                this.Definition = definition;
                this.GroupID = definition.GroupID;
                // The definition's group type is set first, so Type stays fixed even when later
                // data carries a different one.
                this.Type = definition.GroupType;
                // The header is built from the header definition. It is filled only through
                // MergeGroupHeader and is not in _Children, so it does not count toward HasData.
                this.GroupHeader = MergedKeywordData.Create(definition.GroupHeader);

                // Items that are neither keyword nor subgroup definitions get no node, so data for
                // them has nowhere to land.
                foreach (IKeywordDictionaryItem item in definition.Items)
                {
                    var keyword = item as IKeywordDefinition;
                    if (keyword != null) _Children.Add(MergedKeywordData.Create(keyword));
                    else
                    {
                        var group = item as ISubGroupDefinition;
                        if (group != null) _Children.Add(MergedSubGroupData.Create(group));
                    }
                }
            }
            internal MergedGroupData(IGroupData data)
            {
                if (data == null) throw new ArgumentNullException();
                Initialize(data);
            }
            /// <summary>
            /// Copies the identity and header from the data, then routes each child through the
            /// dynamic overloads, just as an incoming merge would.
            /// </summary>
            protected virtual void Initialize(IGroupData data)
            {
                if (data != null)
                {
                    this.GroupID = data.GroupID;
                    this.Type = data.Type;
                    MergeGroupHeader(data.GroupHeader);

                    foreach (ITaxDataItem item in data.Children)
                    {
                        this.Merge((dynamic)item);
                    }
                }
            }

            /// <summary>
            /// Accepts data only if the comparer matches it to this group's definition and its
            /// header has a non-null Field1; data with an empty header is never merged.
            /// </summary>
            internal virtual bool CanMerge(IGroupData data)
            {
                return data != null
                    && _GroupComparer.Equals(Definition, data)
                    && data.GroupHeader != null
                    && data.GroupHeader.Field1 != null;
            }

            /// <summary>
            /// Simple factory that is used by the MergedDataItem initializer to create the correct item type.
            /// </summary>
            /// <param name="definition">The IGroupDefinition for the desired Data Item.</param>
            internal static MergedGroupData Create(IGroupDefinition definition)
            {
                MergedGroupData result = null;
                // Definitions allowing more than one occurrence get the chained repeatable form.
                if (definition != null) result = (definition.MaxOccurs > 1)
                    ? new RepeatableMergedGroupData(definition)
                    : new MergedGroupData(definition);
                return result;
            }

            /// <summary>
            /// Merges the specified group information.
            /// </summary>
            /// <param name="data">The group data to merge.</param>
            internal override void Merge(IGroupData data)
            {
                // Data for this group updates the header and routes each child. Keyword children
                // go to the matching keyword node. Group children come back to this override, fail
                // CanMerge here and drop to the subgroup search below.
                if (CanMerge(data))
                {
                    MergeGroupHeader(data.GroupHeader);

                    //Merge Sub Items
                    foreach (ITaxDataItem child in data.Children)
                    {
                        this.Merge((dynamic)child);
                    }
                }
                else
                {
                    // Data that is not this group is offered to the first direct subgroup that
                    // accepts it; otherwise it is discarded without a trace.
                    var group = _Children.OfType<MergedSubGroupData>().FirstOrDefault(x => x.CanMerge(data));
                    if (group != null) group.Merge(data);
                }
            }

            protected virtual void MergeGroupHeader(IKeywordData data)
            {
                // The header is merged only if the comparer matches the definition's header with
                // the incoming one.
                if (_KeywordComparer.Equals(Definition.GroupHeader, data))
                {
                    var header = GroupHeader as MergedKeywordData;
                    if (header != null) header.Merge(data);
                }
            }

            protected override string _DebuggerDisplay { get { return string.Format("{0}{1}", this.Type, this.GroupID) + ", " + base._DebuggerDisplay; } }
        }
        /// <summary>
        /// Group that may occur several times. Its own node is the first instance, and each further
        /// matching input is appended as a new node on the Next chain.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        internal class RepeatableMergedGroupData : MergedGroupData, IRepeatableMergedItem
        {
            internal RepeatableMergedGroupData(IGroupDefinition definition) : base(definition) { }
            protected RepeatableMergedGroupData(IGroupDefinition definition, IGroupData data)
                : this(definition)
            {
                Initialize(data);
            }
            internal override bool CanMerge(IGroupData data)
            {
                return base.CanMerge(data);
            }

            internal RepeatableMergedGroupData Next
            {
                get { return _Next; }
                // Assigning Next never replaces a link; it walks to the tail and attaches there.
                // Setting it on A when A→B already exists gives A→B→C.
                set { if (_Next != null) _Next.Next = value; else _Next = value; }
            }
            private RepeatableMergedGroupData _Next;
            /// <summary>
            /// Walks the chain from this node and yields only the instances that hold data, so an
            /// empty head is skipped.
            /// </summary>
            public IEnumerable<ITaxDataItem> Instances
            {
                get
                {
                    RepeatableMergedGroupData instance = this;
                    do
                    {
                        if (instance.HasData)
                        {
                            yield return instance;
                        }
                        instance = instance._Next;
                    }
                    while (instance != null);
                    yield break;
                }
            }


            /// <summary>
            /// The first matching input fills this node. Every later one becomes a new chain
            /// instance. Two inputs that each carry one occurrence therefore give two instances.
            /// </summary>
            internal override void Merge(IGroupData data)
            {
                if (CanMerge(data))
                {
                    if (HasData)
                    {
                        Next = new RepeatableMergedGroupData(Definition, data);
                    }
                    else
                    {
                        Initialize(data);
                    }
                }
                else
                {
                    var group = _Children.OfType<MergedSubGroupData>().FirstOrDefault(x => x.CanMerge(data));
                    if (group != null) group.Merge(data);
                }
            }

            /// <summary>
            /// After the shared initialization, Instance becomes the source Instance plus one:
            /// source 0 gives 1, and a null source stays null. Because the setter is write-once,
            /// only an unset Instance changes.
            /// </summary>
            protected override void Initialize(IGroupData data)
            {
                if (data != null)
                {
                    base.Initialize(data);

                    var instance = data.Instance;
                    this.Instance = (instance + 1);
                }
            }
        }

        /// <summary>
        /// Group definition nested inside a group, matched with the subgroup comparer instead of
        /// the group comparer.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        internal class MergedSubGroupData : MergedGroupData
        {
            internal MergedSubGroupData(ISubGroupDefinition definition) : base(definition) { }
            protected MergedSubGroupData(IGroupData data) : base(data) { }

            /// <summary>
            /// Hides the group factory so subgroup definitions produce subgroup nodes.
            /// </summary>
            new internal static MergedSubGroupData Create(ISubGroupDefinition definition)
            {
                MergedSubGroupData result = null;
                if (definition != null) result = (definition.MaxOccurs > 1)
                    ? new RepeatableMergedSubGroupData(definition)
                    : new MergedSubGroupData(definition);
                return result;
            }

            /// <summary>
            /// Same header requirement as groups, but matched against the subgroup definition.
            /// </summary>
            internal override bool CanMerge(IGroupData data)
            {
                return data != null
                    && _SubGroupComparer.Equals(this.Definition as ISubGroupDefinition, data)
                    && data.GroupHeader != null
                    && data.GroupHeader.Field1 != null;
            }

            internal override void Merge(IGroupData data)
            {
                if (CanMerge(data))
                {
                    MergeGroupHeader(data.GroupHeader);

                    //Merge Children
                    foreach (ITaxDataItem child in data.Children)
                    {
                        this.Merge((dynamic)child);
                    }
                }
                else
                {
                    // Searches nested subgroups by definition only; the chosen subgroup's own
                    // Merge then applies its full CanMerge.
                    var group = _Children.OfType<MergedSubGroupData>().FirstOrDefault(x => _SubGroupComparer.Equals(x.Definition as ISubGroupDefinition, data));
                    if (group != null) group.Merge(data);
                }

            }

        }
        /// <summary>
        /// Repeatable subgroup that chains instances like RepeatableMergedGroupData.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        internal class RepeatableMergedSubGroupData : MergedSubGroupData, IRepeatableMergedItem
        {
            internal RepeatableMergedSubGroupData(ISubGroupDefinition definition) : base(definition) { }
            protected RepeatableMergedSubGroupData(ISubGroupDefinition definition, IGroupData data)
                : this(definition)
            {
                Initialize(data);
            }

            internal override bool CanMerge(IGroupData data)
            {
                // Also rejects data that the subgroup comparer already matches to an existing
                // instance, so such data does not start a new chain entry.
                return base.CanMerge(data) && !Instances.OfType<IGroupData>().Any(x => _SubGroupComparer.Equals(x, data));
            }

            internal override void Merge(IGroupData data)
            {
                if (CanMerge(data))
                {
                    if (HasData)
                    {
                        Next = new RepeatableMergedSubGroupData((this.Definition as ISubGroupDefinition), data);
                    }
                    else
                    {
                        Initialize(data);
                    }
                }
                else
                {
                    // The base Merge calls CanMerge virtually, so rejected data fails again there
                    // and ends up in the nested-subgroup search.
                    base.Merge(data);
                }
            }
            protected override void Initialize(IGroupData data)
            {
                if (data != null)
                {
                    base.Initialize(data);

                    var instance = data.Instance;
                    // Same plus-one Instance rule as repeatable groups, for example source 2 gives
                    // 3.
                    this.Instance = (instance + 1);
                }
            }
            internal RepeatableMergedSubGroupData Next
            {
                get { return _Next; }
                set { if (_Next != null) _Next.Next = value; else _Next = value; }
            }
            private RepeatableMergedSubGroupData _Next;
            public IEnumerable<ITaxDataItem> Instances
            {
                get
                {
                    RepeatableMergedSubGroupData instance = this;
                    do
                    {
                        if (instance.HasData)
                        {
                            yield return instance;
                        }
                        instance = instance._Next;
                    }
                    while (instance != null);
                    yield break;
                }
            }
        }

        /// <summary>
        /// Merged value of one keyword. It stores the two fields and other text, and collects
        /// alternate-jurisdiction entries as children.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        internal class MergedKeywordData : MergedTaxDataItem, IKeywordData
        {
            protected IKeywordDefinition Definition { get; private set; }

            protected MergedKeywordData(IKeywordDefinition defintion)
            {
                if (defintion == null) throw new ArgumentNullException();
                this.Definition = defintion;
                // Type is always 'K' for keyword nodes, set here so the write-once rule keeps it.
                this.Type = 'K';
                this.KeywordID = defintion.KeywordID;
            }
            protected MergedKeywordData(IKeywordData data)
            {
                if (data == null) throw new ArgumentNullException();
                Initialize(data);
            }
            protected virtual void Initialize(IKeywordData data)
            {
                if (data != null)
                {
                    this.Type = 'K';
                    this.KeywordID = data.KeywordID;
                    this.Field1 = data.Field1;
                    this.Field2 = data.Field2;
                    this.OtherText = data.OtherText;
                }
            }

            internal static MergedKeywordData Create(IKeywordDefinition definition)
            {
                MergedKeywordData result = null;
                if (definition != null) result = (definition.MaxOccurs > 1)
                    ? new RepeatableMergedKeywordData(definition)
                    : new MergedKeywordData(definition);
                return result;
            }

            #region IKeywordData implementation
            public int KeywordID { get; protected set; }
            public string Field1 { get; protected set; }
            public string Field2 { get; protected set; }
            public string OtherText { get; protected set; }
            public string Note { get; protected set; }
            #endregion

            #region Helpers
            /// <summary>
            /// A keyword counts as filled when either field is non-null. OtherText alone, or
            /// alternate entries alone, do not count.
            /// </summary>
            internal override bool HasData { get { return Field1 != null || Field2 != null; } }
            /// <summary>
            /// Without an enum set, any data with the same ID is accepted. With one, the first
            /// field typed String must hold a valid option: for example, if Field1 is not String
            /// and Field2 is, Field2 is the value checked. If neither field is String, the data is
            /// rejected.
            /// </summary>
            internal virtual bool CanMerge(IKeywordData data)
            {
                bool result = false;
                if (data != null && data.KeywordID == KeywordID)
                {
                    var en = Definition.EnumSet;
                    if (en == null)
                    {
                        result = true;
                    }
                    else if (Definition.TypeField1 == Infrastructure.Enums.KeywordDataType.String)
                    {
                        result = en.IsValidOption(data.Field1);
                    }
                    else if (Definition.TypeField2 != null)
                    {
                        if (Definition.TypeField2 == Infrastructure.Enums.KeywordDataType.String)
                        {
                            result = en.IsValidOption(data.Field2);
                        }
                    }
                }
                return result;
            }
            internal virtual bool CanMerge(IAltJData data)
            {
                return true;
            }

            /// <summary>
            /// Accepted data replaces all three values, nulls included, so the last accepted input
            /// wins. Its alternate children are then merged in.
            /// </summary>
            internal override void Merge(IKeywordData data)
            {
                if (CanMerge(data))
                {
                    this.Field1 = data.Field1;
                    this.Field2 = data.Field2;
                    this.OtherText = data.OtherText;

                    foreach (IAltJData child in data.Children.OfType<IAltJData>())
                    {
                        this.Merge(child);
                    }
                }
            }
            /// <summary>
            /// Alternate entries are keyed by EnumID. A new EnumID adds a child; an existing one
            /// calls the inherited Merge(IAltJData), whose body is empty, so the first value for
            /// that EnumID stays.
            /// </summary>
            internal override void Merge(IAltJData data)
            {
                if (CanMerge(data))
                {
                    var existing = _Children.OfType<MergedAltJData>().FirstOrDefault(x => x.EnumID == data.EnumID);
                    if (existing != null) existing.Merge(data);
                    else _Children.Add(MergedAltJData.Create(data));
                }
            }
            #endregion

            protected override string _DebuggerDisplay { get { return string.Format("K{0}, '{1}', '{2}', '{3}", this.KeywordID, this.Field1, this.Field2, this.OtherText) + ", " + base._DebuggerDisplay; } }
        }

        /// <summary>
        /// Keyword allowed to repeat. Each input occurrence becomes its own instance on the Next
        /// chain instead of overwriting the previous one.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        internal class RepeatableMergedKeywordData : MergedKeywordData, IRepeatableMergedItem
        {
            internal RepeatableMergedKeywordData(IKeywordDefinition definition) : base(definition) { }
            internal RepeatableMergedKeywordData(IKeywordDefinition definition, IKeywordData data)
                : this(definition)
            {
                Initialize(data);
            }

            public IEnumerable<ITaxDataItem> Instances
            {
                get
                {
                    RepeatableMergedKeywordData instance = this;
                    do
                    {
                        if (instance.HasData)
                        {
                            yield return instance;
                        }
                        instance = instance.Next;
                    }
                    while (instance != null);
                    yield break;
                }
            }
            internal RepeatableMergedKeywordData Next
            {
                get { return _Next; }
                set { if (_Next != null) _Next.Next = value; else _Next = value; }
            }
            RepeatableMergedKeywordData _Next;

            /// <summary>
            /// Only the KeywordID is checked here; the enum validation of CanMerge is not applied.
            /// If this node already has data, a new instance is appended to the chain, and the
            /// alternate children go to whichever node received the data.
            /// </summary>
            internal override void Merge(IKeywordData data)
            {
                if (data != null && data.KeywordID == KeywordID)
                {
                    var current = this;
                    if (HasData)
                    {
                        current = new RepeatableMergedKeywordData(Definition, data);
                        Next = current;
                    }
                    else
                    {
                        Initialize(data);
                    }
                    foreach (IAltJData child in data.Children.OfType<IAltJData>())
                    {
                        current.Merge(child);
                    }
                }
            }
            /// <summary>
            /// Applies the plus-one Instance rule to keyword occurrences, for example source 0
            /// gives 1.
            /// </summary>
            protected override void Initialize(IKeywordData data)
            {
                if (data != null)
                {
                    base.Initialize(data);

                    var instance = data.Instance;
                    this.Instance = (instance + 1);
                }
            }
        }

        /// <summary>
        /// Alternate-jurisdiction value attached to a keyword, copied from its source when created.
        /// </summary>
        internal class MergedAltJData : MergedTaxDataItem, IAltJData
        {
            protected MergedAltJData(IAltJData data)
            {
                if (data == null) throw new ArgumentNullException();
                Initialize(data);
            }
            internal static MergedAltJData Create(IAltJData data)
            {
                return new MergedAltJData(data);
            }
            protected void Initialize(IAltJData data)
            {
                if (data != null)
                {
                    // Type is 'J' for alternate entries.
                    this.Type = 'J';
                    this.Jurisdiction = data.Jurisdiction;
                    this.EnumID = data.EnumID;
                    this.Value = data.Value;
                }
            }

            /// <summary>
            /// An alternate entry counts as data only when it holds a non-null Value.
            /// </summary>
            internal override bool HasData
            {
                get { return Value != null; }
            }

            /// <summary>
            /// True when both entries share an EnumID; false for null data.
            /// </summary>
            internal bool CanMerge(IAltJData data)
            {
                bool result = false;
                if (data != null)
                {
                    result = this.EnumID == data.EnumID;
                }
                return result;
            }

            public int EnumID { get; private set; }
            public Infrastructure.Enums.TaxJurisdiction Jurisdiction { get; private set; }
            public string Value { get; private set; }
        }

        /// <summary>
        /// Marks nodes whose Children output is replaced by their instance chain.
        /// </summary>
        internal interface IRepeatableMergedItem
        {
            IEnumerable<ITaxDataItem> Instances { get; }
        }
    }
}
