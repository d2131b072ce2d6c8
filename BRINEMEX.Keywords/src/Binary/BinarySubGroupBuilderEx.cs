/*
 * Holds a pending branch keyword builder and the records beneath it. EndSubGroup hands the built
 * records to the parent group builder and returns that parent, so a fluent chain can resume at
 * group level. The branch stays a builder until Build, which lets EditBranch compute its fields
 * from this subgroup's state. Build writes the branch first; only when children exist does it add
 * the subgroup header carrying SubGroupID, then the children, then the sentinel.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure.Keywords;

#endregion

namespace BRINEMEX.Keywords.Binary
{
        /// <summary>
        /// A branch keyword followed, when it has children, by a 9988/9989-framed subgroup;
        /// EndSubGroup adds these records to the parent group.
        /// </summary>
        public class BinarySubGroupBuilderEx : IBinarySubGroupBuilder
        {
                /// <summary>
                /// The arguments are stored without checks: a null branch makes Build return an
                /// empty list, and a null factory or parent fails later, in AddKeyword or
                /// EndSubGroup.
                /// </summary>
                public BinarySubGroupBuilderEx(IBinaryRecordFactory factory, IBinaryGroupBuilder parent, IBinaryRecordBuilder branch, int subGroupID)
                {
                        Factory = factory;
                        Parent = parent;
                        BranchBuilder = branch;
                        SubGroupID = subGroupID;
                }

                private IBinaryRecordFactory Factory { get; set; }

                private IBinaryGroupBuilder Parent { get; set; }

                public IBinaryRecordBuilder BranchBuilder { get; }

                /// <summary>
                /// SubGroupID stays settable and Build reads it, so a change made before
                /// EndSubGroup appears in the header.
                /// </summary>
                public int SubGroupID { get; set; }

                public bool HasRecords => _Records.Any();

                /// <summary>
                /// Children are built straight away, so their values are converted now, unlike the
                /// branch, whose fields can still change.
                /// </summary>
                public IBinarySubGroupBuilder AddKeyword(int keywordID, object field1, object field2 = null, string other = null, string note = null)
                {
                        IBinaryRecord record = Factory.BuildRecord(keywordID, field1, field2, other, note);
                        _Records.Add(record);
                        return this;
                }

                public IBinarySubGroupBuilder AddRecords(IEnumerable<IBinaryRecord> records)
                {
                        // Passing null throws, unlike the group builder's AddRecords.
                        _Records.AddRange(records);
                        return this;
                }

                public IBinaryGroupBuilder EndSubGroup()
                {
                        // Nothing reaches the parent until this call; if the branch builds to
                        // null, the whole subgroup, children included, is lost.
                        Parent.AddRecords(Build());
                        // The children list is not cleared, so a second call adds the same records
                        // to the parent again.
                        return Parent;
                }

                public IEnumerable<IBinaryRecord> Build()
                {
                        var result = new List<IBinaryRecord>();
                        IBinaryRecord branch = BranchBuilder?.Build();
                        if (branch != null)
                        {
                                result.Add(branch);
                                // A branch without children is written bare, with no subgroup
                                // framing.
                                if (_Records.Any())
                                {
                                        // Reserved framing IDs always build to a record, which is
                                        // why the sentinel appears even though its field is null.
                                        result.Add(Factory.BuildRecord(ReservedKeywordID.SUB_GROUP_HEADER, SubGroupID));
                                        result.AddRange(_Records);
                                        result.Add(Factory.BuildRecord(ReservedKeywordID.SUB_GROUP_SENTINEL, null));
                                }
                        }
                        return result;
                }

                /// <summary>
                /// Only getters that are supplied touch the branch, and each one receives this
                /// subgroup, for example s =&gt; s.HasRecords ? 1 : 0 for field 1. A getter that
                /// returns null still overwrites its field.
                /// </summary>
                public IBinarySubGroupBuilder EditBranch(Func<IBinarySubGroupBuilder, object> getField1, Func<IBinarySubGroupBuilder, object> getField2 = null, Func<IBinarySubGroupBuilder, string> getOther = null, Func<IBinarySubGroupBuilder, string> getNote = null)
                {
                        if (getField1 != null) { BranchBuilder.SetField(1, getField1(this)); }
                        if (getField2 != null) { BranchBuilder.SetField(2, getField2(this)); }
                        if (getOther != null) { BranchBuilder.SetOther(getOther(this)); }
                        if (getNote != null) { BranchBuilder.SetNote(getNote(this)); }
                        return this;
                }

                public IBinarySubGroupBuilder OnThis<T>(T item, Action<IBinarySubGroupBuilder, T> action) where T : class
                {
                        if (item != null && action != null) { try { action.Invoke(this, item); } catch (Exception e) { Trace.WriteLine(e); } }
                        return this;
                }

                /// <summary>
                /// A failing item is traced and skipped, and the loop moves on to the next one;
                /// records that the item added before it failed stay in place.
                /// </summary>
                public IBinarySubGroupBuilder ForEach<T>(IEnumerable<T> items, Action<IBinarySubGroupBuilder, T> action)
                {
                        if (items != null && action != null) { foreach (var item in items) { try { action.Invoke(this, item); } catch (Exception e) { Trace.WriteLine(e); } } }
                        return this;
                }

                /// <summary>
                /// Order is kept as added, so the calls to AddKeyword set the order of the output.
                /// </summary>
                private readonly List<IBinaryRecord> _Records = new List<IBinaryRecord>();
        }
}
