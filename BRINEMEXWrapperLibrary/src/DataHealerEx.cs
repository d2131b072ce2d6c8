using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.IO;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Portable.Common;
using BRINEMEX.Portable.Data;

namespace BRINEMEXWrapperLibrary
{
    /// <summary>
    /// Filters a flat record stream keyword by keyword, dropping or reshaping records before
    /// conversion; group 28 records are held back and emitted after every other record.
    /// </summary>
    public class DataHealerEx
    {
        /// <summary>
        /// A null input yields an empty list rather than an exception; context must be non-null
        /// because TaxMode and Year are read before any record.
        /// </summary>
        public static IEnumerable<IBinaryRecord> Heal(System.Collections.Generic.IEnumerable<IBinaryRecord> records, ITaxContext context)
        {
            var healed = new List<IBinaryRecord>();

            if (records == null)
                return healed;

            // Starts true so group 233 is kept unless keyword 10017 appeared earlier in the stream
            // with a value other than "1"; a 10017 that comes after group 233 has no effect on it.
            bool phone_at_root = true;

            var lookup = new SimpleLookup<string, IBinaryRecord>();

            // The store may be null, in which case the reader gets a null dictionary.
            var dictionary = StoreFactory.GetStore(context.TaxMode, (short)context.Year)?.KeywordDictionary;
            var reader = new MemoryBinaryRecordReader(dictionary, records);
            // Each "continue" means the current record was already handled (emitted, dropped or
            // consumed with its group); each "break" falls through to the plain copy at the end of
            // the loop.
            while (reader.MoveToNextRecord())
            {
                int key = reader.Current.ID;
                switch (key)
                {
                    /* envelope */
                    case ReservedKeywordID.GROUP_HEADER: /* G9998 */
                        // Field1 of a group start record is the group enumeration; unlisted groups
                        // are copied one record at a time, start marker included.
                        switch (reader.Current.Field1) /* E */
                        {
                            case "76":
                                healed.AddRange(DataHealerT1.HealGroup76(reader, context));
                                // Group handlers advance the reader through the 9999 end marker,
                                // so the loop resumes after the whole group.
                                continue;
                            case "79":
                                healed.AddRange(IgnoreGroupIfEmpty(reader, context));
                                continue;
                            case "132":
                                healed.AddRange(IgnoreGroupIfEmpty(reader, context));
                                continue;
                            case "148":
                                healed.AddRange(DataHealerT1.HealGroup148(reader, context));
                                continue;
                            case "149":
                                healed.AddRange(DataHealerT1.HealGroup149(reader, context));
                                continue;
                            case "28": // re-assign residence closing group not in the main section (5) but either 37/38/42.
                                {
                                    // Gathered into the lookup, not emitted, so all group 28
                                    // occurrences can be merged and rearranged after the main
                                    // pass.
                                    lookup.AddRange("28", GatherGroup(reader));
                                    continue;
                                }
                            case "233":
                                // Dropped as a whole group only when keyword 10017 was seen
                                // earlier with a value other than "1".
                                if (!phone_at_root)
                                {
                                    healed.AddRange(IgnoreGroup(reader));
                                    continue;
                                }
                                break;
                        }
                        break;
                    /* subgroups */
                    case 13608: // 109-39.01
                        // Subgroup 109 is recognised by a 9988 start marker right after keyword
                        // 13608; otherwise 13608 is copied as a plain record.
                        var next = reader.Peek();
                        if (next?.ID == ReservedKeywordID.SUB_GROUP_HEADER)
                        {
                            var next_field1 = next.Field1;
                            if (next_field1 == "109")
                            {
                                healed.AddRange(DataHealerT1.HealSubGroup109(reader, context));
                                continue;
                            }
                        }
                        break;
                    /* pufs */
                    case 15752: // PUF1
                        // The string arguments are the Field1 values that get the record dropped;
                        // any other value keeps it.
                        healed.AddRange(IgnorePUF1(reader.Current, context, "3"));
                        continue;
                    case 15760: // PUF1 
                        healed.AddRange(IgnorePUF1(reader.Current, context, "2"));
                        continue;
                    case 10127: // PUF1
                        healed.AddRange(IgnorePUF1(reader.Current, context, "2"));
                        continue;
                    case 14063: // PUF1
                        healed.AddRange(IgnorePUF1(reader.Current, context, "2"));
                        continue;
                    case 10017: // pénibilité
                        // Besides being dropped, this keyword decides whether a later group 233
                        // survives.
                        phone_at_root = reader.Current.Field1 == "1";
                        healed.AddRange(IgnoreKeyword(reader.Current));
                        continue;
                    case 10008: // I.p.n.douce pac.marit
                    case 10012: // I.p.n.douce mon.pens.etr
                    case 10016: // I.p.n.douce pac.enf.marit
                    case 10018:
                    case 10019:
                    case 10020:
                    case 10035: // B.p.n.douce ligne 916/966
                    case 10036:
                    case 10037:
                    case 10038:
                    case 10040:
                    case 10041:
                    case 10042:
                    case 10043:
                    case 10045:
                    case 10046:
                    case 10047:
                    case 10048:
                    case 10049:
                    case 10050:
                    case 10051:
                    case 10052:
                    case 10053:
                    case 10110:
                    case 15155:
                    case 15582:
                    case 16020:
                        healed.AddRange(IgnoreKeyword(reader.Current));
                        continue;
                    /* phone related */
                    case 10005: // phone indicative
                    case 10010: // phone
                    case 10055:
                    case 10064:
                    case 10066:
                    case 10071:
                    case 10120:
                    case 10154:
                    case 10155:
                    case 10157:
                    case 10160:
                    case 10161:
                    case 10162:
                    case 10163:
                    case 10164:
                    case 10165:
                    case 10166:
                    case 10168:
                    case 10169:
                    case 10170:
                    case 10171:
                    case 10172:
                    case 10173:
                    case 10174:
                    case 10175:
                    case 10179:
                    /* NOA31 indicator */
                    case 16800:
                        healed.AddRange(IgnoreKeyword(reader.Current));
                        continue;
                    /* indicators */
                    case 701:
                        // Bare "continue" drops the record silently, without the trace that
                        // IgnoreKeyword writes.
                        continue; // CIVILITE12/f423
                    case 702: // cerfa/f431
                        continue;
                    case 703: // cerfa/f420
                        continue;
                    case 704: // cerfa/f003
                        continue;
                    case 705: // cerfa/f000
                        continue;
                    case 1016:
                        continue; // sexe/f006
                    case 1017:
                        continue; // sexe/f000
                    case 1019:
                        continue; // sexe/f007
                    case 1020:
                        continue; // jeune
                    case 1055:
                        continue; // phab/f000
                    case 7001: // 1te/f035
                        continue;
                    case 7008: // 8te/f437
                        continue;
                    /* adresse */
                    case 102: // nb 102 -103 = en DE deux adresses difféntes dans l'année
                    case 103:
                        continue;
                    case 107: // adresse mail
                    case 108:
                        continue;
                    /* reversatlité */
                    case 10002:
                        continue;
                    case 10003:
                        continue;
                    case 10004:
                        continue;
                    /* Adresse date à date */
                    case 10007:
                        continue;
                    /* nombre de parts maries et pacs */
                    case 10011:
                        continue;
                    /* nombre de parts maries et pacs avec garde alternée option*/
                    case 10013:
                        continue;
                    /* premier jour hospit*/
                    case 11007:
                        continue;
                    /* dernier jour hospit*/
                    case 11015:
                        continue;
                    /* retrait ind pop:NB7842 — inutile mais il faut pas l'intégrer */
                    case 12132:
                        continue;      /* F035: En CELi, immeuble postérieur à 1999 ; sinon, immeuble postétieur à 1976 ou anciennement dégradé (seuil de revenus, 94 %) */
                    case 12173:
                        continue;      /* F668: Impôt sur les plus-values de cession à titre onéreux de titres de sociétés */
                    case 12343:
                        continue;      /* supprimé en 7XS -- à priori cœrcitif et bug en 2010  */
                    case 12750:
                        continue;      /* K12750 : occupation d'un logement foyer */
                    case 12893:
                        continue;      /* K12893: Report d'un déficit foncier imputable antérieurement à l'établissement avec imputation de l'excédent des revenus fonciers sur le revenu global */
                    case 12921:    /* K12921: Contribution on public health insurance */
                    case 12956: // premier niveau (10, 21, 26) alors qu'on est en ATNC
                        continue;
                    case 13270:
                        continue;      /* f370 / IR M = case A.3 - Annuités dues au titre des prêts contractés pour financer un propite */
                    case 13502:    /* G 139 / f325 */
                    case 13841:    /* f366 - E = Intérêts payés au cours de l'année relatifs aux acquisitions de certains titres de PME européenne E. = case Contribution */
                    case 14178:    /* Taux de la contribution - 8233 plus-values taxable at NALE */
                    case 14219:    /* case O.W. - Invalidité ou cécité */
                    case 14278:    /* case O.H. - Célibataire veuf ou divorcé parent d’un enfant mineur */
                    case 14279:    /* case O.J. - Veuf n’ayant pas d’enfant à charge mais justifiant de personnes à charge, titulaire de la carte du combattant (ou d’une pension vieillesse si + de 74 ans) : jeune veuve ayant élevé des enfants, ancien combatant */
                    case 14321:    /* Bien culturels et archeologiques - Régime des mesures exceptionnelles PlurinGA-5-9 */
                    case 14351:    /* f666 / case O.F / Pilote et personnels navigants d’entreprise bénéficiaires d’agrément entreprise */
                    case 14501:    /* f666 / case N.X - Camionnage transport */
                    case 14595:    /* case O.U : Célibataire parent isolé sans personne à charge */
                    case 14596:    /* O.V - Parent isolé ayant un ou des enfants majeurs célibataires, veufs ou divorcés et sans personne à charge, années 2001 à 2007 */
                    case 14622:    /* case O.N : Parent isolé : célibataire ou divorcé */
                    case 14623:    /* case O.P :  Ancien combattant, titulaire de la carte du combattant, sans personnes à charge  */
                    case 14733:    /* case A.4 / K14733: Charges équipement locatif ouvre droit 2044 s33 (La case 2042 A.4 donne lieu à la douzième ligne du 2044E et à la cinquième ligne du 2044S3 )  */
                        continue;
                }

                // Reached only by records no case consumed, including group markers of unlisted
                // groups.
                healed.Add(reader.Current);
            }

            /* re-assign residence closing group not in the main section (5) but either 37/38/42. */
            foreach (var entry in lookup)
            {
                // Only key "28" is ever added to the lookup above, so the default branch can only
                // be reached if another key is added without a handler here.
                switch (entry.Key)
                {
                    case "28":
                        healed.AddRange(DataHealerT1.HealGroup28(entry, context));
                        break;
                    default:
                        throw new NotImplementedException(entry.Key);
                }
            }
            return healed;
        }

