using System;
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords;
using BRINEMEX.Keywords.Binary;

namespace BRINEMEX.IO.Conversions
{
    /// <summary>
    /// An base importer that reads tax data and converts it into structures
    /// </summary>
    public abstract class TaxDataImporter : BasePartialImporter
    {
        /// <summary>
        /// Reads the tax data from the provider
        /// </summary>
        protected abstract ITaxDataItem ReadTaxData(IFileProviderEx provider, IImportContext context);

        /// <summary>
        /// Initializes a new instance of the <see cref="TaxDataImporter" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        protected TaxDataImporter(string name) : base(name) { }

        /// <summary>
        /// Final chance to edit tax data before processing.
        /// </summary>
        protected virtual ITaxDataItem HealTaxData(ITaxDataItem taxData, IImportContext context)
        {
            // The rebuilt tree takes only the top-level children of the read data; unknown item
            // types are dropped.
            var builder = new TaxDataBuilder() { Instance = 1 };
            if (taxData != null)
            {
                foreach (var item in taxData.Children)
                {
                    switch (item.Type)
                    {
                        case TaxItemType.AltJ:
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
            // Any deserialization failure is traced and raised as a conversion error, as the other
            // importers raise it.
            var data = new List<IStructureData>();
            try
            {
                data.AddRange(KeywordFactory.DeSerializeTaxData(context.TaxType, context.TaxYear, taxData));
            }
            catch (Exception ex)
            {
                ConversionCore.TraceVerboseMessage(ex.ToString());
                throw new ConversionException(ConversionErrorCode.GeneralException, ex);
            }
            return data;
        }

        /// <summary>
        /// Final chance to edit the structure before processing.
        /// </summary>
        protected virtual IEnumerable<IStructureData> HealStructureData(IEnumerable<IStructureData> source, IImportContext context)
        {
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
            // Unsupported providers raise an error rather than returning nothing.
            if (!IsSupported(provider))
            {
                throw new ConversionException(ConversionErrorCode.PartialImporterNotSupported);
            }

            var data = new List<IStructureData>();
            var taxData = ReadTaxData(provider, context);
            // Null tax data gives an empty result and skips all healing and tracing.
            if (taxData != null)
            {
                // The store is looked up by the context's tax type and year for each trace call.
                ConversionCore.TraceTaxData("read", taxData, StoreFactory.GetStore(context.TaxType, context.TaxYear).KeywordDictionary);

                var healedTaxData = HealTaxData(taxData, context);
                ConversionCore.TraceTaxData("healed", healedTaxData, StoreFactory.GetStore(context.TaxType, context.TaxYear).KeywordDictionary);

                // Materialized so the trace and the healing step see the same list.
                var converted = ConvertTaxData(healedTaxData, context).ToList();
                ConversionCore.TraceData(converted, "read");
                var healed = HealStructureData(converted, context).ToList();
                ConversionCore.TraceData(healed, "healed");
                data.AddRange(healed);
            }

            return data;
        }
    }
}
