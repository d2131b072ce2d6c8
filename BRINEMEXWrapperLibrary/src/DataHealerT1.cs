/*
 * Repairs particular groups of binary tax records and fills in one missing keyword from a title.
 * The group methods take a reader positioned on a group or sub-group start and collect it with
 * DataHealerEx.GatherGroup or GatherSubGroup, which moves the shared reader up to the closing
 * record. They then drop known default entries and keep the group only if it still has more than a
 * set number of records. Every discard is traced through ConversionCore. HealGroup28 instead
 * regroups groups that were already collected, and HealSexFromTitle works on xData items and
 * returns only the items it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.IO;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Portable.Common;
using BRINEMEX.Portable.Data;
using BRINEMEXWrapperLibrary.Extensions;

namespace BRINEMEXWrapperLibrary
{
    public class DataHealerT1
    {
        /// <summary>
        /// Returns only new items, never the source. The result is empty when an active keyword 702
        /// already exists, or when the title in value 1 of keyword 12132 is missing or not
        /// recognised.
        /// </summary>
        public static IEnumerable<xData> HealSexFromTitle(IEnumerable<xData> source, IImportContext context)
        {
            var result = new List<xData>();

            if (!source.Any(k => k.ID.GetK() == 702 && k.IsRemoved == false))
            {
                string title = source
                                .FirstOrDefault(k => k.ID.GetK() == 12132 && k.IsRemoved == false)? /* title */
                                .Values?.FirstOrDefault(v => v.ID == 1)?.Value;

                if (!string.IsNullOrEmpty(title))
                {
                    // The title is lowercased, trimmed, then stripped of trailing dots, so "M. "
                    // becomes "m" and "Mme." becomes "mme".
                    switch (title.ToLowerInvariant().Trim().TrimEnd(new char[] { '.' }))
                    {
                        case "m":
                        case "monsieur":
                        case "mr":
                            result.Add(DataHealerEx.CreateSimple(702 /* sex */, ValType.Cell, "1" /* male */));
                            ConversionCore.TraceDataHeal("SexKw inferred from title");
                            break;
                        case "ms":
                        case "madame":
                        case "mademoiselle":
                        case "miss":
                        case "mlle":
                        case "mme":
                        case "mrs":
                            result.Add(DataHealerEx.CreateSimple(702 /* sex */, ValType.Cell, "2" /* female */));
                            ConversionCore.TraceDataHeal($"Added sex from title");
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The records are every group-28 instance gathered by Heal. Each loop pass collects one
        /// whole group and files it under the Field1 of its keyword 17038, or under null if that
        /// keyword is absent.
        /// </summary>
        public static IEnumerable<IBinaryRecord> HealGroup28(IEnumerable<IBinaryRecord> records, ITaxContext context)
        {
            List<IBinaryRecord> result = new List<IBinaryRecord>();
            MemoryBinaryRecordReader reader = new MemoryBinaryRecordReader(StoreFactory.GetStore(context.TaxMode, (short)context.Year)?.KeywordDictionary, records);
            SimpleLookup<string, IBinaryRecord> lookup =
                new SimpleLookup<string, IBinaryRecord>();
            while (reader.MoveToNextRecord())
            {
                List<IBinaryRecord> group = DataHealerEx.GatherGroup(reader).ToList();
                IBinaryRecord residence_type = group.FirstOrDefault(x => x.ID == 17038);

                lookup.AddRange(residence_type?.Field1, group);
            }
            // The content of type-5 groups, without their header, sentinel and 17038, is moved
            // into the first group of another type. Type-5 groups are never written to the result.
            List<IBinaryRecord> movedRecords = lookup["5"].Where(k => k.ID != ReservedKeywordID.GROUP_HEADER && k.ID != ReservedKeywordID.GROUP_SENTINEL && k.ID != 17038).ToList();
            foreach (var entry in lookup.Where(x => x.Key != "5"))
            {
                if (movedRecords.Any())
                {
                    ConversionCore.TraceDataHeal($"Removed Residence..E5");
                    ConversionCore.TraceRecordCollection($"re-assigned", movedRecords);
                    // The moved records go before the receiving group's last record. For example,
                    // [header, 17038, A, sentinel] with moved [X, Y] gives [header, 17038, A, X,
                    // Y, sentinel]. Later groups are copied unchanged because the list is cleared
                    // after the first move.
                    result.AddRange(entry.Take(entry.Count() - 1));
                    result.AddRange(movedRecords);
                    result.Add(entry.Last());
                    movedRecords.Clear();
                    continue;
                }
                result.AddRange(entry);
            }
            return result;
        }

        public static IEnumerable<IBinaryRecord> HealGroup76(IBinaryRecordReader reader, ITaxContext context)
        {
            var healed = new List<IBinaryRecord>();
            var group = new List<IBinaryRecord>
            (
                DataHealerEx.GatherGroup(reader)
            );
            // A group of three or fewer records is dropped whole.
            if (group.Count > 3)
            {
                healed.AddRange(group);
            }
            else
            {
                ConversionCore.TraceDataHeal("Removed rendundant group", "G76");
                ConversionCore.TraceRecordCollection("discarded", group);
            }
            return healed;
        }

        public static IEnumerable<IBinaryRecord> HealSubGroup109(IBinaryRecordReader reader, ITaxContext context)
        {
            var healed = new List<IBinaryRecord>();
            // GatherSubGroup yields from the current record (13608) once the next record is a
            // sub-group header. So group[0] is the 13608 record and group[1] is the header.
            var group = new List<IBinaryRecord>
            (
                DataHealerEx.GatherSubGroup(reader)
            );

            // More than four records are kept. Exactly four are kept unless the third record is
            // keyword 14840. Fewer than four are discarded.
            if (group.Count > 4)
            {
                healed.AddRange(group);
            }
            else if (group.Count == 4 && group[2].ID != 14840)
            {
                healed.AddRange(group);
            }
            else
            {
                ConversionCore.TraceDataHeal("Removed redundant group brought by default values", "G109");
                ConversionCore.TraceRecordCollection("discarded", group);
            }
            return healed;
        }

        /// <summary>
        /// Heal group 148: drops empty sub groups and the claim entries set to 5, then the whole group when nothing is left in it.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static IEnumerable<IBinaryRecord> HealGroup148(IBinaryRecordReader reader, ITaxContext context)
        {
            var healed = new List<IBinaryRecord>();
            // Empty sub-groups, meaning a header directly followed by its sentinel, are removed
            // first so they don't count toward the size threshold below.
            var group = DataHealerEx.IgnoreSubGroupIfEmpty(DataHealerEx.GatherGroup(reader), context).ToList();

            var k14263 = group.FirstOrDefault(x => x.ID == 14263);
            // Only the first 14263 record is checked and removed when its value is "5". The same
            // holds for 14264 below.
            if (k14263?.Field1 == "5")
            {
                ConversionCore.TraceDataHeal("Heal G148: Removing Claim-By E5");
                group.Remove(k14263);
            }

            var k14264 = group.FirstOrDefault(x => x.ID == 14264);
            if (k14264?.Field1 == "5") 
            {
                ConversionCore.TraceDataHeal("Heal G148: Removing Claim E5");
                group.Remove(k14264);
            }
            // This size check runs after the removals, so taking out the value-5 entries can bring
            // a group down to three records and drop it.
            if (group.Count > 3)
            {
                ConversionCore.TraceRecordCollection("keeping G148", group);
                healed.AddRange(group);
            }
            else
            {
                ConversionCore.TraceRecordCollection("discarding G148", group);
            }
            return healed;
        }

        public static IEnumerable<IBinaryRecord> HealGroup149(IBinaryRecordReader reader, ITaxContext context)
        {
            var healed = new List<IBinaryRecord>();
            var group = new List<IBinaryRecord>
            (
                DataHealerEx.GatherGroup(reader).ToList()
            );

            // Keyword 14260 is removed when its Field1 is "40" or "25". If the keyword is absent,
            // the null value matches no case.
            var control_op = group.FirstOrDefault(x => x.ID == 14260);

            switch (control_op?.Field1) // EXT Control op 08, 09
            {
                case "40":
                case "25":
                    ConversionCore.TraceDataHeal("Heal G149: Removing Control.op E" + control_op.Field1);
                    group.Remove(control_op);
                    break;
            }
            // Keyword 15661 is removed when its Field1 is "40" or "41". The size check that
            // follows then decides whether the whole group survives.
            var control_ops = group.FirstOrDefault(x => x.ID == 15661);
            switch (control_ops?.Field1) // EXT Control op s 12
            {
                case "40":
                case "41":
                    ConversionCore.TraceDataHeal("Heal G149: Removing Control.ops E" + control_ops.Field1);
                    group.Remove(control_ops);
                    break;
            }
            if (group.Count > 3)
            {
                ConversionCore.TraceRecordCollection("keeping remaining G149", group);
                healed.AddRange(group);
            }
            else
            {
                ConversionCore.TraceRecordCollection("discarded G149", group);
            }
            return healed;
        }
    }
}