        /// <summary>
        /// Yields from the current 9998 record through the matching 9999, both included, advancing
        /// the shared reader; it yields nothing unless positioned on a 9998. Being lazy, it moves
        /// the reader only while enumerated, so callers materialise it at once. With no 9999 it
        /// runs to the end of the stream.
        /// </summary>
        public static IEnumerable<IBinaryRecord> GatherGroup(IBinaryRecordReader reader)
        {
            if (reader.Current.ID == ReservedKeywordID.GROUP_HEADER) /* start */
            {
                do
                {
                    yield return reader.Current;
                    if (reader.Current.ID == ReservedKeywordID.GROUP_SENTINEL) /* end */
                    {
                        /* eat end */
                        break;
                    }

                } while (reader.MoveToNextRecord());
            }
        }

        /// <summary>
        /// Starts when the next record is a 9988, so the current record (the subgroup's owner
        /// keyword) is yielded first. For 13608, 9988, x, 9989 that gives 4 records. It stops after
        /// 9989, with no nesting check.
        /// </summary>
        public static IEnumerable<IBinaryRecord> GatherSubGroup(IBinaryRecordReader reader)
        {
            if (reader?.Peek()?.ID == ReservedKeywordID.SUB_GROUP_HEADER) /* start */
            {
                do
                {
                    yield return reader.Current;
                    if (reader.Current.ID == ReservedKeywordID.SUB_GROUP_SENTINEL) /* end */
                    {
                        /* eat end */
                        break;
                    }
                } while (reader.MoveToNextRecord());
            }
        }

