using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords;
using BRINEMEX.Keywords.Binary;

namespace BRINEMEX.IO.Conversions
{
    /// <summary>
    /// An base importer that takes raw bytes, converts them to keyword records and then into structures
    /// </summary>
    public abstract class KeywordBufferImporter : BasePartialImporter
    {
        /// <summary>
        /// Reads the bytes from the provider that represent a byte array of keyword records
        /// </summary>
        protected abstract byte[] ReadBytes(IFileProviderEx provider, IImportContext context);

        /// <summary>
        /// Initializes a new instance of the <see cref="KeywordBufferImporter" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        protected KeywordBufferImporter(string name) : base(name) { }

        /// <summary>
        /// Converts the bytes into keyword binary records
        /// </summary>
        protected virtual IEnumerable<IBinaryRecord> ConvertBytesToRecords(byte[] bytes, IImportContext context)
        {
            // Null or empty bytes give an empty list rather than null, so later stages can
            // enumerate safely.
            var data = new List<IBinaryRecord>();
            if (bytes != null && bytes.Length > 0)
            {
                using (var stream = new MemoryStream(bytes))
                using (var reader = new BinaryReader(stream, BinaryHelper.LegacyEncoding))
                {
                    // Records are copied into the list before the reader and stream are disposed.
                    data.AddRange(BinaryBaseReader.GetRecords(ConversionCore.GetKeywordDictionary(context), reader));
                }
            }
            return data;
        }

        /// <summary>
        /// Final chance after reading the keyword records to edit before processing
        /// </summary>
        protected virtual IEnumerable<IBinaryRecord> HealRecords(IEnumerable<IBinaryRecord> records, IImportContext context)
        {
            // Overrides may drop, add or change records; a null result is treated as no records.
            return records ?? Enumerable.Empty<IBinaryRecord>();
        }

        /// <summary>
        /// Converts keyword binary records into tax data
        /// </summary>
        protected virtual ITaxDataItem ConvertRecordsToTaxData(IEnumerable<IBinaryRecord> records, IImportContext context)
        {
            return BinaryBaseReader.Read(new MemoryBinaryRecordReader(ConversionCore.GetKeywordDictionary(context), records));
        }

        /// <summary>
        /// Final chance to edit tax data before processing.
        /// </summary>
        protected virtual ITaxDataItem HealTaxData(ITaxDataItem taxData, IImportContext context)
        {
            // The healed tree is rebuilt from the top-level children only, so anything on the root
            // item besides its children is not carried over.
            var builder = new TaxDataBuilder() { Instance = 1 };
            if (taxData != null)
            {
                foreach (var item in taxData.Children)
                {
                    switch (item.Type)
                    {
                        case TaxItemType.AltJ:
                            // Each heal hook may return zero, one or many items, letting overrides
                            // remove or split entries.
                            builder.AddRange(HealAltJData(item as IAltJData, context));
                            break;
                        case TaxItemType.Group:
                            builder.AddRange(HealGroupData(item as IGroupData, context));
                            break;
                        case TaxItemType.Keyword:
                            builder.AddRange(HealKeywordData(item as IKeywordData, context));
                            break;
                        case TaxItemType.SubGroup:
                            builder.AddRange(HealSubGroupData(item as ISubGroupData, context));
                            break;
                        default:
                            // Unknown item types are traced and dropped from the rebuilt tree.
                            ConversionCore.TraceVerboseMessage("Unsupported tax item '{0}'", item.Type);
                            break;
                    }
                }
            }
            return builder;
        }

        /// <summary>
        /// Final chance to edit an group tax data item before processing.
        /// </summary>
        protected virtual IEnumerable<ITaxDataItem> HealGroupData(IGroupData groupData, IImportContext context)
        {
            yield return groupData;
        }

        /// <summary>
        /// Final chance to edit an group tax data item before processing.
        /// </summary>
        protected virtual IEnumerable<ITaxDataItem> HealSubGroupData(ISubGroupData subGroupData, IImportContext context)
        {
            yield return subGroupData;
        }

        /// <summary>
        /// Final chance to edit an group tax data item before processing.
        /// </summary>
        protected virtual IEnumerable<ITaxDataItem> HealKeywordData(IKeywordData keywordData, IImportContext context)
        {
            yield return keywordData;
        }

        /// <summary>
        /// Final chance to edit an group tax data item before processing.
        /// </summary>
        protected virtual IEnumerable<IAltJData> HealAltJData(IAltJData altJData, IImportContext context)
        {
            yield return altJData;
        }

        /// <summary>
        /// Converts tax data to structures
        /// </summary>
        protected virtual IEnumerable<IStructureData> ConvertTaxData(ITaxDataItem taxData, IImportContext context)
        {
            // Exceptions from deserialization propagate here as they are; the tax data importer
            // wraps them in a conversion error.
            return KeywordFactory.DeSerializeTaxData(context.TaxType, context.TaxYear, taxData);
        }

        /// <summary>
        /// Final chance to edit the structure before processing.
        /// </summary>
        protected virtual IEnumerable<IStructureData> HealStructureData(IEnumerable<IStructureData> source, IImportContext context)
        {
            // Each structure can expand to several or none; a null source yields an empty
            // sequence.
            return source?.SelectMany(x => HealThisStructureData(x, context)) ?? Enumerable.Empty<IStructureData>();
        }

        /// <summary>
        /// Final chance to edit the structure before processing.
        /// </summary>
        protected virtual IEnumerable<IStructureData> HealThisStructureData(IStructureData source, IImportContext context)
        {
            yield return source;
        }

        /// <summary>
        /// Execute the importer.
        /// </summary>
        public override IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
        {
            // Calling Import on an unsupported provider is an error, not an empty result.
            if (!IsSupported(provider))
            {
                throw new ConversionException(ConversionErrorCode.PartialImporterNotSupported);
            }

            var data = new List<IStructureData>();
            var bytes = ReadBytes(provider, context);
            // No bytes means no structures and the context's next instance is left unchanged.
            if (bytes != null && bytes.Length > 0)
            {
                var dictionary = ConversionCore.GetKeywordDictionary(context);

                // Materialized so the trace and the healing step see the same records without
                // re-reading.
                var records = ConvertBytesToRecords(bytes, context).ToList();
                ConversionCore.TraceRecordCollection("read", records);
                records = HealRecords(records, context).ToList();
                ConversionCore.TraceRecordCollection("healed", records);

                // reset the next available instance
                context.NextAvailableInstance = records.Count();

                var taxData = ConvertRecordsToTaxData(records, context);
                ConversionCore.TraceTaxData("converted", taxData, dictionary);
                taxData = HealTaxData(taxData, context);
                ConversionCore.TraceTaxData("healed", taxData, dictionary);

                // Materialized before healing so overrides receive a fixed list.
                var converted = ConvertTaxData(taxData, context).ToList();
                var healed = HealStructureData(converted, context).ToList();
                ConversionCore.TraceData(healed);
                data.AddRange(healed);
            }

            return data;
        }
    }
}
