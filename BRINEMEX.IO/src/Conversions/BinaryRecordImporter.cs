using System;
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;

using BRINEMEX.Factory;
using BRINEMEX.Keywords;
using BRINEMEX.Keywords.Binary;

namespace BRINEMEX.IO.Conversions {
    /// <summary>
    /// A data extraction source instance.
    /// </summary>
    public abstract class BinaryRecordImporter : BasePartialImporter {

        #region Constructors
        /// <summary>
        /// Standard class constructor, assigns <see cref="P:Name" />.
        /// </summary>
        public BinaryRecordImporter( String name ) : base(name) {
        }
        #endregion

        /// <summary>
        /// Implements the parsing of the instance records 
        /// </summary>
        /// <exception cref="ConversionException">Primary conversion error
        /// source.</exception>
        /// <exception cref="ConversionErrorCode.UnknownFileType"/>
        public override IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context) {

            // Provider is checked before any reading, so an unmatched source fails with
            // UnknownFileType rather than a parse error.
            if (!this.IsSupported(provider)) {
                throw new ConversionException(ConversionErrorCode.UnknownFileType);
            }

            var results = new List<IStructureData>();

            // pass i
            var records = this.ReadRecords(provider, context).ToList();
            ConversionCore.TraceRecordCollection("read", records);

            // With no records the later passes are skipped and an empty list is returned, never
            // null.
            if (records.Any()) {

                // pass ii
                var healedRecords = this.HealRecords(records, context).ToList();
                ConversionCore.TraceRecordCollection("healed", healedRecords);

                // Reset the number of data collected from the source.
                context.NextAvailableInstance = healedRecords.Count();

                // pass iii
                var dictionary = ConversionCore.GetKeywordDictionary(context);

                // Passes iii to vi run in this order because each consumes the previous pass's
                // output; record healing must precede conversion since conversion reads the healed
                // records.
                var taxData = this.ConvertRecordsToTaxData(healedRecords, context);
                ConversionCore.TraceTaxData("converted", taxData, dictionary);

                // pass iv
                var healedTaxData = this.HealTaxData(taxData, context);
                ConversionCore.TraceTaxData("healed", healedTaxData, dictionary);

                // pass v
                var converted = this.ConvertTaxData(healedTaxData, context).ToList();

                // pass vi
                var healed = this.HealStructureData(converted, context).ToList();
                ConversionCore.TraceData(healed);

                results.AddRange(healed);
            }

            return results;
        }

        /// <summary>
        /// A virtual placeholder for inheriting binary record importer instances.
        /// Returns a <see cref="System.Collections.Generic.IEnumerable"/>
        /// collection of <see cref="BRINEMEX.Keywords.Binary.IBinaryRecord"/> items which
        /// are either deserialized subject to the rules of the external source or the
        /// implementing application, or procedurally generated.
        /// <br/>
        /// Override this method to change the record interpretation rules.
        /// </summary>
        protected virtual IEnumerable<IBinaryRecord> HealRecords(IEnumerable<IBinaryRecord> records, IImportContext context) {
            // Default pass-through; null input becomes an empty sequence so the caller's ToList
            // never throws.
            return records ?? Enumerable.Empty<IBinaryRecord>();
        }

        /// <summary>
        /// A virtual placeholder for inheriting binary record importer instances.
        /// Returns an <see cref="ITaxDataItem"/> instance consisting of keywords
        /// that are subordinate to the records returned by the not-virtual and not
        /// overriden caller <see cref="ReadRecords"/>.
        /// </summary>
        /// <param name="records">A not null and not empty <see cref="IEnumerable"/>
        /// collection consisting of <see cref="IBinaryRecord"/> instances returned
        /// by the not-virtual and non-overriden call to <see cref="ReadRecords"/>.
        /// </param>
        /// <param name="context">A current instance of <see cref="IImportContext"/>.</param>
        protected virtual ITaxDataItem ConvertRecordsToTaxData(IEnumerable<IBinaryRecord> records, IImportContext context) {
            // The keyword dictionary is fetched again from the context, so it must give the same
            // dictionary used for tracing in Import.
            return (BinaryBaseReader.Read(new MemoryBinaryRecordReader(ConversionCore.GetKeywordDictionary(context), records)));
        }

