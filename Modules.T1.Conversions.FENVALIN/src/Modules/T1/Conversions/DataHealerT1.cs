/*
 * Holds the T1 repair routines that an import conversion runs on incoming data. Each routine is
 * tagged with a KeywordHealSpec or GroupHealSpec attribute that names a keyword or group, the tax
 * type and the first year, and sometimes a last year. A routine takes one input (a binary record,
 * a record reader, a group, a structure item or a set of groups) plus the import context. Apart
 * from SkipRecord, each routine first tests a precondition lambda through
 * DataHealer.CheckPreCondition and then calls DataHealer.VerifySpec with its own MethodBase. It
 * then returns the items that replace the input: the input alone to keep it, an empty sequence to
 * drop it, or several items to insert or split. Reader-based routines can consume the records that
 * follow with MoveToNextRecord, and keywords created here take their Instance from
 * context.NextAvailableInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.IO;
using BRINEMEX.IO.Extensions;
using BRINEMEX.Keywords;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;

using KeywordResultList = System.Collections.Generic.IEnumerable<BRINEMEX.Keywords.Binary.IBinaryRecord>;

namespace Modules.T1.Conversions
{
    /// <summary>
    /// The class keeps no fields. Heals share data only through the reader or the context they are
    /// handed, and each call builds its own result list.
    /// </summary>
    internal static class DataHealerT1
    {
        /***
         * Keyword / KeywordHealSpecAttribute
         ***/

        [KeywordHealSpec(T1VRDef.RRSP_Issuer, TaxTypeEnum.T1, 2015, Description = "Skip keyword")]
        internal static KeywordResultList SkipRecord(IBinaryRecord record, IImportContext context)
        {
            // VerifySpec gets MethodBase.GetCurrentMethod(), which is this method, so it can read
            // this method's own KeywordHealSpec attribute.
            if (DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), record, context))
            {
                // An empty sequence removes the record from the output. When VerifySpec fails, the
                // record is passed through unchanged.
                return Enumerable.Empty<IBinaryRecord>();
            }
            return new[] { record };
        }

        /// <summary>
        /// A negative Field1 is replaced with zero. For example, Field1 "-12.50" converts to
        /// -12.50, which is below 0, so a new record is built with Field1 set to
        /// 0m.ConvertToString(). ID, Field2, OtherText and Note are carried over from the original.
        /// </summary>
        [KeywordHealSpec(T1VRDef.Amount_ch, TaxTypeEnum.T1, 2019, Description = "Min 0")]
        internal static KeywordResultList ForceZeroOnNegative1(IBinaryRecord record, IImportContext context)
        {
            var recordList = new List<IBinaryRecord>();
            // Because of && short-circuiting, VerifySpec runs only when CheckPreCondition returns
            // true. Each heal below uses this same two-step gate.
            if (DataHealer.CheckPreCondition(() =>
                   {
                       var result = false;
                       // A blank or whitespace Field1 counts as not negative, so ConvertToDecimal
                       // is never reached for it and the record is kept as is.
                       if (!string.IsNullOrWhiteSpace(record.Field1))
                       {
                           result = record.Field1.ConvertToDecimal() < 0;
                       }

                       return result;
                   }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), record, context))
            {
                // BuildRecord receives the original ID and text fields, so only the amount
                // changes.
                recordList.Add(BinaryRecordFactory.BuildRecord(
                 record.ID, 0m.ConvertToString(), 
                 record.Field2, record.OtherText, 
                 record.Note));
            }
            else
            {
                recordList.Add(record);
            }

            return recordList;
        }

        /// <summary>
        /// When the context has no current group, the record is wrapped in a new group: a header
        /// for group 154, then the record, then a group sentinel. Three records come out in place
        /// of one.
        /// </summary>
        [KeywordHealSpec(T1VRDef.Def_StockOpt, TaxTypeEnum.T1, 2016, Description = "Reassign Def-StockOpt to G154")]
        internal static IEnumerable<IBinaryRecord> ReassignDefStockOptToGroup(IBinaryRecord record, IImportContext context)
        {
            var recordList = new List<IBinaryRecord>();
            if (DataHealer.CheckPreCondition(() =>
                {
                    // GlobalValues["GroupID"] being null is taken to mean the record is not
                    // already inside a group. When it is inside one, the record passes through.
                    return context.GlobalValues["GroupID"] == null;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), record, context))
            {
                // Order matters here. The header has to come before the record and the sentinel
                // after it, so that the record falls between them.
                recordList.Add(BinaryRecordFactory.CreateGroupHeaderKeyword(154));
                recordList.Add(record);
                recordList.Add(BinaryRecordFactory.CreateGroupSentinel());
            }
            else
            {
                recordList.Add(record);
            }

            return recordList;
        }

        [KeywordHealSpec(T1VRDef.SB_ITC_CF, TaxTypeEnum.T1, 2016, Description = "Fix yearly enum")]
        internal static IEnumerable<IBinaryRecord> HealYearlyEnum(IBinaryRecord record, IImportContext context)
        {
            var recordList = new List<IBinaryRecord>();
            // The lookup table holds the enum values to rewrite. Only Field2 "2015" matches, and
            // it maps to "32". Any other Field2 leaves the record as it is.
            var fixes = new Dictionary<string, string>
            {
                { "2015", "32" },
            };
            // This is filled by the out parameter inside the precondition lambda. The lambda
            // captures the variable, so the value found during the check is the one used when the
            // record is rebuilt.
            var correctedValue = default(string);
            if (DataHealer.CheckPreCondition(() =>
                   {
                       return fixes.TryGetValue(record.Field2, out correctedValue) && !string.IsNullOrEmpty(correctedValue);
                   }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), record, context))
            {
                // The BinaryRecord copy constructor creates a new object, so setting Field2 here
                // does not change the incoming record.
                var newRecord = new BinaryRecord(record) { Field2 = correctedValue };
                recordList.Add(newRecord);
            }
            else
            {
                recordList.Add(record);
            }

            return recordList;
        }

        /// <summary>
        /// One routine is registered for two keywords. It runs while the reader sits on a subgroup
        /// header and emits only the record that follows it, which pulls that branch keyword out
        /// ahead of the subgroup.
        /// </summary>
        [KeywordHealSpec(T1VRDef.Business_Address, TaxTypeEnum.T1, 2019, Description = "Branch keyword should come before subgroup"),
         KeywordHealSpec(T1VRDef.QStratInvCFH, TaxTypeEnum.T1, 2016, Description = "Branch keyword should come before subgroup")]
        internal static KeywordResultList MoveBranchOutsideOfSubGroup(IBinaryRecordReader reader, IImportContext context)
        {
            var recordList = new List<IBinaryRecord>();
            // Current is the record being processed, which should be a subgroup header. Peek looks
            // at the next record without moving the reader.
            var subgroupHeaderRecord = reader.Current;
            var nextRecord = reader.Peek();

            if (DataHealer.CheckPreCondition(() =>
                {
                    return subgroupHeaderRecord != null
                           && nextRecord != null
                           && subgroupHeaderRecord.ID == ReservedKeywordID.SUB_GROUP_HEADER;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), nextRecord, context))
            {

                // Only the peeked record is emitted, and MoveToNextRecord marks it as consumed so
                // that it is not read a second time.
                recordList.Add(nextRecord);
                reader.MoveToNextRecord();
            }

            // When the check fails, the list returned is empty.
            return recordList;
        }

        /// <summary>
        /// Makes sure we have a G272E1 keyword as first keyword in the subgroup.
        /// Missing G272E1 keyword is introduced to prevent the validation issue with finding instance '1' first.
        /// </summary>
        /// <remarks>
        /// If the subgroup doesn't have a property clsas field, then introduce the keyword.
        /// If the clsas field is provided but G272E1 is missing, then this clsas field is assummed to be a
        /// G272E1, we introduce G272E1 just before this property and later we make sure the clsas field is
        /// given an right instance override.
        /// </remarks>
        [KeywordHealSpec(T1VRDef.RL22_ProtectBegin, TaxTypeEnum.T1, 2016, Description = "Create subgroup G272 if missing")]
        internal static IEnumerable<IBinaryRecord> HealSubG272(IBinaryRecordReader reader, IImportContext context)
        {
            // Peek inspects the record after RL22_ProtectBegin. The subgroup is created only if
            // that record is not already a subgroup header.
            var recordList = new List<IBinaryRecord>();
            var nextRecord = reader.Peek();

            if (DataHealer.CheckPreCondition(() =>
                {
                    return nextRecord != null
                           && nextRecord.ID != ReservedKeywordID.SUB_GROUP_HEADER;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), reader.Current, context))
            {
                // The output is, in order: the begin keyword, a new subgroup 272 header, then
                // RL22_ProtectEnd if it comes right after, then the sentinel.
                recordList.Add(reader.Current);
                recordList.Add(BinaryRecordFactory.CreateSubGroupHeaderKeyword(272));
                // Only an immediately following RL22_ProtectEnd is moved inside the new subgroup,
                // and it is consumed from the reader. Any other next record is left for the normal
                // read.
                if (nextRecord.ID == T1VRDef.RL22_ProtectEnd)
                {
                    recordList.Add(nextRecord);
                    reader.MoveToNextRecord();
                }

                recordList.Add(BinaryRecordFactory.CreateSubGroupSentienl());
            }

            // If the next record is null or is already a subgroup header, nothing is returned
            // here.
            return recordList;
        }

        /// <summary>
        /// Makes sure that all the G273 keyword are within a group.
        /// </summary>
        [KeywordHealSpec(T1VRDef.Universal_Year, TaxTypeEnum.T1, 2016, Description = "Create subgroup 273")]
        internal static IEnumerable<IBinaryRecord> HealSubG273(IBinaryRecordReader reader, IImportContext context)
        {
            var recordList = new List<IBinaryRecord>();
            var nextRecord = reader.Peek();
            // The keyword dictionary maps a record ID to its keyword definition. Its Group.GroupID
            // decides whether the next record belongs to group 273.
            var dictionary = ConversionCore.GetKeywordDictionary(context);

            if (DataHealer.CheckPreCondition(() =>
                {
                    // The null-conditional chain makes an unknown ID, or a keyword with no group,
                    // compare unequal to 273, so the precondition fails for it.
                    return nextRecord != null
                           && nextRecord.ID != ReservedKeywordID.SUB_GROUP_HEADER
                           && dictionary.GetKeyword(nextRecord.ID)?.Group?.GroupID == 273;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), reader.Current, context))
            {
                // The current record goes first, then a 273 subgroup header, then every
                // consecutive record in group 273, then a sentinel.
                recordList.Add(reader.Current);
                recordList.Add(BinaryRecordFactory.CreateSubGroupHeaderKeyword(273));
                // Records are gathered while each peeked record belongs to group 273. For example,
                // with peeked IDs in groups 273, 273, 15, two records are wrapped and the reader
                // is left on the second of them.
                while (nextRecord != null && dictionary.GetKeyword(nextRecord.ID)?.Group?.GroupID == 273)
                {
                    recordList.Add(nextRecord);
                    // A false result from MoveToNextRecord ends the loop, so the sentinel is still
                    // written at the end of input.
                    if (!reader.MoveToNextRecord())
                    {
                        break;
                    }

                    // After moving, the reader's current record is the one just added, so Peek
                    // returns the record that follows it.
                    nextRecord = reader.Peek();
                }
                // The sentinel closes the subgroup opened two steps above, whatever ended the
                // loop.
                recordList.Add(BinaryRecordFactory.CreateSubGroupSentienl());
            }

            return recordList;
        }

        /// <summary>
        /// Makes sure that all the G270 keyword are within a subgroup.
        /// </summary>
        [KeywordHealSpec(T1VRDef.TDD_Child_FName, TaxTypeEnum.T1, 2016, Description = "Create subgroup 270")]
        internal static IEnumerable<IBinaryRecord> HealSubG270(IBinaryRecordReader reader, IImportContext context)
        {
            var recordList = new List<IBinaryRecord>();
            var nextRecord = reader.Peek();
            // The dictionary lookup works the same way as in HealSubG273, only for group 270.
            var dictionary = ConversionCore.GetKeywordDictionary(context);

            if (DataHealer.CheckPreCondition(() =>
                {
                    return nextRecord != null
                           && nextRecord.ID != ReservedKeywordID.SUB_GROUP_HEADER
                           && dictionary.GetKeyword(nextRecord.ID)?.Group?.GroupID == 270;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), reader.Current, context))
            {
                // The current record, a 270 header, the run of group-270 records and a sentinel
                // are returned in that order. When the check fails, an empty list is returned.
                recordList.Add(reader.Current);
                recordList.Add(BinaryRecordFactory.CreateSubGroupHeaderKeyword(270));
                // The loop stops at the first peeked record whose group is not 270, or when the
                // reader cannot advance.
                while (nextRecord != null && dictionary.GetKeyword(nextRecord.ID)?.Group?.GroupID == 270)
                {
                    recordList.Add(nextRecord);
                    if (!reader.MoveToNextRecord())
                    {
                        break;
                    }

                    nextRecord = reader.Peek();
                }
                recordList.Add(BinaryRecordFactory.CreateSubGroupSentienl());
            }

            return recordList;
        }

        /// <summary>
        /// Makes sure that all the G271 keyword are within a subgroup.
        /// </summary>
        [KeywordHealSpec(T1VRDef.TDD_Child_FName_30, TaxTypeEnum.T1, 2016, Description = "Create subgroup 271")]
        internal static IEnumerable<IBinaryRecord> HealSubG271(IBinaryRecordReader reader, IImportContext context)
        {
            var recordList = new List<IBinaryRecord>();
            var nextRecord = reader.Peek();
            // The dictionary is used exactly as in HealSubG273, only with group 271.
            var dictionary = ConversionCore.GetKeywordDictionary(context);

            if (DataHealer.CheckPreCondition(() =>
                {
                    return nextRecord != null
                           && nextRecord.ID != ReservedKeywordID.SUB_GROUP_HEADER
                           && dictionary.GetKeyword(nextRecord.ID)?.Group?.GroupID == 271;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), reader.Current, context))
            {
                // Output order: the current record, a 271 header, the consecutive group-271
                // records, then a sentinel.
                recordList.Add(reader.Current);
                recordList.Add(BinaryRecordFactory.CreateSubGroupHeaderKeyword(271));
                // Each record added here is also consumed from the reader, so none of them is
                // processed again afterwards.
                while (nextRecord != null && dictionary.GetKeyword(nextRecord.ID)?.Group?.GroupID == 271)
                {
                    recordList.Add(nextRecord);
                    if (!reader.MoveToNextRecord())
                    {
                        break;
                    }

                    nextRecord = reader.Peek();
                }
                recordList.Add(BinaryRecordFactory.CreateSubGroupSentienl());
            }

            return recordList;
        }

        /// <summary>
        /// Makes sure that all the G312 keyword are within a subgroup.
        /// </summary>
        [KeywordHealSpec(T1VRDef.Split_Source_t, TaxTypeEnum.T1, 2018, Description = "Create subgroup 312")]
        internal static IEnumerable<IBinaryRecord> HealSubG312(IBinaryRecordReader reader, IImportContext context)
        {
            var recordList = new List<IBinaryRecord>();
            var nextRecord = reader.Peek();
            // The group is 312, and this routine starts from tax year 2018 rather than 2016.
            var dictionary = ConversionCore.GetKeywordDictionary(context);

            if (DataHealer.CheckPreCondition(() =>
                {
                    return nextRecord != null
                           && nextRecord.ID != ReservedKeywordID.SUB_GROUP_HEADER
                           && dictionary.GetKeyword(nextRecord.ID)?.Group?.GroupID == 312;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), reader.Current, context))
            {
                // The current record, a 312 header, the run of group-312 records and a sentinel
                // are returned. When the check fails, an empty list is returned.
                recordList.Add(reader.Current);
                recordList.Add(BinaryRecordFactory.CreateSubGroupHeaderKeyword(312));
                // The run ends when the peeked record's group differs from 312 or the input ends.
                while (nextRecord != null && dictionary.GetKeyword(nextRecord.ID)?.Group?.GroupID == 312)
                {
                    recordList.Add(nextRecord);
                    if (!reader.MoveToNextRecord())
                    {
                        break;
                    }

                    nextRecord = reader.Peek();
                }
                recordList.Add(BinaryRecordFactory.CreateSubGroupSentienl());
            }

            return recordList;
        }

        /***
         * Group / GroupHealSpecAttribute
         ***/

        [GroupHealSpec(274, TaxTypeEnum.T1, 2016, Description = "Misplaced kw")]
        internal static IEnumerable<ITaxDataItem> TakeOutFirstLastName(IGroupData groupData, IImportContext context)
        {
            var result = new List<ITaxDataItem>();
            // These keyword IDs are taken out of group 274 and emitted next to it.
            var misplaced = new[] { 102, 103 };

            if (DataHealer.CheckPreCondition(() =>
                {
                    // The heal applies if at least one of keywords 102 or 103 appears in the
                    // group.
                    return misplaced.Any(x => groupData.FindKeyword(x).Any());
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                // The extraction works on the object returned by G.Copy. groupData itself is
                // returned only on the else path.
                var group = TaxDataBuilder.G.Copy(groupData);
                foreach (var keywordId in misplaced)
                {
                    // Only the first occurrence of each listed keyword is taken. A missing one is
                    // skipped.
                    var kw = group.ExtractKeywordFirstOrDefault(keywordId);
                    if (kw != null)
                    {
                        result.Add(kw);
                    }
                }
                // The extracted keywords are listed before the group, so they come out ahead of
                // it.
                result.Add(group);
            }
            else
            {
                result.Add(groupData);
            }

            return result;
        }

        /// <summary>
        /// This runs on cursor-position records. When two come in a row, the first is dropped, so a
        /// run collapses onto its last record. With three in a row, the first two are each
        /// discarded when their own call peeks at the next one, and the third is kept.
        /// </summary>
        [KeywordHealSpec(ReservedKeywordID.CURSPOR_POSITION, TaxTypeEnum.T1, 2016, Description = "Clear blank page")]
        internal static IEnumerable<IBinaryRecord> IgnorePageIfEmpty(IBinaryRecordReader reader, IImportContext context)
        {
            var recordList = new List<IBinaryRecord>();
            var currentRecord = reader.Current;
            var nextRecord = reader.Peek();

            if (DataHealer.CheckPreCondition(() =>
                {
                    return currentRecord.ID == ReservedKeywordID.CURSPOR_POSITION
                           && nextRecord?.ID == ReservedKeywordID.CURSPOR_POSITION;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), currentRecord, context))
            {
                // A discarded record is traced so the removal shows up in the trace output. The
                // list stays empty, which drops the record.
                ConversionCore.TraceRecordCollection("discarded", new[] { currentRecord });
            }
            else
            {
                recordList.Add(currentRecord);
            }

            return recordList;
        }

        [GroupHealSpec(1, TaxTypeEnum.T1, 2016, Description = "Detect RL22")]
        internal static IEnumerable<IStructureData> DetectRL22(IStructureData source, IImportContext context)
        {
            var recordList = new List<IStructureData>();
            // These are the keyword IDs whose presence in group 1 triggers setting value 1 of item
            // 10118 to true.
            var rl22keywords = new[] { 16214, 12851, T1VRDef.RL22_ProtectBegin };

            if (DataHealer.CheckPreCondition(() =>
                {
                    // CompareIdentPart checks the key part of each child's identifier against each
                    // listed ID.
                    return rl22keywords.Any(x => source.GetChildren.Any(y => y.GetID.CompareIdentPart(PartKey.key, x)));
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), source, context))
            {
                // If source is already an xData, the cast returns the same object, so the edits
                // below change it directly. Otherwise DataPort.CopyData is used.
                var newSource = source is xData ? (xData)source : DataPort.CopyData(source);
                recordList.Add(newSource);
                // The existing 10118 child is reused when present. Otherwise one is created with
                // empty Children and Notes lists and appended.
                var g10118e1 = newSource.Children.FirstOrDefault(x => x.ID.CompareIdentPart(PartKey.key, 10118));

                if (g10118e1 == null)
                {
                    g10118e1 = new xData
                    {
                        ID = CommonPort.CopyIdentifier(
                                IDT.FromSingle(IdentifierType.DataItem, PartType.part, PartKey.key, 10118)),
                        Children = new List<xData>(),
                        Notes = new List<xNote>()
                    };
                    newSource.Children.Add(g10118e1);
                }

                // Values can be null on an existing child, so the list is created before it is
                // searched.
                if (g10118e1.Values == null)
                {
                    g10118e1.Values = new List<xVal>();
                }

                // Value ID 1 is looked up so an existing entry is updated rather than duplicated.
                var e1 = g10118e1.Values.FirstOrDefault(x => x.ID == 1);

                if (e1 == null)
                {
                    e1 = new xVal
                    {
                        ID = 1,
                        Type = ValType.BOOL
                    };
                    g10118e1.Values.Add(e1);
                }

                // The value is set to true whether e1 was found or newly created.
                e1.Value = true.ConvertToString();
            }
            else
            {
                recordList.Add(source);
            }

            return recordList;
        }

        [GroupHealSpec(1, TaxTypeEnum.T1, 2016, Description = "T4 cpp contributions must have matching cpp earnings even if prov employ is QC")]
        internal static IEnumerable<ITaxDataItem> HealG1_CppEarnInQc(IGroupData groupData, IImportContext context)
        {
            var resultSet = new List<ITaxDataItem>();

            // Prov_Employ with Field1 "1" sets provEmployIsQC. The CPP contribution is read from
            // the first CPP_Contrib keyword, if there is one.
            var provEmployIsQC = groupData.ContainsKeyword(T1VRDef.Prov_Employ, GetField1, "1");
            var cppContrib = (groupData.FindKeyword(T1VRDef.CPP_Contrib).FirstOrDefault()?.Field1).ConvertToDecimal();

            if (DataHealer.CheckPreCondition(() =>
                {
                    // The heal needs all three conditions: QC employment, a positive CPP
                    // contribution and an existing QPP_Earn keyword.
                    return provEmployIsQC && cppContrib > 0 && groupData.ContainsKeyword(T1VRDef.QPP_Earn);
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                var source = TaxDataBuilder.G.Copy(groupData);
                // The QPP_Earn keyword is taken from the copy, and its Field1, Field2 and
                // OtherText are moved onto a new CPP_Earn keyword. The QPP_Earn keyword is not
                // added back.
                var cppQuebecContrib = source.ExtractChildFirstOrDefault<IKeywordData>(x => x.KeywordID == T1VRDef.QPP_Earn);

                var eq = new TaxDataBuilder.K(T1VRDef.CPP_Earn)
                {
                    Field1 = cppQuebecContrib.Field1,
                    Field2 = cppQuebecContrib.Field2,
                    Instance = context.NextAvailableInstance,
                    OtherText = cppQuebecContrib.OtherText
                };

                // The new CPP_Earn keyword is placed in the copied group, and the copy replaces
                // the input.
                source.Add(eq);
                resultSet.Add(source);
            }
            else
            {
                resultSet.Add(groupData);
            }

            return resultSet;
        }

        [GroupHealSpec(11, TaxTypeEnum.T1, 2016, Description = "Insert missing group header")]
        internal static IEnumerable<ITaxDataItem> InsertMissingGroupHeader(IGroupData groupData, IImportContext context)
        {
            var resultSet = new List<ITaxDataItem>();
            var keywordDictionary = ConversionCore.GetKeywordDictionary(context);
            // The group definition comes from the keyword dictionary. When it has no GroupHeader,
            // the precondition is false and the group passes through.
            var groupDefinition = keywordDictionary.GetGroup(groupData.GroupID);
            var groupHeaderDefinition = groupDefinition?.GroupHeader;

            if (DataHealer.CheckPreCondition(() =>
                {
                    // The check passes if the group has no header, a header with a different
                    // keyword ID, or a header with a null Field1. With a null GroupHeader, ?.
                    // yields null, which differs from the ID, so .Field1 is never read on null.
                    return groupHeaderDefinition != null && (groupData.GroupHeader?.KeywordID != groupHeaderDefinition.KeywordID
                              || groupData.GroupHeader.Field1 == null);
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                var group = TaxDataBuilder.G.Copy(groupData);
                // An existing header keyword is reused through CopyOrDefault. When none is found,
                // the result is null and a new header with a fresh instance is made below.
                var header = TaxDataBuilder.K.CopyOrDefault(group.ExtractKeywordFirstOrDefault(groupHeaderDefinition.KeywordID));

                if (header == null)
                {
                    header = new TaxDataBuilder.K(groupHeaderDefinition.KeywordID)
                    {
                        Instance = context.NextAvailableInstance
                    };
                }

                // The header always ends with Field1 "1", whether it was reused or created.
                header.Field1 = "1";
                group.Add(header);

                resultSet.Add(group);
            }
            else
            {
                resultSet.Add(groupData);
            }

            return resultSet;
        }

        [GroupHealSpec(11, TaxTypeEnum.T1, 2016, Description = "Assign page to G11")]
        internal static IEnumerable<IStructureData> HealG11_AssignPage(IStructureData source, IImportContext context)
        {
            var resultSet = new List<IStructureData>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    // The page is assigned only when none is set and the identifier's group part
                    // is 1.
                    return source.GetPage == null
                        && source.GetID.CompareIdentPart(PartKey.group, 1);
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), source, context))
            {
                var newSource = DataPort.CopyData(source);
                // The applicant type is derived from the numeric ApplicantID global value.
                var applicanttype = global::BRINEMEX.Utilities.Helpers.ConvertApplicantID(Convert.ToInt32(context.GlobalValues["ApplicantID"]));

                // The loan keywords take precedence. A group holding Loan_Interest, Loan_Int_CF or
                // Loan_Limit gets "EDINT" even for an IND2 applicant.
                if (source.GetChildren.ContainsAnyListedKeywords(T1VRDef.Loan_Interest, T1VRDef.Loan_Int_CF, T1VRDef.Loan_Limit))
                {
                    newSource.Page = "EDINT";
                }
                else if (applicanttype == BRINEMEX.Infrastructure.Enums.ApplicantType.IND2)
                {
                    newSource.Page = "G11DEP";
                }
                else
                {
                    newSource.Page = "G11";
                }

                resultSet.Add(newSource);
            }
            else
            {
                resultSet.Add(source);
            }

            return resultSet;
        }

        [GroupHealSpec(20, TaxTypeEnum.T1, 2016, Description = "Tuition-Tax-Hist cumulated into E16")]
        internal static IEnumerable<ITaxDataItem> HealG20TuitionTaxHistory(IGroupData groupData, IImportContext context)
        {
            var resultSet = new List<ITaxDataItem>();
            // This is the range of Field2 enum values whose Tuition_Tax_Hist amounts are folded
            // into a single keyword with Field2 "16".
            var enumValues = T1VRDef.GetEnumRange(8, 16);

            if (DataHealer.CheckPreCondition(() =>
                {
                    return groupData.ContainsKeyword(T1VRDef.Tuition_Tax_Hist, GetField2, enumValues);
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                var source = TaxDataBuilder.G.Copy(groupData);

                // The matching keywords are extracted and their Field1 amounts summed. For
                // example, amounts "300" and "200" give 500, which becomes one Tuition_Tax_Hist
                // keyword with Field1 500 and Field2 "16".
                decimal? other = source
                    .ExtractAllKeywords(T1VRDef.Tuition_Tax_Hist, GetField2, enumValues)
                    .Select(x => x.Field1)
                    .SumAsDecimals();

                // If SumAsDecimals returns null, no enum-16 keyword is added, but the copy is
                // still returned in place of the input.
                if (other != null)
                {
                    var g20e16 = new TaxDataBuilder.K(T1VRDef.Tuition_Tax_Hist)
                    {
                        Field1 = other.Value.ConvertToString(),
                        Field2 = "16",
                        Instance = context.NextAvailableInstance
                    };

                    source.Add(g20e16);
                }

                resultSet.Add(source);
            }
            else
            {
                resultSet.Add(groupData);
            }

            return resultSet;
        }

        [GroupHealSpec(35, TaxTypeEnum.T1, 2018, Description = "Extracting Business address")]
        internal static IEnumerable<ITaxDataItem> HealG35_IntroduceB292(IGroupData groupData, IImportContext context)
        {
            var recordList = new List<ITaxDataItem>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    // The heal applies only when there is a subgroup 114 and no Business_Address
                    // keyword yet.
                    return groupData.Children.OfType<ISubGroupData>().Any(s => s.GroupID == 114) && !groupData.ContainsKeyword(T1VRDef.Business_Address);
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                var source = TaxDataBuilder.G.Copy(groupData);

                recordList.Add(source);
                // The first subgroup 114 is taken from the copy, and a copy of it made with S.Copy
                // is added back to the group.
                var s33W114 = source.ExtractChildFirstOrDefault<ISubGroupData>(x => x.GroupID == 114);

                if (s33W114 != null)
                {
                    var s35W114 = TaxDataBuilder.S.Copy(s33W114);
                    source.Add(s35W114);

                    // These are the business address keywords that move from the 114 subgroup into
                    // a new subgroup 292.
                    var keywordsToMove = new[] { T1VRDef.Street_bus, T1VRDef.Apartment_bus, T1VRDef.City_bu, T1VRDef.Province_bu, T1VRDef.PostCode_bu };
                    var newKeywords = s35W114.ExtractAllChildren<IKeywordData>(k => keywordsToMove.Contains(k.KeywordID));
                    
                    // Business_Address starts with Field1 "2". It is changed to "1" only when at
                    // least one address keyword was found to move.
                    var e2 = new TaxDataBuilder.K(T1VRDef.Business_Address)
                    {
                        Field1 = "2",
                        Instance = context.NextAvailableInstance
                    };

                    source.Add(e2);

                    if (newKeywords.Any())
                    {
                        e2.Field1 = "1";
                        
                        // Subgroup 292 receives the moved keywords and is tied to Business_Address
                        // through BranchKeyword, with EnumID 1 and its own new instance.
                        var g292 = new TaxDataBuilder.S(292, newKeywords.ToArray())
                        {
                            BranchKeyword = e2,
                            EnumID = 1,
                            Instance = context.NextAvailableInstance
                        };

                        source.Add(g292);
                    }
                }
            }
            else
            {
                recordList.Add(groupData);
            }

            return recordList;
        }

        /// <summary>
        /// E5 is rewritten to E10. The routine shares its keyword with HealCapReservesE8, and
        /// neither output ("10" or "11") matches the other routine's trigger ("5" or "8"), so their
        /// order does not affect the result.
        /// </summary>
        [KeywordHealSpec(T1VRDef.Cap_Reserves, TaxTypeEnum.T1, 2017, Description = "Cap-Reserves E5toE10")]
        internal static KeywordResultList HealCapReservesE5(IBinaryRecord record, IImportContext context)
        {
            var resultSet = new List<IBinaryRecord>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    // The test compares strings exactly, so a value such as "05" does not match.
                    return record.Field1 == "5";
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), record, context))
            {
                var newRecord = new BinaryRecord(record) { Field1 = "10" };
                resultSet.Add(newRecord);
            }
            else
            {
                resultSet.Add(record);
            }

            return resultSet;
        }

        [KeywordHealSpec(T1VRDef.Cap_Reserves, TaxTypeEnum.T1, 2017, Description = "Cap-Reserves E8toE11")]
        internal static KeywordResultList HealCapReservesE8(IBinaryRecord record, IImportContext context)
        {
            var resultSet = new List<IBinaryRecord>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    // E8 is rewritten to E11. Only an exact "8" in Field1 triggers it.
                    return record.Field1 == "8";
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), record, context))
            {
                var newRecord = new BinaryRecord(record) { Field1 = "11" };
                resultSet.Add(newRecord);
            }
            else
            {
                resultSet.Add(record);
            }

            return resultSet;
        }

        /// <summary>
        /// PROBLEM: Sometimes Net-Income-QC.h/Federal-Amt_QC gets wrongly id-ed as E2.
        /// There is another catch: E1 maybe associated with QC.
        /// </summary>
        [GroupHealSpec(49, TaxTypeEnum.T1, 2016, Description = "Introduce Net-Income-QC.h")]
        internal static IEnumerable<ITaxDataItem> IntroduceNetIncomeQC_h(IGroupData groupData, IImportContext context)
        {
            var recordList = new List<ITaxDataItem>();
            var source = TaxDataBuilder.G.Copy(groupData);
            // Net_Income_h is taken out of the copy, and CopyOrDefault returns null when it is
            // absent. It is added back in both heal branches below.
            var netincome_h = TaxDataBuilder.K.CopyOrDefault(
                   source.ExtractKeywordFirstOrDefault(T1VRDef.Net_Income_h)
               );

            // The QC alternate-jurisdiction amount is read from Net_Income_h. When one exists, it
            // takes priority over the federal amount.
            var altJ_QC = netincome_h.ExtractAltJ(TaxJurisdiction.QC);

            // The first Province_h keyword with Field1 "1" is used as the signal for the fallback
            // branch.
            var provice_h_E1 = source.FindKeyword(T1VRDef.Province_h, GetField1, "1").FirstOrDefault();

            if (DataHealer.CheckPreCondition(() =>
                {
                    // First branch: Net_Income_QC_h is created from the QC alternate-jurisdiction
                    // value.
                    return netincome_h != null && altJ_QC != null;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                ConversionCore.TraceVerboseMessage("From AltJ");
                var k = new TaxDataBuilder.K(T1VRDef.Net_Income_QC_h)
                {
                    Field1 = altJ_QC.Value,
                    Instance = context.NextAvailableInstance
                };

                source.Add(netincome_h);
                source.Add(k);

                recordList.Add(source);
            }
            else if (DataHealer.CheckPreCondition(() =>
                {
                    // Second branch: with no QC alternate amount but a Province_h E1, the federal
                    // Net_Income_h Field1 is copied instead. VerifySpec can run a second time when
                    // the first gate fails.
                    return netincome_h != null && altJ_QC == null && provice_h_E1 != null;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                ConversionCore.TraceVerboseMessage("From Federal amount");

                var k = new TaxDataBuilder.K(T1VRDef.Net_Income_QC_h)
                {
                    Field1 = netincome_h.Field1,
                    Instance = context.NextAvailableInstance
                };

                source.Add(netincome_h);
                source.Add(k);

                recordList.Add(source);
            }
            else
            {
                // On this path the modified copy is discarded, and the group comes back as it was
                // received.
                recordList.Add(groupData);
            }

            return recordList;
        }

        [KeywordHealSpec(T1VRDef.VentCap_CF, TaxTypeEnum.T1, 2017, Description = "Fix yearly enum")]
        internal static KeywordResultList HealYearlyEnumToPrior(IBinaryRecord record, IImportContext context)
        {
            var recordList = new List<IBinaryRecord>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    // Only the literal Field2 "2015" is rewritten. For example, with TaxYear 2017,
                    // Field2 becomes "2016", the year before the tax year.
                    return record.Field2 == "2015";
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), record, context))
            {
                var newRecord = new BinaryRecord(record)
                {
                    Field2 = (context.TaxYear - 1).ConvertToString()
                };

                recordList.Add(newRecord);
            }
            else
            {
                recordList.Add(record);
            }

            return recordList;
        }

        [GroupHealSpec(92, TaxTypeEnum.T1, 2016, Description = "Include EIB-Rate even if 0")]
        internal static IEnumerable<ITaxDataItem> HealG92_EIB_Rate(IGroupData groupData, IImportContext context)
        {
            var recordList = new List<ITaxDataItem>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    // The heal applies to a T_Slip header with Field1 "18" that has no EIB_Rate
                    // keyword. An EIB_Rate with Field1 "9" is then added.
                    return groupData.GroupHeader.IsKeyword(T1VRDef.T_Slip, GetField1, "18") && !groupData.FindKeyword(T1VRDef.EIB_Rate).Any();
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                var source = TaxDataBuilder.G.Copy(groupData);
                var e9 = new TaxDataBuilder.K(T1VRDef.EIB_Rate)
                {
                    Field1 = "9",
                    Instance = context.NextAvailableInstance
                };

                source.Add(e9);
                recordList.Add(source);
            }
            else
            {
                recordList.Add(groupData);
            }

            return recordList;
        }

        /// <summary>
        /// Limited to tax years 2016 through 2017 by toYear. A group whose T_Slip header has Field1
        /// "21" is split into two groups.
        /// </summary>
        [GroupHealSpec(92, TaxTypeEnum.T1, 2016, toYear = 2017, Description = "Move Fondaction shares from prior year")]
        internal static IEnumerable<ITaxDataItem> MoveFondactionSharesFromPriorYear(IGroupData groupData, IImportContext context)
        {
            var recordList = new List<ITaxDataItem>();
            if (DataHealer.CheckPreCondition(() =>
                {
                    return groupData.GroupHeader.IsKeyword(T1VRDef.T_Slip, GetField1, "21");
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                var s92H = TaxDataBuilder.G.Copy(groupData);
                // The second group shares the group ID but has its own T_Slip header with Field1
                // "22" and a new instance number.
                TaxDataBuilder s92_2017 = new TaxDataBuilder.G(groupData.GroupID, new TaxDataBuilder.K(T1VRDef.T_Slip)
                {
                    Field1 = "22",
                    Instance = context.NextAvailableInstance
                })
                {
                    Instance = context.NextAvailableInstance
                };

                // RL10_CF keywords with Field2 "10" or "11" are moved from the first group into
                // the second.
                var newKeywords = s92H.ExtractAllKeywords(T1VRDef.RL10_CF, GetField2, "10", "11").ToList();
                s92_2017.AddRange(newKeywords);

                // Each group is returned only when its Children collection is non-empty.
                if (s92H.Children.Any())
                {
                    recordList.Add(s92H);
                }

                if (s92_2017.Children.Any())
                {
                    recordList.Add(s92_2017);
                }
            }
            else
            {
                recordList.Add(groupData);
            }

            return recordList;
        }

        /// <summary>
        /// Removes the group if the group is empty.
        /// </summary>
        [GroupHealSpec(102, TaxTypeEnum.T1, 2016, Description = "Remove group if empty")]
        internal static IEnumerable<ITaxDataItem> HealEmptyGroup(IGroupData groupData, IImportContext context)
        {
            var recordList = new List<ITaxDataItem>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    // A group with no children returns an empty list, which drops it. A non-empty
                    // group passes through.
                    return groupData != null && !groupData.Children.Any();
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                // NOT SAVE
            }
            else
            {
                recordList.Add(groupData);
            }

            return recordList;
        }

        [GroupHealSpec(107, TaxTypeEnum.T1, 2016, Description = "Combine amounts from enum 8 and enum 22 of Elig-Room")]
        internal static IEnumerable<ITaxDataItem> HealGroup107E8toE22(IGroupData groupData, IImportContext context)
        {

            var recordList = new List<ITaxDataItem>();
            // These delegates wrap GetField1 and GetField2 so they can serve both as the match key
            // and as the Select projection.
            var findField1 = new Func<IKeywordData, string>(GetField1);
            var findEnum = new Func<IKeywordData, string>(GetField2);

            if (DataHealer.CheckPreCondition(() =>
            {
                // The heal applies when Elig_Room with enum 8 is present. Enum 22 alone does not
                // trigger it.
                return groupData.ContainsKeyword(T1VRDef.Elig_Room, findEnum, "8");
            })
            && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                var groupClone = TaxDataBuilder.G.Copy(groupData);

                // find all E8 and E22, sum up
                var sums = new List<string>();
                sums.AddRange(groupClone.ExtractAllKeywords(T1VRDef.Elig_Room, findEnum, "8").Select(findField1)); // this finds E8 and then clean them from groupClone
                sums.AddRange(groupClone.ExtractAllKeywords(T1VRDef.Elig_Room, findEnum, "22").Select(findField1));
                // E8 and E22 amounts are pooled. For example, E8 "100" plus E22 "50" gives 150,
                // written as one Elig_Room keyword.
                var resultSum = sums.SumAsDecimals();
               
                if (resultSum.HasValue)
                {
                    // if sum, put sum to E22 of OLD Group                    
                    groupClone.Add(new TaxDataBuilder.K(T1VRDef.Elig_Room)
                    { 
                        Field1 = resultSum.ConvertToString(),
                        Field2 = context.TaxYear == 2016 ? "22" : "3",
                        Instance = context.NextAvailableInstance
                    });
                }

                // If no amount could be summed, the copy is returned without the combined keyword.
                recordList.Add(groupClone);
            }
            else
            {
                recordList.Add(groupData);
            }
            return recordList;
        }
        
        /// <summary>
        /// It seems that only one contributing spouse could present all possible
        /// RRSP credits, which should be received by the supporting spouse.
        /// So we need to sum up all of the RRSP credits for a supporting spouse (2 or more),
        /// which are actually provided in a contributing spouse's group.
        ///
        /// The interesting thing is that an IN-1's G107E1 E2 and supposts group G5
        /// may contain undeducted contributions, but ONLY E9 of group 107 2 (the supporting group)
        /// is accessed.
        ///
        /// G107E1.E2+G107E2.E2->G107E1.E2
        ///
        /// Because we can't get/modify the year-end Spouse's own contributions,
        /// I should override the E2 and provide an undeducated amount for the current year.
        /// </summary>
        [GroupHealSpec(107, TaxTypeEnum.T1, 2016, Description =
            "Combine spouse's undeducted RRSP contributions to own's undeducted contributions")]
        internal static IEnumerable<ITaxDataItem> CombineUndeductedContr(IEnumerable<IGroupData> groups, IImportContext context)
        {
            var resultSet = new List<ITaxDataItem>();
            // The groups are wrapped in one builder so the G107 E1 and E2 groups can be pulled out
            // by header. Whatever remains is returned first.
            var root = new TaxDataBuilder(groups);
            // The group whose RRSP header has Field1 "1" becomes g107E1, and the one with Field1
            // "2" becomes g107E2. Either can be null.
            var g107E1 = TaxDataBuilder.G.CopyOrDefault(
                  root.ExtractChildFirstOrDefault<IGroupData>(g => g.GroupHeader.IsKeyword(T1VRDef.RRSP, GetField1, "1"))
              );

            var g107E2 = TaxDataBuilder.G.CopyOrDefault(
                  root.ExtractChildFirstOrDefault<IGroupData>(g => g.GroupHeader.IsKeyword(T1VRDef.RRSP, GetField1, "2"))
              );

            if (DataHealer.CheckPreCondition(() =>
                {
                    return g107E1 != null || g107E2 != null;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groups, context))
            {
                // The remaining groups go first, then g107E2 if it still has children, then g107E1
                // last.
                resultSet.AddRange(root.Children);
                // The Undeducted_Contr with Field2 "1" is taken out of g107E1 and put back at the
                // end, possibly with a new value.
                var e2 = TaxDataBuilder.K.CopyOrDefault(g107E1?.ExtractKeywordFirstOrDefault(T1VRDef.Undeducted_Contr, GetField2, "1"));

                if (g107E1 != null)
                {
                    // If g107E1 also holds Undeducted_Contr with Field2 "2", a Dummy_10121 keyword
                    // with Field1 "1" is added to it.
                    if (g107E1.ContainsKeyword(T1VRDef.Undeducted_Contr, GetField2, "2"))
                    {
                        g107E1.Add(new TaxDataBuilder.K(T1VRDef.Dummy_10121)
                        {
                            Field1 = "1",
                            Instance = context.NextAvailableInstance
                        });
                    }
                }

                if (g107E2 != null)
                {
                    // Every Undeducted_Contr keyword in g107E2 with Field2 "1" or "2" is taken out
                    // and its amount added to g107E1's E1 amount.
                    var e2s = g107E2.ExtractAllKeywords(T1VRDef.Undeducted_Contr, GetField2, "1", "2"); // find E2 from both search
                    if (e2s.Any()) // exist
                    {
                        var oldE2Value = 0m;
                        if (e2 == null)                                                    // if e2 in G107E1 is null, initiate
                        {
                            e2 = new TaxDataBuilder.K(T1VRDef.Undeducted_Contr)
                            {
                                Field1 = "0",
                                Field2 = "1",
                                Instance = context.NextAvailableInstance
                            };
                        }
                        else
                        {
                            // An existing amount is kept as the starting total. A missing or
                            // unreadable amount counts as 0.
                            oldE2Value = e2.GetDecimal(1) ?? 0;                             // if e2 exist, sum up to the decimal.
                        }
                        // Example: g107E1 has "200", and g107E2 has "300" and "100". SumAsDecimals
                        // gives 400, so the total is 600, which is written back to Field1.
                        var newE2Value = e2s.Select(k => k.Field1).SumAsDecimals();
                        if (newE2Value.HasValue)
                        {
                            oldE2Value += newE2Value.Value;                                 // add new e2 value to old e2 value
                            e2.Field1 = oldE2Value.ConvertToString();                       // overwride old e2 value
                        }
                    }

                    if (g107E2.Children.Any()) // if there is old keyword going to overwrite G2101, add back old keyword
                    {
                        resultSet.Add(g107E2);
                    }
                }

                // e2 is non-null when g107E1 had an E1 contribution or g107E2 supplied any. When
                // g107E1 is missing, a new group 107 with an RRSP header of Field1 "1" is built to
                // hold it.
                if (e2 != null) // override value only if 13406 with enum=1 exist in g107e1 or any existing in g107e2
                {
                    if (g107E1 == null)
                    {
                        g107E1 = new TaxDataBuilder.G(107, new TaxDataBuilder.K(T1VRDef.RRSP) { Field1 = "1", Instance = context.NextAvailableInstance })
                        {
                            Instance = context.NextAvailableInstance
                        };
                    }

                    g107E1.Add(e2); // add new or update existing
                }

                if (g107E1 != null) // add back G107, whatsoever
                {
                    resultSet.Add(g107E1);
                }
            }
            else
            {
                resultSet.AddRange(groups);
            }

            return resultSet;
        }

        /// <summary>
        /// Sets 'any instance' for for every occurence of 13406 keyword with enum 2
        /// if G 107 E2 is found. duplicated with s-107-1.rule
        /// </summary>
        [GroupHealSpec(107, TaxTypeEnum.T1, 2016, Description = "Set kw 10121 if G107E1 Undeducted-Contrib-E2 found")]
        internal static IEnumerable<IStructureData> Introduce10121(IStructureData source, IImportContext context)
        {
            var resultSet = new List<IStructureData>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    // The heal applies to a group-part-1 item that has an Undeducted_Contr child
                    // with a NUMBER value equal to "2".
                    return source.GetID.CompareIdentPart(PartKey.group, 1)
                        && source.GetChildren.Any(k => k.GetID.CompareIdentPart(PartKey.key, T1VRDef.Undeducted_Contr)
                            && k.GetValues.Any(v => v.Type == ValType.NUMBER && v.Value == "2"));
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), source, context))
            {
                var g107E1 = DataPort.CopyData(source);
                // The new Dummy_10121 child gets a single NUMBER value, ID 1, set to "1", and
                // empty Children and Notes lists.
                var newKeyword = new xData
                {
                    ID = CommonPort.CopyIdentifier(
                            IDT.FromSingle(IdentifierType.DataItem, PartType.part, PartKey.key, T1VRDef.Dummy_10121)),
                    Children = new List<xData>(),
                    IsRemoved = false,
                    Notes = new List<xNote>(),
                    Values = new List<xVal>()
                    {
                        new xVal
                        {
                            ID = 1,
                            Type = ValType.NUMBER,
                            Value = "1"
                        }
                    }
                };

                g107E1.Children.Add(newKeyword);
                resultSet.Add(g107E1);
            }
            else
            {
                resultSet.Add(source);
            }

            return resultSet;
        }

        [GroupHealSpec(133, TaxTypeEnum.T1, 2016, Description = "Assign page to G133[E3]")]
        internal static IEnumerable<IStructureData> HealG133_AssignPage(IStructureData source, IImportContext context)
        {
            var resultSet = new List<IStructureData>();
            // This is the group part of the identifier as an integer. The heal is skipped when
            // that part cannot be converted and initType is null.
            var initType = global::BRINEMEX.Infrastructure.Conversion.ConvertToInteger(IDT.GetVal(source.GetID, PartKey.group));

            if (DataHealer.CheckPreCondition(() =>
                {
                    return source.GetPage == null
                        && initType.HasValue;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), source, context))
            {
                var newSource = DataPort.CopyData(source);
                // Group parts 3 and 7 go to page "G133E3", and any other value goes to "G133". For
                // example, group part 7 gives "G133E3".
                newSource.Page = new[] { 3, 7 }.Contains(initType.GetValueOrDefault()) ? "G133E3" : "G133";
                resultSet.Add(newSource);
            }
            else
            {
                resultSet.Add(source);
            }

            return resultSet;
        }

        [GroupHealSpec(145, TaxTypeEnum.T1, 2016, Description = "QDrugInsurCF.m moved outside of G145")]
        internal static IEnumerable<ITaxDataItem> HealG145_ExtractQDrugInsurCF_m(IGroupData groupData, IImportContext context)
        {
            var resultSet = new List<ITaxDataItem>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    return groupData.ContainsKeyword(T1VRDef.QDrugInsurCF_m);
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                var source = TaxDataBuilder.G.Copy(groupData);
                // The first QDrugInsurCF_m keyword is lifted out of the group and emitted ahead of
                // it as a separate item.
                var e8ins = source.ExtractChildFirstOrDefault<IKeywordData>(x => x.KeywordID == T1VRDef.QDrugInsurCF_m);

                if (e8ins != null)
                {
                    resultSet.Add(e8ins);
                }

                // The group is returned after the extraction only if it still has children. If it
                // has none left, only the keyword is returned.
                if (source.Children.Any()) // if there is group contains some non-kw, put back
                {
                    resultSet.Add(source);
                }
            }
            else
            {
                resultSet.Add(groupData);
            }

            return resultSet;
        }

        [GroupHealSpec(145, TaxTypeEnum.T1, 2016, Description = "Extract Medical.m from group")]
        internal static IEnumerable<ITaxDataItem> HealG145_ExtractMedical_m(IGroupData groupData, IImportContext context)
        {
            var resultSet = new List<ITaxDataItem>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    return groupData.ContainsKeyword(T1VRDef.Medical_m);
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                var source = TaxDataBuilder.G.Copy(groupData);
                // Every Medical_m keyword is extracted. The group, if not empty, is emitted first,
                // followed by the keywords.
                var e0s = source.ExtractAllKeywords(T1VRDef.Medical_m); // the keyword itself

                if (source.Children.Any()) // if there is group contains some non-kw, put back
                {
                    resultSet.Add(source);
                }

                resultSet.AddRange(e0s);
            }
            else
            {
                resultSet.Add(groupData);
            }

            return resultSet;
        }

        [KeywordHealSpec(T1VRDef.Medical_m, TaxTypeEnum.T1, 2016, Description = "Assign keyword to page P15053*")]
        internal static IEnumerable<IStructureData> HealG145_AssignPage(IStructureData source, IImportContext context)
        {
            var resultSet = new List<IStructureData>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    return source.GetPage == null;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), source, context))
            {
                // ApplicantID is unboxed as a short here, and the page depends on it: IND2 gets
                // "P15053DEP", and any other type gets "P15053".
                var pagetype = global::BRINEMEX.Utilities.Helpers.ConvertApplicantID((short)context.GlobalValues["ApplicantID"]);
                var newSource = DataPort.CopyData(source);
                newSource.Page = pagetype == ApplicantType.IND2 ? "P15053DEP" : "P15053";
                resultSet.Add(newSource);
            }
            else
            {
                resultSet.Add(source);
            }

            return resultSet;
        }

        /// <summary>
        /// Copy over Quebec amounts to prior year work income (G49 116/117 or 120/121 (shareable))
        /// Must have 20101, 20107 are not zero, or 20105 contains actual additional amounts
        /// Must override E1, updated from client-r-48
        /// Must use G49 56 78
        /// </summary>
        [GroupHealSpec(213, TaxTypeEnum.T1, 2016, toYear = 2016, Description = "Copy Quebec amounts to prior year work income")]
        internal static IEnumerable<ITaxDataItem> HealGroup213(IGroupData groupData, IImportContext context)
        {
            var resultSet = new List<ITaxDataItem>();
            // The input group is always returned first. The heal can only append a new group after
            // it.
            resultSet.Add(groupData);
            // The 20101 and 20107 amounts are summed together. The 20105 amounts are summed with a
            // predicate that keeps only non-null positive values.
            decimal? sum = groupData.FindKeyword(T1VRDef.Quebec_Amount, GetField2, "20101", "20107").Select(GetField1).SumAsDecimals();
            decimal? qc_adjustment = groupData.FindKeyword(T1VRDef.Quebec_Amount, GetField2, "20105").Select(GetField1).SumAsDecimals(x => x != null && x > 0);
            // Enumerable.Sum over nullable decimals skips null entries. For example, sums of 1000
            // and null give 1000.
            var quebecWorkIncome = new decimal?[] { sum, qc_adjustment }.Sum();

            if (DataHealer.CheckPreCondition(() =>
                {
                    return quebecWorkIncome != null && quebecWorkIncome > 0;
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                // The new group 49 gets an Income_Hist header whose Field1 is the prior tax year.
                // For example, with TaxYear 2016 it is "2015".
                var group = new TaxDataBuilder.G(49,
                     new TaxDataBuilder.K(T1VRDef.Income_Hist)
                     {
                         Field1 = (context.TaxYear - 1).ConvertToString(),
                         Instance = context.NextAvailableInstance
                     })
                {
                    Instance = context.NextAvailableInstance
                };

                // Work_Income_QC_h carries the Quebec total, with Field2 "1" as the inline comment
                // explains.
                var newKeyword = new TaxDataBuilder.K(T1VRDef.Work_Income_QC_h)
                {
                    Field2 = "1", // P1 (shareable as the current year)
                    Field1 = quebecWorkIncome.ConvertToString(),
                    Instance = context.NextAvailableInstance
                };

                group.Add(newKeyword);
                resultSet.Add(group);
            }

            return resultSet;
        }

        [GroupHealSpec(308, TaxTypeEnum.T1, 2018, Description = "Split group at header")]
        internal static IEnumerable<ITaxDataItem> HealGroup308(IGroupData groupData, IImportContext context)
        {
            var resultSet = new List<ITaxDataItem>();

            if (DataHealer.CheckPreCondition(() =>
                {
                    // Splitting applies only when MoreThan(1) holds for the AFR_RRSP_YEAR_HIST
                    // keywords found in the group.
                    return groupData.FindKeyword(T1VRDef.AFR_RRSP_YEAR_HIST).MoreThan(1);
                }) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), groupData, context))
            {
                // Each part is a new group with the same GroupID and a new instance number. No
                // header is carried over.
                var g308 = new TaxDataBuilder.G(groupData.GroupID)
                {
                    Instance = context.NextAvailableInstance
                };

                foreach (var child in groupData.Children)
                {
                    var kw = child as IKeywordData;
                    // Each AFR_RRSP_YEAR_HIST after the first child starts a new part. For
                    // example, children A, Y1, B, Y2, C become [A], [Y1, B] and [Y2, C]. If Y1 is
                    // the first child, the parts are [Y1, B] and [Y2, C].
                    if (g308.Children.Any() && kw != null && kw.KeywordID == T1VRDef.AFR_RRSP_YEAR_HIST)
                    {
                        resultSet.Add(g308);
                        g308 = new TaxDataBuilder.G(groupData.GroupID)
                        {
                            Instance = context.NextAvailableInstance
                        };
                    }
                    g308.Add(child);
                }

                // The last part is added here because the loop only adds a part when the next
                // keyword of that kind begins.
                if (g308.Children.Any())
                {
                    resultSet.Add(g308);
                }
            }
            else
            {
                resultSet.Add(groupData);
            }

            return resultSet;
        }

        /// <summary>
        /// A null-safe Field1 selector, passed as a method group to the ContainsKeyword,
        /// FindKeyword and ExtractAllKeywords helpers. A null keyword yields null.
        /// </summary>
        private static string GetField1(IKeywordData keyword)
        {
            if (keyword == null)
            {
                return null;
            }
            return keyword.Field1;
        }

        /// <summary>
        /// A null-safe Field2 selector, used the same way as GetField1 for enum matching.
        /// </summary>
        private static string GetField2(IKeywordData keyword)
        {
            if (keyword == null)
            {
                return null;
            }
            return keyword.Field2;
        }

        /// <summary>
        /// A writable IBinaryRecord whose constructor copies the five properties, so a heal can
        /// change Field1 or Field2 on the new instance without touching the input record.
        /// </summary>
        protected class BinaryRecord : IBinaryRecord
        {
            public BinaryRecord(IBinaryRecord other)
            {
                Field1 = other.Field1;
                Field2 = other.Field2;
                ID = other.ID;
                Note = other.Note;
                OtherText = other.OtherText;
            }

            public string Field1 { get; set; }

            public string Field2 { get; set; }

            public int ID { get; set; }

            public string Note { get; set; }

            public string OtherText { get; set; }
        }
    }
}
