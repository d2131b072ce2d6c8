/*
 * Turns a tree of xData nodes into a flat, ordered list of IBinaryRecord entries. A group node
 * becomes a header record, its keyword record, the records of its children and a sentinel.
 * Sub-group children nest the same way with their own header and sentinel, and other children
 * become keyword records with optional extra jurisdiction records. Keyword types come from a
 * dictionary loaded lazily from the store for the context's tax mode and year. A
 * jurisdiction-to-index map built from that dictionary gives the IDs of the jurisdiction records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Portable.Data;
using BRINEMEX.Utilities;

using BRINEMEXWrapperLibrary.Extensions;

namespace BRINEMEXWrapperLibrary
{
    internal class BinaryRecordFactory
    {
        public BinaryRecordFactory(ITaxContext taxContext)
            : this()
        {
            // Neither lazy value is built until first use, so constructing the factory touches no
            // store; the map's first access also forces the dictionary to load.
            this._KeywordDictionary = new Lazy<IKeywordDictionary>(
                delegate
                {
                    var store = StoreFactory.GetStore(taxContext.TaxMode, (short)taxContext.Year);
                    return store.KeywordDictionary.DefaultDictionary;
                });
            this._JurisdictionMap = new Lazy<IDictionary<TaxJurisdiction, int>>(
                delegate
                {
                    var mp = new Dictionary<TaxJurisdiction, int>();
                    // Indexes 1 to 19 are probed and any index whose lookup throws is skipped;
                    // because a repeated jurisdiction makes Add throw inside the same try, each
                    // jurisdiction keeps its lowest index.
                    for (var j = 1; j < 20; j++)
                    {
                        try
                        {
                            var jur = this.KeywordDictionary.GetJurisdiction(j);
                            mp.Add(jur, j);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    return mp;
                });
        }

        private BinaryRecordFactory()
        {
            // The public constructor chains here, so every builder the factory creates uses this
            // formatter.
            this.FieldFormatter = new RetroTaxFieldFormatter();
        }

        protected IKeywordDictionary KeywordDictionary => this._KeywordDictionary.Value;

        protected ITaxDataFieldFormatter FieldFormatter { get; private set; }

        /// <summary>
        /// The four static helpers build the structural marker records from reserved IDs; headers
        /// carry the group number as text in field 1 and sentinels carry only the ID.
        /// </summary>
        public static IBinaryRecord CreateGroupHeaderKeyword(int g)
        {
            return new BinaryRecord()
            {
                ID = ReservedKeywordID.GROUP_HEADER,
                Field1 = g.ToString(),
            };
        }

        public static IBinaryRecord CreateGroupSentinel()
        {
            return new BinaryRecord()
            {
                ID = ReservedKeywordID.GROUP_SENTINEL,
            };
        }

        public static IBinaryRecord CreateSubGroupHeaderKeyword(int g)
        {
            return new BinaryRecord()
            {
                ID = ReservedKeywordID.SUB_GROUP_HEADER,
                Field1 = g.ToString(),
            };
        }

        public static IBinaryRecord CreateSubGroupSentienl()
        {
            return new BinaryRecord()
            {
                ID = ReservedKeywordID.SUB_GROUP_SENTINEL,
            };
        }

        // Most times, the binary conversion module will operate on group instances, but that
        // can change.
        public IEnumerable<IBinaryRecord> BuildGroupRecords(xData source)
        {
            // A null or removed source, one without a G part, or one with no data yields an empty
            // list rather than a lone header.
            var list = new List<IBinaryRecord>();
            if (source != null && !source.IsRemoved)
            {
                var g = source.ID.GetG();
                if (g != null && source.HasAnyData())
                {
                    list.Add(CreateGroupHeaderKeyword(g.Value));

                    // The group's own values are not added here; this record gets only the enum
                    // from the ID plus the values of children that share its keyword.
                    var builder = new BinaryRecordBuilder(this.KeywordDictionary, this.FieldFormatter, source.GetKeywordID());
                    builder.SetEnumValue(source.ID.GetE());
                    // The record joins the list now but stays live, so class-field children
                    // handled below still change it in place.
                    list.Add(builder.GetRecord());

                    // Iterate over the immediate group children.
                    foreach (var child in source.Children.Where(x => !x.IsRemoved))
                    {
                        // Children with an F part are sub-groups, children whose K part compares
                        // equal to the builder's ID are class fields, and any other child becomes
                        // a separate keyword record.
                        if (child.ID.HasPart(PartKey.F) == true)
                        {
                            list.AddRange(BuildSubGroupRecords(child));
                        }
                        else if (child.ID.CompareIdentPart(PartKey.K, builder.ID) == true)
                        {
                            // Class field.
                            builder.SetEnumValue(child.ID.GetE());
                            builder.AddValues(child.Values);
                        }
                        else
                        {
                            list.AddRange(BuildKeywordRecords(child));
                        }
                    }
                    
                    list.Add(CreateGroupSentinel());
                }
            }
            
            return list;
        }

        private IEnumerable<IBinaryRecord> BuildSubGroupRecords(xData source)
        {
            // Unlike a group, the sub-group's keyword record comes before its header, and it is
            // filled from its own values as well as from its enum and class-field children.
            var list = new List<IBinaryRecord>();
            if (source != null && !source.IsRemoved)
            {
                var g = source.ID.GetG();
                if (g != null && source.HasAnyData())
                {
                    var builder = new BinaryRecordBuilder(this.KeywordDictionary, this.FieldFormatter, source.GetKeywordID());
                    builder.AddValues(source.GetValuesWithData());
                    builder.SetEnumValue(source.ID.GetE());
                    list.Add(builder.GetRecord());

                    list.Add(CreateSubGroupHeaderKeyword(g.Value));
                    foreach (var child in source.Children.Where(x => !x.IsRemoved))
                    {
                        // Sub-groups cannot nest; an F child throws with the child's printed ID.
                        if (child.ID.HasPart(PartKey.F) == true)
                        {
                            throw new InvalidOperationException(child.ID.Print());
                        }
                        else if (child.ID.CompareIdentPart(PartKey.K, builder.ID) == true)
                        {
                            // Class field.
                            builder.SetEnumValue(child.ID.GetE());
                            builder.AddValues(child.Values);
                        }
                        else if (builder.ID == 13368)
                        {
                            // For keyword 13368, a child with K 15883 is folded into this record,
                            // where its first value lands in field 1 or field 2 according to its
                            // type.
                            var k = child.ID.GetK();
                            if (k.GetValueOrDefault() == 15883)
                            {
                                // This ensures correct version of co-ordinate is produced on conversion from
                                // binary.
                                builder.AddValue(child.Values.First());
                            }
                            else
                            {
                                list.AddRange(BuildKeywordRecords(child));
                            }
                        }
                        else
                        {
                            list.AddRange(BuildKeywordRecords(child));
                        }
                    }

                    list.Add(CreateSubGroupSentienl());
                }
            }

            return list;
        }

        public IEnumerable<IBinaryRecord> BuildKeywordRecords(xData source)
        {
            var list = new List<IBinaryRecord>();
            if (source != null && !source.IsRemoved)
            {
                var g = source.ID.GetG();
                if (g.HasValue)
                {
                    // Grouped nodes must go through the group methods; a node with a G part throws
                    // here.
                    throw new InvalidOperationException(source.ID.Print());
                }

                // Nodes with no data, or whose two values are one empty-typed and one null,
                // produce no records.
                if (source.HasAnyData() && !_IsEmptyUnwrapped(source))
                {
                    var builder = new BinaryRecordBuilder(this.KeywordDictionary, this.FieldFormatter, source.GetKeywordID());
                    builder.AddValues(source.GetValuesWithData());
                    builder.SetEnumValue(source.ID.GetE());
                    list.Add(builder.GetRecord());

                    // At least at this point, the Crown code does not handle these hybrid keywords.
                    foreach (var other in source.GetValuesWithData().Where(x => x.ID > 2))
                    {
                        // Each value with an ID above 2 that maps to a jurisdiction adds a record
                        // after the main one, with ID JURISDICTION_START plus the map index and
                        // the value formatted as MaspId; a jurisdiction missing from the map gets
                        // index 0.
                        if (DataUtility.TryAltIntToEnum(other.ID, out TaxJurisdiction j))
                        {
                            list.Add(new BinaryRecord()
                            {
                                ID = ReservedKeywordID.JURISDICTION_START + this.TaxJurisdictionToEnum(j),
                                Field1 = this.FieldFormatter.Format(other.Value, KeywordDataType.MaspId),
                            });
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Reads the lazily built map, so the first call loads the dictionary and probes every
        /// index; unmapped jurisdictions return 0.
        /// </summary>
        private int TaxJurisdictionToEnum(TaxJurisdiction jurisdiction)
        {
            if (this._JurisdictionMap.Value.TryGetValue(jurisdiction, out int index))
            {
                return index;
            }

            return 0;
        }

        /// <summary>
        /// True only when both the ID 1 and ID 2 values exist, one of them is empty-typed and the
        /// other has a null value; any other shape, including a missing value, counts as not empty.
        /// </summary>
        private static bool _IsEmptyUnwrapped(xData source)
        {
            var empty = false;
            if (source != null)
            {
                var small = source.Values.FirstOrDefault(x => x.ID == 1);
                var large = source.Values.FirstOrDefault(x => x.ID == 2);

                if (small != null && large != null)
                {
                    if (small.Type == ValType.Empty)
                    {
                        // T1Conv.FENVALIN will produce an artificial 1 for the zero side.
                        empty = (large.Value == null);
                    }
                    else if (large.Type == ValType.Empty)
                    {
                        // T1Conv.FENVALIN will produce an artificial 1 for the zero side.
                        empty = (small.Value == null);
                    }
                }
            }

            return empty;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Lazy<IKeywordDictionary> _KeywordDictionary;
        /// <summary>
        /// Maps each jurisdiction to the index it was found at, which feeds the jurisdiction record
        /// IDs.
        /// </summary>
        private readonly Lazy<IDictionary<TaxJurisdiction, int>> _JurisdictionMap;
    }
}