        public static IEnumerable<IBinaryRecord> IgnorePUF1(IBinaryRecord record, ITaxContext context, params string[] pufs)
        {
            return IgnorePUFs(record, context, x => x.Field1, pufs);
        }

        public static IEnumerable<IBinaryRecord> IgnorePUF2(IBinaryRecord record, ITaxContext context, params string[] pufs)
        {
            return IgnorePUFs(record, context, x => x.Field2, pufs);
        }

        /// <summary>
        /// Returns an empty or single-item list so callers can always use AddRange.
        /// </summary>
        private static IEnumerable<IBinaryRecord> IgnorePUFs(IBinaryRecord record, ITaxContext context, Func<IBinaryRecord, string> getEnum, params string[] pufs)
        {
            var healed = new List<IBinaryRecord>();
            if (!pufs.Contains(getEnum(record)))
            {
                healed.Add(record);
            }
            else
            {
                ConversionCore.TraceDataHeal($"Removed PUF", $"K{record.ID}");
                ConversionCore.TraceRecordCollection("discarded", new[] { record });
            }
            return healed;
        }

        /// <summary>
        /// Always returns empty; only the trace depends on the record being non-null.
        /// </summary>
        public static IEnumerable<IBinaryRecord> IgnoreKeyword(IBinaryRecord record)
        {
            if (record != null)
            {
                ConversionCore.TraceDataHeal($"Removed", $"K{record.ID}");
                ConversionCore.TraceRecordCollection("discarded", new[] { record });
            }
            return Enumerable.Empty<IBinaryRecord>();
        }

