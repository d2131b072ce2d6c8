/*
 * Gathers the records of one keyword group and emits them framed by marker records. A group starts
 * from the factory's StartGroup and takes an optional header record and any number of keyword
 * records. Build then returns a group-start record carrying GroupID, the header, the collected
 * records in insertion order, and finally a sentinel record. The OnThis, OnThese and ForEach
 * helpers run caller code against this same builder and write any exception to Trace instead of
 * throwing, so a failing callback keeps whatever it had already added. Sub-group branches get
 * their own builder, which holds a reference back to this one.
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
        public class BinaryGroupBuilderEx : IBinaryGroupBuilder
        {
                internal BinaryGroupBuilderEx(IBinaryRecordFactory factory, int groupID)
                {
                        Factory = factory;
                        GroupID = groupID;
                }

                internal IBinaryRecordFactory Factory { get; private set; }

                public int GroupID { get; private set; }

                public IBinaryRecordBuilder GroupHeaderBuilder { get; private set; }

                public bool HasRecords => _Records.Any();

                /// <summary>
                /// Calling this again replaces the previous header builder, and the header is only
                /// built when Build runs, not here.
                /// </summary>
                public IBinaryGroupBuilder SetGroupHeader(int keywordID, object field1, object field2 = null, string other = null, string note = null)
                {
                        GroupHeaderBuilder = new BinaryRecordBuilderEx(Factory).SetID(keywordID).SetField(1, field1).SetField(2, field2).SetField(0, other).SetNote(note);
                        return this;
                }

                public IBinaryGroupBuilder AddKeyword(int keywordID, object field1, object field2 = null, string other = null, string note = null)
                {
                        // The record is built at once, so the values passed here are fixed at this
                        // call, unlike the header, which waits for Build.
                        var builder = Factory.GetRecordBuilder(keywordID).SetField(1, field1).SetField(2, field2).SetOther(other).SetNote(note);
                        _Records.Add(builder.Build());
                        return this;
                }

                public IBinaryGroupBuilder OnThis<T>(T item, Action<IBinaryGroupBuilder, T> action) where T : class
                {
                        if (item != null && action != null) { try { action.Invoke(this, item); } catch (Exception e) { Trace.WriteLine(e); } }
                        return this;
                }

                public IBinaryGroupBuilder OnThese<T>(T[] items, Action<IBinaryGroupBuilder, T[]> action) where T : class
                {
                        // The action runs only when at least one element is non-null, and it then
                        // receives the whole array, nulls included.
                        if (action != null && items != null && items.Any(item => item != null)) { try { action.Invoke(this, items); } catch (Exception e) { Trace.WriteLine(e); } }
                        return this;
                }

                public IBinaryGroupBuilder ForEach<T>(IEnumerable<T> items, Action<IBinaryGroupBuilder, T> action)
                {
                        // Each item runs in its own try, so a failing item is traced and the loop
                        // moves on to the next one.
                        if (items != null && action != null) { foreach (var item in items) { try { action.Invoke(this, item); } catch (Exception e) { Trace.WriteLine(e); } } }
                        return this;
                }

                public IBinaryGroupBuilder AddRecord(IBinaryRecord record)
                {
                        if (record != null) { _Records.Add(record); }
                        return this;
                }

                public IBinaryGroupBuilder AddRecords(IEnumerable<IBinaryRecord> records)
                {
                        if (records != null) { _Records.AddRange(records); }
                        return this;
                }

                public IEnumerable<IBinaryRecord> Build(bool ifChildren = true)
                {
                        var result = new BinaryRecordCollectionBuilder();
                        // With ifChildren true (the default), a group with no records yields an
                        // empty sequence, header or not; passing false emits the framing and the
                        // header even for an empty group.
                        if (_Records.Any() || !ifChildren)
                        {
                                result.Add(Factory.BuildRecord(ReservedKeywordID.GROUP_HEADER, GroupID));
                                // When no header was set this yields null, which the collection's
                                // Add drops, so the group-start record is followed directly by the
                                // keyword records.
                                result.Add(GroupHeaderBuilder?.Build());
                                result.AddRange(_Records);
                                result.Add(Factory.BuildRecord(ReservedKeywordID.GROUP_SENTINEL, null));
                        }
                        return result;
                }

                public IBinarySubGroupBuilder AddSubGroupBranch(int subGroupID, int keywordID, object field1, object field2 = null, string other = null, string note = null)
                {
                        var builder = Factory.GetRecordBuilder(keywordID).SetField(1, field1).SetField(2, field2).SetOther(other).SetNote(note);
                        return new BinarySubGroupBuilderEx(Factory, this, builder, subGroupID);
                }

                public IBinarySubGroupBuilder AddSubGroupBranch(int subGroupID, int keywordID, Func<object> getField1, Func<object> getField2 = null, Func<string> getOther = null, Func<string> getNote = null)
                {
                        var builder = Factory.GetRecordBuilder(keywordID).SetField(1, getField1).SetField(2, getField2).SetOther(getOther).SetNote(getNote);
                        return new BinarySubGroupBuilderEx(Factory, this, builder, subGroupID);
                }

                /// <summary>
                /// Every add path goes through this collection's Add or AddRange, which discard
                /// nulls, so a null record never reaches Build.
                /// </summary>
                private readonly BinaryRecordCollectionBuilder _Records = new BinaryRecordCollectionBuilder();
        }
}
