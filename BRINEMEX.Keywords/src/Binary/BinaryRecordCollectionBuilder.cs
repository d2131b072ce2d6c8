/*
 * Wraps a list of records that drops nulls on every add path, and offers bulk adds that build
 * records from arbitrary source items. Generator failures are caught per source item and written
 * to Trace. One bad item therefore loses only its own records, and the loop continues with the
 * rest.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

#endregion

namespace BRINEMEX.Keywords.Binary
{
        public class BinaryRecordCollectionBuilder : ICollection<IBinaryRecord>
        {
                public int Count { get { return _Records.Count; } }

                /// <summary>
                /// Reports the inner list's value, which for a List is false.
                /// </summary>
                public bool IsReadOnly { get { return ((ICollection<IBinaryRecord>)_Records).IsReadOnly; } }

                /// <summary>
                /// All the other add methods route through here, so the list never holds null.
                /// </summary>
                public void Add(IBinaryRecord item) { if (item != null) { _Records.Add(item); } }

                public void AddForEach<T>(IEnumerable<T> source, Func<T, IBinaryRecord> generator)
                {
                        if (source != null && generator != null)
                        {
                                foreach (var item in source)
                                {
                                        try
                                        {
                                                var record = generator.Invoke(item);
                                                Add(record);
                                        }
                                        catch (Exception e) { Trace.WriteLine($"{nameof(BinaryRecordCollectionBuilder)}.{nameof(AddForEach)} => {e}"); }
                                }
                        }
                }

                public void AddRange(IEnumerable<IBinaryRecord> range)
                {
                        // Records are added one at a time, so if enumerating the range throws
                        // partway, the records already read stay in the list and the exception
                        // reaches the caller.
                        if (range != null) { foreach (var record in range) { Add(record); } }
                }

                public void AddRangeForEach<T>(IEnumerable<T> source, Func<T, IEnumerable<IBinaryRecord>> generator)
                {
                        if (source != null && generator != null)
                        {
                                foreach (var item in source)
                                {
                                        try
                                        {
                                                // A generator that returns null adds nothing. One
                                                // that throws, or whose sequence throws while being
                                                // enumerated, is traced and skipped, and the records
                                                // it had already added are kept.
                                                var range = generator.Invoke(item);
                                                AddRange(range);
                                        }
                                        catch (Exception e) { Trace.WriteLine($"{nameof(BinaryRecordCollectionBuilder)}.{nameof(AddRangeForEach)} => {e}"); }
                                }
                        }
                }

                public void Clear() { _Records.Clear(); }

                public bool Contains(IBinaryRecord item) { return _Records.Contains(item); }

                public void CopyTo(IBinaryRecord[] array, int arrayIndex) { _Records.CopyTo(array, arrayIndex); }

                public IEnumerator<IBinaryRecord> GetEnumerator() { return _Records.GetEnumerator(); }

                public bool Remove(IBinaryRecord item) { return _Records.Remove(item); }

                IEnumerator IEnumerable.GetEnumerator() { return _Records.GetEnumerator(); }

                private readonly List<IBinaryRecord> _Records = new List<IBinaryRecord>();
        }
}