        /// <summary>
        /// Consumes and discards the whole group so the main loop resumes after its end marker.
        /// </summary>
        public static IEnumerable<IBinaryRecord> IgnoreGroup(IBinaryRecordReader reader)
        {
            var group = GatherGroup(reader).ToList();
            if (group.Any())
            {
                ConversionCore.TraceDataHeal($"Removed", $"G{group.First()?.Field1}");
                ConversionCore.TraceRecordCollection("discarded", group);
            }
            return Enumerable.Empty<IBinaryRecord>();
        }

        public static IEnumerable<IBinaryRecord> IgnoreGroupIfEmpty(IBinaryRecordReader reader, ITaxContext context)
        {
            string enum_group = reader?.Current?.Field1;
            var result = new List<IBinaryRecord>();
            var gather_group = GatherGroup(reader).ToList();
            // A group holding only start, enumeration and end counts as empty; at least 4 records
            // are needed to keep it.
            if (gather_group.MoreThan(3))
            {
                result.AddRange(gather_group);
            }
            else
            {
                ConversionCore.TraceDataHeal("Removed empty group", $"G{enum_group}");
                ConversionCore.TraceRecordCollection("discarded", gather_group);
            }
            return result;
        }

        /// <summary>
        /// Removes any 9988 directly followed by 9989. The stack keeps the result in order because
        /// Reverse restores the push order.
        /// </summary>
        public static IEnumerable<IBinaryRecord> IgnoreSubGroupIfEmpty(IEnumerable<IBinaryRecord> records, ITaxContext context)
        {
            var result = new Stack<IBinaryRecord>();

            foreach (var record in records)
            {
                if (record.ID == ReservedKeywordID.SUB_GROUP_SENTINEL /* end */)
                {
                    // Peek throws on an empty stack, so a 9989 must never be the first record.
                    if (result.Peek()?.ID == ReservedKeywordID.SUB_GROUP_HEADER /* start */)
                    {
                        var idi = result.Pop();
                        // After the pop, the top of the stack is the record before the subgroup,
                        // which supplies the name in the trace.
                        ConversionCore.TraceDataHeal($"Removed empty sub group '{result.Peek()?.Field1}'");
                        ConversionCore.TraceRecordCollection("discarded", new[] { idi, record });
                        continue;
                    }
                }
                result.Push(record);
            }
            return result.Reverse();
        }

        internal static IStructureItem FindDefinition(IStructureData source, IImportContext context)
        {
            return FindDefinition(source, StoreFactory.GetStore(context.TaxType, context.TaxYear).AllStructure);
        }

        /// <summary>
        /// Depth-first search over the structure tree: a parent matches before its children, and
        /// the first match wins.
        /// </summary>
        private static IStructureItem FindDefinition(IStructureData source, IEnumerable<IStructureItem> allStructure)
        {
            foreach (var loop in allStructure)
            {
                if (IDT.CompareParts(source.GetID, loop.ID))
                {
                    return loop;
                }

                var res = FindDefinition(source, loop.Children);
                if (res != null)
                {
                    return res;
                }
            }
            return null;

        }

        /// <summary>
        /// Builds a live keyword entry with a single value; id 1 is the value slot readers of this
        /// entry look up.
        /// </summary>
        internal static xData CreateSimple(int keywordID, ValType valType, string value, byte id = 1)
        {
            return new xData
            {
                IsRemoved = false,
                ID = new xIdentifier
                {
                    Parts = new System.Collections.Generic.List<xIdentifierPart>
                    {
                        new xIdentifierPart
                        {
                            Key = PartKey.K,
                            Type = PartType.Keyword,
                            Val = keywordID
                        }
                    }
                },

                Values = new List<xVal>
                {
                    new xVal
                    {
                        ID = id,
                        Type = valType,
                        Value = value
                    }
                }
            };
        }
    }
}
