/*
 * Converts one tax year's AFR XML with a year-specific XSLT resource into WIGL text, which the
 * WiglTextImporter base turns into binary records. The other overrides are healing hooks.
 * HealRecords tracks group and subgroup IDs while routing records, HealGroupData sends a few group
 * numbers to DataHealerT1, and HealStructureData renumbers one structure instance. TaxYear is
 * fixed at construction and gates both IsSupported and the resource lookup.
 */
namespace Modules.T1.Conversions.AFR
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Linq;
    using System.Xml.Xsl;

    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Infrastructure.Interfaces.Providers;
    using BRINEMEX.Infrastructure.Keywords;
    using BRINEMEX.IO;
    using BRINEMEX.IO.Conversions;
    using BRINEMEX.IO.Tools;
    using BRINEMEX.Keywords.Binary;
    using BRINEMEX.Portable;
    using BRINEMEX.Portable.Data;
    using BRINEMEX.Utilities;
    using BRINEMEX.Utilities.Tools;

    /// <summary>
    /// Importer for converting AFR file to IncomeTaxDataItem.
    /// </summary>
    public class AFRImporter : WiglTextImporter
    {
        protected const string PageInstanceStartArg = "PageInstanceStart";

        /// <summary>
        /// Defaults to returning null, which ReadWiglString treats as an unsupported year; the
        /// constructor replaces it with a loader bound to the given year.
        /// </summary>
        protected Func<XTransform> GetXSL = () => null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">
        /// Importer name.
        /// </param>
        public AFRImporter(string name, short year)
            : base(name)
        {
            this.TaxYear = year;
            // The loader fetches and compiles the stylesheet anew on every call, and a null
            // resource yields null instead of a transform.
            GetXSL = () =>
            {
                string resourceName = GetResourceName(year);
                var resource = Configure.LibraryProvider.GetResource(
                    $"{ TaxTypeEnum.Personal }",
                    year,
                    resourceName)
                    .GetBytes();
                XTransform result;

                if (resource != null)
                {
                    using (MemoryStream stream = new MemoryStream(resource))
                    {
                        result = new XTransform(stream, new XsltSettings(), null);    
                    }
                }
                else
                {
                    return null;
                }
                return result;
            };
        }

        public override bool IsSupported(IFileProviderEx provider)
        {
            // An importer built for 2018 rejects a 2019 provider even when the base accepts the
            // file.
            return base.IsSupported(provider) && provider.TaxYear == TaxYear;
        }

        protected override string ReadWiglString(IFileProviderEx provider, IImportContext context)
        {
            if (!this.IsSupported(provider))
            {
                throw new ConversionException(ConversionErrorCode.UnsupportedConversion);
            }

            string wigl = null;
            try
            {
                // This checks the context's year against Configure.ActiveYears, separately from
                // the provider year already matched in IsSupported.
                if (!Configure.IsActiveYear(context.TaxYear))
                {
                    throw new ConversionException(ConversionErrorCode.UnsupportedTaxYear, $"{ context.TaxYear }");
                }
                XTransform xsl = GetXSL?.Invoke();
                if (xsl == null)
                {
                    throw new ConversionException(ConversionErrorCode.UnsupportedTaxYear);
                }
                XsltArgumentList args = new XsltArgumentList();
                args.AddParam(PageInstanceStartArg, string.Empty, "0");
                var source = XDocument.Load(provider.UnderlyingStream);
                wigl = xsl.TransformToText(source, args);
                ConversionCore.TraceData("wigl", wigl, WiglTextImporter.WiglBeautifier);
            }
            catch (Exception ex)
            {
                throw new ConversionException(ConversionErrorCode.ParserInternalError, ex);
            }
            return wigl;
        }

        protected override IEnumerable<IBinaryRecord> HealRecords(IEnumerable<IBinaryRecord> records, IImportContext context)
        {
            // Group tracking is written into a clone of the context, and that clone is what builds
            // the keyword dictionary and what the DataHealerT1 helpers receive.
            IImportContext result = context.Clone();
            result.GlobalValues.Add("GroupID", null);
            List<IBinaryRecord> healedRecords = new List<IBinaryRecord>();
            MemoryBinaryRecordReader reader = new MemoryBinaryRecordReader(ConversionCore.GetKeywordDictionary(result), records);
            while (reader.MoveToNextRecord())
            {
                var unhealed = reader.Current;

                switch (unhealed.ID)
                {
                    // Headers store the integer from Field1 as the current group or subgroup ID
                    // and sentinels set it back to null, so helpers called for records in between
                    // see the enclosing IDs.
                    case ReservedKeywordID.GROUP_HEADER:
                        result.GlobalValues["GroupID"] = Conversion.ConvertToInteger(unhealed.Field1);
                        healedRecords.Add(unhealed);
                        break;
                    case ReservedKeywordID.GROUP_SENTINEL:
                        result.GlobalValues["GroupID"] = null;
                        healedRecords.Add(unhealed);
                        break;
                    case ReservedKeywordID.SUB_GROUP_HEADER:
                        result.GlobalValues["SGroupID"] = Conversion.ConvertToInteger(unhealed.Field1);
                        healedRecords.Add(unhealed);
                        break;
                    case ReservedKeywordID.SUB_GROUP_SENTINEL:
                        result.GlobalValues["SGroupID"] = null;
                        healedRecords.Add(unhealed);
                        break;
                    // The page helper receives the reader itself rather than the current record,
                    // and whatever it returns goes to the output in place of that record.
                    case ReservedKeywordID.CURSPOR_POSITION:
                        healedRecords.AddRange(DataHealerT1.IgnorePageIfEmpty(reader, result));
                        break;
                    // Issuer records go through DataHealerT1.SkipRecord, and only what it returns
                    // is kept.
                    case T1VRDef.RRSP_Issuer:
                        healedRecords.AddRange(DataHealerT1.SkipRecord(unhealed, result));
                        break;
                    default:
                        healedRecords.Add(unhealed);
                        break;
                }
            }

            return healedRecords;
        }

        protected override IEnumerable<ITaxDataItem> HealGroupData(IGroupData groupData, IImportContext context)
        {
            List<ITaxDataItem> results = new List<ITaxDataItem>();
            try
            {
                // Groups 1, 92 and 308 have dedicated healers; every other group uses the base
                // behaviour.
                switch (groupData.GroupID)
                {
                    case 1:
                        results.AddRange(DataHealerT1.HealG1_CppEarnInQc(groupData, context));
                        break;
                    case 92:
                        results.AddRange(DataHealerT1.HealG92_EIB_Rate(groupData, context));
                        break;
                    case 308:
                        results.AddRange(DataHealerT1.HealGroup308(groupData, context));
                        break;
                    default:
                        results.AddRange(base.HealGroupData(groupData, context));
                        break;
                }
            }
            catch
            {
                results.Add(groupData);
            }
            return results;
        }

        protected override IEnumerable<IStructureData> HealStructureData(IEnumerable<IStructureData> source, IImportContext context)
        {
            var healer = new StructureDataHealer();
            // The rule matches structures whose instance part is 54 and gives each a new instance
            // from context.NextAvailableInstance; the unchecked cast wraps values beyond the short
            // range instead of throwing.
            healer.AddRule(@"Renumber S54",
                (s) => s.GetID.CompareIdentPart(BRINEMEX.Infrastructure.Enums.PartKey.Instance, 54), // cond
                (s) => s.ID.Instance = unchecked((short)context.NextAvailableInstance)); // func
            // Healing runs on the result of DataPort.CopyDatas, and the healer's notes are
            // discarded.
            return healer.Heal(DataPort.CopyDatas(source), note => { });
        }

        /// <summary>
        /// TaxYear.
        /// </summary>
        protected short TaxYear { get; }

        /// <summary>
        /// Year 2019 gives CRATOWIGL2019.XSL, which the constructor's loader requests under the
        /// Personal tax type.
        /// </summary>
        protected static string GetResourceName(short year)
        {
            return string.Format("CRATOWIGL{0}.XSL", year);
        }
    }
}