        /// <summary>
        /// A virtual placeholder for inheriting binary record importer instances.
        /// Intended to run over and rebalance or fix missing blocks of data using
        /// application-specific parsing rules.
        /// </summary>
        /// <param name="taxData">A not null and not empty <see cref="ITaxDataItem"/> item
        /// containing nested fields that describe a target tax filing.</param>
        /// <param name="context">A current instance of <see cref="IImportContext"/>.</param>
        protected virtual ITaxDataItem HealTaxData(ITaxDataItem taxData, IImportContext context) {

            // The healed container always starts at instance 1 and is returned even when taxData
            // is null, giving an empty item instead of null.
            var healedTaxData = new TaxDataBuilder { Instance = 1 };

            if (taxData != null) {

                foreach( var item in taxData.Children ) {

                    // Each child is dispatched by its Type code; the as-cast gives null to the
                    // healer if the item's runtime type does not match the code.
                    switch (item.Type) {
                        
                        case TaxItemType.AltJ:
                            healedTaxData.AddRange(this.HealAltJData(item as IAltJData, context));
                            break;
                        
                        case TaxItemType.Group:
                            healedTaxData.AddRange(this.HealGroupData(item as IGroupData, context));
                            break;

                        case TaxItemType.Keyword:
                            healedTaxData.AddRange(this.HealKeywordData(item as IKeywordData, context));
                            break;

                        case TaxItemType.SubGroup:
                            healedTaxData.AddRange(this.HealSubGroupData(item as ISubGroupData, context));
                            break;

                        default:
                            // Items with any other type code are dropped from the healed result,
                            // only traced.
                            ConversionCore.TraceVerboseMessage("Unsupported tax item '{0}'", item.Type);
                            break;
                    }
                }
            }

            return healedTaxData;
        }

        /// <summary>
        /// A virtual placeholder for inheriting binary record importer instances.
        /// Intended to run over and rebalance or fix missing blocks of data using
        /// application-specific parsing rules.
        /// </summary>
        protected virtual IEnumerable<ITaxDataItem> HealGroupData(IGroupData groupData, IImportContext context) {
            yield return groupData;
        }

        /// <summary>
        /// A virtual placeholder for inheriting binary record importer instances.
        /// Intended to run over and rebalance or fix missing blocks of data using
        /// application-specific parsing rules.
        /// </summary>
        protected virtual IEnumerable<ITaxDataItem> HealSubGroupData(ISubGroupData subGroupData, IImportContext context) {
            yield return subGroupData;
        }

        /// <summary>
        /// A virtual placeholder for inheriting binary record importer instances.
        /// Intended to run over and rebalance or fix missing blocks of data using
        /// application-specific parsing rules.
        /// </summary>
        protected virtual IEnumerable<ITaxDataItem> HealKeywordData(IKeywordData keywordData, IImportContext context) {
            yield return keywordData;
        }

        /// <summary>
        /// A virtual placeholder for inheriting binary record importer instances.
        /// Intended to run over and rebalance or fix missing blocks of data using
        /// application-specific parsing rules.
        /// </summary>
        protected virtual IEnumerable<IAltJData> HealAltJData(IAltJData altJData, IImportContext context) {
            yield return altJData;
        }

        /// <summary>
        /// A virtual placeholder for inheriting binary record importer instances.
        /// Intended to run over and rebalance or fix missing blocks of data using
        /// application-specific parsing rules.
        /// </summary>
        protected virtual IEnumerable<IStructureData> HealStructureData(IEnumerable<IStructureData> source, IImportContext context) {
            // Each item may expand to zero or more items; a null source yields an empty sequence.
            return (source?.SelectMany(x => this.HealThisStructureData(x, context))) ?? Enumerable.Empty<IStructureData>();
        }

        /// <summary>
        /// A virtual placeholder for inheriting binary record importer instances.
        /// Intended to run over and rebalance or fix missing blocks of data using
        /// application-specific parsing rules.
        /// </summary>
        protected virtual IEnumerable<IStructureData> HealThisStructureData( IStructureData source, IImportContext context ) {
            yield return source;
        }

        /// <summary>
        /// A virtual placeholder for inheriting binary record importer instances.
        /// Intended to serialize ready <see cref="ITaxDataItem"/> instances
        /// resultant from parsing <see cref="IBinaryRecord"/> items.
        /// </summary>
        protected virtual IEnumerable<IStructureData> ConvertTaxData( ITaxDataItem taxData, IImportContext context ) {
            // Tax type and year come from the context, not the provider, so they must be set on
            // the context before this pass.
            return (KeywordFactory.DeSerializeTaxData(context.TaxType, context.TaxYear, taxData));
        }

        /// <summary>
        /// A virtual placeholder for inheriting binary record importer instances.
        /// Returns a <see cref="System.Collections.Generic.IEnumerable"/>
        /// collection of <see cref="BRINEMEX.Keywords.Binary.IBinaryRecord"/> instances
        /// which are either deserialized subject to the rules of the external
        /// source, or the implementing application.
        /// </summary>
        protected abstract IEnumerable<IBinaryRecord> ReadRecords( IFileProviderEx provider, IImportContext context );
    }
}
