/*
 * Imports structure data from an XML document in the provider's stream. The document can first be
 * pruned of empty entries. It is then deserialized and aligned against the structure supplied by
 * the import context. An InstanceGenerator seeded from the highest "i" attribute, or from the
 * context's next available instance, is passed to the alignment. Exceptions raised during the
 * import are handed to ConversionException.ThrowHelper with GeneralException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.DataAlignment;
using BRINEMEX.IO.Tools;
using BRINEMEX.Portable.Data;

namespace BRINEMEX.IO.Conversions.BRINEMEX
{
    public class StructureDataXmlPartialImporter : BasePartialImporter
    {
        #region Constructors

        public StructureDataXmlPartialImporter(string name)
            : base(name)
        { }

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to false, which leaves the XML untouched before deserialization.
        /// </summary>
        public bool RemoveEmptyEntries { get; set; }

        #endregion

        #region Implementation: BasePartialImporter

        public override IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
        {
            if (!IsSupported(provider))
            {
                throw new ConversionException(ConversionErrorCode.UnsupportedFormat);
            }
            var datas = new List<IStructureData>();
            try
            {
                var source = ReadXml(provider, context);
                // Pruning runs before the generator is seeded and before deserialization, so
                // removed elements neither count toward the instance maximum nor become data.
                _RemoveEmptyEntries(source);
                var generator = _SetupInstanceGenerator(source, context);
                var allStructure = ConversionCore.GetAllStructure(context);
                var allData = KeywordFactory.DeSerializeData(source);
                var results = AlignModel.Align(allStructure, allData, generator);
                datas.AddRange(results);
            }
            catch (Exception e)
            {
                ConversionException.ThrowHelper(ConversionErrorCode.GeneralException, e);
            }
            return datas;
        }

        #endregion

        #region Implementation

        protected virtual InstanceGenerator _SetupInstanceGenerator(XElement source, IImportContext context)
        {
            // Max skips null conversions and yields null when no element has an "i" attribute, and
            // that null falls back to 1. For example, "i" values of 2 and 7 with a next available
            // instance of 4 give 7; no "i" attributes and a next instance of 0 give 1.
            var instances = Math.Max(source.DescendantsAndSelf().Select(x => Conversion.ConvertToInteger(x.Attribute("i")?.Value)).Max() ?? 1, context.NextAvailableInstance);
            return new InstanceGenerator(instances); 
        }

        protected virtual XElement ReadXml(IFileProviderEx provider, IImportContext context)
        {
            XElement source = null;
            if (provider != null && provider.UnderlyingStream != null)
            {
                try
                {
                    // The position is reset before reading and again in finally, so whatever reads
                    // this stream next starts at the beginning.
                    provider.UnderlyingStream.Position = 0;
                    var settings = new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Parse,
                        XmlResolver = null,
                        IgnoreWhitespace = true,
                        MaxCharactersFromEntities = 10000000
                    };
                    using (var reader = XmlReader.Create(provider.UnderlyingStream, settings))
                    {
                        source = XElement.Load(reader);
                    }
                }
                catch (Exception e)
                {
                    ConversionException.ThrowHelper(ConversionErrorCode.GeneralException, e);
                }
                finally
                {
                    provider.UnderlyingStream.Position = 0;
                }
            }
            return source;
        }

        protected void _RemoveEmptyEntries(XElement source)
        {
            if (RemoveEmptyEntries)
            {
                // Empty V elements go first, so an S element that held only empty values can then
                // match the second rule: its Items child is an empty element and it has no direct
                // V children.
                _PruneXml(source, x => x.Name == "V" && string.IsNullOrEmpty(x.Value));
                _PruneXml(source, x =>
                {
                    if (x.Name == "S")
                    {
                        if (x.Element("Items")?.IsEmpty == true)
                        {
                            return !x.Elements("V").Any();
                        }
                    }
                    return false;
                });
            }
        }

        private static void _PruneXml(XElement source, Func<XElement, bool> predicate)
        {
            // Repeats until no descendant matches, so elements that match only after an earlier
            // removal are removed too; the root itself is never removed.
            while (source.Descendants().Any(predicate))
            {
                source.Descendants().Where(predicate).Remove();
            }
        }

        #endregion
    }
}
