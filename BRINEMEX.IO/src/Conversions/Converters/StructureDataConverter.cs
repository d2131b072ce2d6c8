/*
 * Turns structure data, either one node or a sequence of nodes, into a flat sequence of binary
 * records. Each public Convert builds a record factory from the context's keyword dictionary and
 * its "ITaxDataFieldFormatter" entry. It then hands each node to a nested converter that
 * BaseStructureConverter.ChooseConverter picks from the group, keyword and enum parts of the
 * node's ID. Group converters walk a node's children with one shared group builder and route each
 * child to a sub-group, header or keyword converter. Header and branch converters write values
 * into that builder and yield nothing, so a group's records come from the builder's Build. Removed
 * or null nodes, and nodes whose ID has neither a group nor a keyword part, produce no records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.IO.Extensions;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Utilities;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.IO.Conversions.Converters
{
    public class StructureDataConverter : IDataConverter<IStructureData, IEnumerable<IBinaryRecord>>, IDataConverter<IEnumerable<IStructureData>, IEnumerable<IBinaryRecord>>
    {
        /// <summary>
        /// The context is not consulted here, so the answer depends only on the two types.
        /// </summary>
        public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
        {
            return this.ImplementsConversion(sourceType, destinationType);
        }

        /// <summary>
        /// Returns null when the types are not supported or the destination is not
        /// IEnumerable&lt;IBinaryRecord&gt;. Otherwise the dynamic cast picks the single-node or
        /// sequence overload from the runtime type of source, with a typed null as the destination.
        /// </summary>
        public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
        {
            object result = null;
            if (CanConvert(sourceType, destinationType, context) && destinationType.Matches<IEnumerable<IBinaryRecord>>())
                result = Convert((dynamic)source, Null.As<IEnumerable<IBinaryRecord>>(), context);
            return result;
        }

        /// <summary>
        /// Each node in source gets its own converter, and their records are appended in source
        /// order. When CanConvert fails, the given destination comes back unchanged, or as an empty
        /// sequence if it was null.
        /// </summary>
        public IEnumerable<IBinaryRecord> Convert(IEnumerable<IStructureData> source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
        {
            if (CanConvert(typeof(IEnumerable<IStructureData>), typeof(IEnumerable<IBinaryRecord>), context))
            {
                var builder = new BinaryRecordCollectionBuilder();
                var keywordDictionary = ConversionCore.GetKeywordDictionary(context);

                // The formatter is whatever object the context holds under that key; a new factory
                // is built on every call.
                BinaryRecordFactoryEx factory = new BinaryRecordFactoryEx(keywordDictionary, context["ITaxDataFieldFormatter"]);

                builder.AddRangeForEach(source, s => BaseStructureConverter.ChooseConverter(s, factory).DoConvert(s, context));
                destination = builder.ToList();
            }
            return destination ?? Enumerable.Empty<IBinaryRecord>();
        }

        /// <summary>
        /// Same steps as the sequence overload, but for one node, whose records alone form the
        /// result.
        /// </summary>
        public IEnumerable<IBinaryRecord> Convert(IStructureData source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
        {
            if (CanConvert(typeof(IStructureData), typeof(IEnumerable<IBinaryRecord>), context))
            {
                var builder = new BinaryRecordCollectionBuilder();
                var keywordDictionary = ConversionCore.GetKeywordDictionary(context);

                BinaryRecordFactoryEx factory = new BinaryRecordFactoryEx(keywordDictionary, context["ITaxDataFieldFormatter"]);

                builder.AddRange(BaseStructureConverter.ChooseConverter(source, factory).DoConvert(source, context));
                destination = builder.ToList();
            }
            return destination ?? Enumerable.Empty<IBinaryRecord>();
        }

        /// <summary>
        /// Base for the per-node converters; the ones created for children keep a reference to a
        /// parent's builder and write into it instead of returning records.
        /// </summary>
        private abstract class BaseStructureConverter
        {
            internal abstract IEnumerable<IBinaryRecord> DoConvert(IStructureData source, IConversionContext context);

            protected BaseStructureConverter(IBinaryRecordFactory factory)
            {
                Factory = factory;
            }

            /// <summary>
            /// A group part takes precedence over a keyword part. For example, an ID with group 5,
            /// keyword 12 and enum 3 gives GroupConverter(5, 12, 3). An ID with only keyword 12
            /// gives KeywordConverter(12, enum). A group without a keyword part uses 0 as its
            /// header keyword.
            /// </summary>
            internal static BaseStructureConverter ChooseConverter(IStructureData source, IBinaryRecordFactory factory)
            {
                if (source != null && !source.GetIsRemoved)
                {
                    var groupID = GetG(source);
                    if (groupID != null)
                        return new GroupConverter(factory, groupID.Value, GetK(source) ?? 0, GetE(source));

                    var keywordID = GetK(source);
                    if (keywordID != null)
                        return new KeywordConverter(factory, keywordID.Value, GetE(source));
                }
                return new NullConverter();
            }

            protected IBinaryRecordFactory Factory { get; }

            protected static int? GetG(IStructureData source) { return GetPart(source, PartKey.GroupID); }
            protected static int? GetK(IStructureData source) { return GetPart(source, PartKey.KeywordID); }
            protected static int? GetE(IStructureData source) { return GetPart(source, PartKey.EnumValue); }
            /// <summary>
            /// Reads one part of the node's ID as a nullable int; callers treat null as the part
            /// being absent.
            /// </summary>
            protected static int? GetPart(IStructureData source, PartKey key)
            {
                return IDT.GetVal(source.GetID, key).ConvertToInteger();
            }
            
        }

        private class GroupConverter : BaseStructureConverter
        {
            public GroupConverter (IBinaryRecordFactory factory, int groupID, int groupHeaderID, int? groupHeaderEnum = null)
                : base(factory)
            {
                GroupID = groupID;
                GroupHeaderID = groupHeaderID;
                GroupHeaderEnum = groupHeaderEnum;
            }
            
            /// <summary>
            /// Children are judged against this group. A child with its own group part opens a
            /// sub-group branch in the same builder, and a child whose keyword equals the header
            /// keyword fills the header instead of producing a separate record.
            /// </summary>
            private BaseStructureConverter _ChooseConverter(IStructureData source, IBinaryGroupBuilder builder)
            {
                if (source != null && !source.GetIsRemoved)
                {
                    var subGroupID = GetG(source);
                    if (subGroupID != null)
                        return new SubGroupConverter(Factory, builder, subGroupID.Value, GetK(source) ?? 0, GetE(source));

                    var keywordID = GetK(source);
                    if (keywordID != null)
                    {
                        if (keywordID.Value == GroupHeaderID)
                            return new GroupHeaderConverter(Factory, builder);

                        return new KeywordConverter(Factory, keywordID.Value, GetE(source));
                    }
                }
                return new NullConverter();
            }

            /// <summary>
            /// The header's enum value is set before any child is visited, and Build runs only
            /// after every child has been added, so all header and branch values are in place when
            /// the group's records are made.
            /// </summary>
            internal override IEnumerable<IBinaryRecord> DoConvert(IStructureData source, IConversionContext context)
            {
                var group = Factory.GetGroupBuilder(GroupID, GroupHeaderID);
                group.GroupHeaderBuilder.SetEnumValue(Factory, GroupHeaderEnum);

                group.ForEach(source.GetChildren, (b, child) =>
                    b.AddRecords(_ChooseConverter(child, b).DoConvert(child, context))
                    );

                return group.Build();
            }

            private int GroupID { get; }
            private int GroupHeaderID { get; }
            private int? GroupHeaderEnum { get; }
        }

        private class SubGroupConverter : BaseStructureConverter
        {
            public SubGroupConverter(IBinaryRecordFactory factory, IBinaryGroupBuilder builder, int subGroupID, int branchID, int? branchEnum = null)
                : base(factory)
            {
                GroupBuilder = builder ?? throw new ArgumentNullException(nameof(builder));
                SubGroupID = subGroupID;
                BranchKeywordID = branchID;
                BranchEnum = branchEnum;
            }

            /// <summary>
            /// Children of a sub-group are checked only for a keyword part, so a group part on them
            /// does not open a deeper branch. Their enum part is not passed to the keyword
            /// converter.
            /// </summary>
            private BaseStructureConverter _ChooseConverter(IStructureData source, IBinarySubGroupBuilder builder)
            {
                if (source != null && !source.GetIsRemoved)
                {
                    var keywordID = GetK(source);
                    if (keywordID != null)
                    {
                        if (keywordID.Value == BranchKeywordID)
                            return new SubGroupBranchConverter(Factory, builder);

                        return new KeywordConverter(Factory, keywordID.Value);
                    }
                }
                return new NullConverter();
            }

            /// <summary>
            /// This is an iterator, so none of the body runs, including adding the branch and
            /// calling EndSubGroup, until the returned empty sequence is enumerated.
            /// </summary>
            internal override IEnumerable<IBinaryRecord> DoConvert(IStructureData source, IConversionContext context)
            {
                // The branch is added to the parent group's builder, which is why this converter
                // needs that builder rather than building records itself.
                var branch = GroupBuilder.AddSubGroupBranch(SubGroupID, BranchKeywordID, string.Empty);
                branch.BranchBuilder.SetEnumValue(Factory, BranchEnum);

                branch.ForEach(source.GetChildren, (b, s) =>
                    {
                        b.AddRecords(_ChooseConverter(s, b).DoConvert(s, context));
                    });

                // Closes the branch only after all of its children have been added.
                branch.EndSubGroup();
                yield break;
            }

            private IBinaryGroupBuilder GroupBuilder { get; }
            private int SubGroupID { get; }
            private int BranchKeywordID { get; }
            private int? BranchEnum { get; }
        }

        private class GroupHeaderConverter : BaseStructureConverter
        {
            public GroupHeaderConverter (IBinaryRecordFactory factory, IBinaryGroupBuilder builder)
                : base(factory)
            {
                Builder = builder ?? throw new ArgumentNullException(nameof(builder));
            }

            /// <summary>
            /// Only copies the node's values into the group header; like every iterator, this
            /// happens when the empty result is enumerated.
            /// </summary>
            internal override IEnumerable<IBinaryRecord> DoConvert(IStructureData source, IConversionContext context)
            {
                Builder.GroupHeaderBuilder.AddValues(source.GetValues);
                yield break;
            }

            private IBinaryGroupBuilder Builder { get; }
        }

        private class SubGroupBranchConverter : BaseStructureConverter
        {
            public SubGroupBranchConverter (IBinaryRecordFactory factory, IBinarySubGroupBuilder builder)
                : base(factory)
            {
                Builder = builder ?? throw new ArgumentNullException(nameof(builder));
            }

            /// <summary>
            /// Copies the node's values into the branch record of the sub-group builder and yields
            /// no records itself.
            /// </summary>
            internal override IEnumerable<IBinaryRecord> DoConvert(IStructureData source, IConversionContext context)
            {
                Builder.BranchBuilder.AddValues(source.GetValues);
                yield break;
            }

            private IBinarySubGroupBuilder Builder { get; }
        }

        private class KeywordConverter : BaseStructureConverter
        {
            public KeywordConverter (IBinaryRecordFactory factory, int keywordID, int? enumValue = null) : base(factory)
            {
                KeywordID = keywordID;
                EnumValue = enumValue;
            }

            /// <summary>
            /// Values with ID 1 or 2 form the keyword's own record. Any alternate-jurisdiction
            /// values each get one more record, and a sentinel record follows them. For example,
            /// values 1, 2 and two alternate-jurisdiction IDs give four records: main, two
            /// alternate, sentinel. With no alternate values only the main record is returned.
            /// </summary>
            internal override IEnumerable<IBinaryRecord> DoConvert(IStructureData source, IConversionContext context)
            {
                var result = new BinaryRecordCollectionBuilder();

                result.Add(this.Factory.GetRecordBuilder(KeywordID)
                    .SetEnumValue(this.Factory, EnumValue)
                    .AddValues(source.GetValues.Where(v => v.ID <= 2))
                    .Build()
                    );

                // See if we have any AlternateJurisdiction data
                var AltJData = source.GetValues.Where(v => DataUtility.IsAltJ(v.ID)).ToList();
                if (AltJData.Count > 0)
                {
                    result.AddForEach(AltJData, v => this.Factory.BuildAltJRecord(v.ID, v.Value));
                    result.Add(BinaryRecordFactory.CreateJurisdictionSentinel());
                }
                return result;
            }

            private int KeywordID { get; }
            private int? EnumValue { get; }
        }

        /// <summary>
        /// Has no factory and never uses one; it stands in for null, removed or unrecognized nodes
        /// so callers need no null checks.
        /// </summary>
        private class NullConverter : BaseStructureConverter
        {
            public NullConverter() : base(null)
            {}

            internal override IEnumerable<IBinaryRecord> DoConvert(IStructureData source, IConversionContext context)
            {
                return Enumerable.Empty<IBinaryRecord>();
            }
        }
    }
}
