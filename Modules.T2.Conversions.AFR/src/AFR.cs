/*
 * Loads an XML tax data document into a file provider and wires that provider into an import
 * factory. A prototype from CreatePrototype has no UnderlyingStream, and only such a provider may
 * call LoadFile or LoadFromStream. A successful load returns a new provider built from the
 * prototype, and the prototype itself stays unloaded. The namespace of the document's root data
 * element gives the tax year, and the parsed document, its namespace, its year-end date and its
 * encoding are kept on the new provider. AFRImportFactory pairs a prototype built by name with a
 * single BaseAFRImporter, which it hands out both as importer and as converter.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Conversions;
using BRINEMEX.Utilities.Tools;

using Modules.T2.Conversions.AFR.Extensions;


namespace Modules.T2.Conversions.AFR
{
    [DebuggerDisplay("{SourceIdentifier,nq}")]
    public class AFRFileProvider : BaseFileProviderEx
    {
        /// <summary>
        /// Sets the tax type to T2 on prototypes built by name.
        /// </summary>
        protected AFRFileProvider(string name)
            : base(name)
        {
            TaxType = TaxTypeEnum.T2;
        }

        /// <summary>
        /// Builds a loaded provider from a prototype for one user; LoadFromStream then fills the
        /// loaded fields through an object initializer.
        /// </summary>
        protected AFRFileProvider(BaseFileProviderEx other, Guid userID)
            : base(other, userID)
        {
        }


        #region fields

        /// <summary>
        /// The constructors are protected, so outside derived classes this is the way to get a
        /// provider; the factory's base receives a lambda that calls it.
        /// </summary>
        public static AFRFileProvider CreatePrototype(string name) => new AFRFileProvider(name);

        /// <summary>
        /// The year namespace
        /// </summary>
        public string YearNamespace { get; private set; }

        /// <summary>
        /// Set only on providers returned by LoadFromStream; a prototype leaves it null.
        /// </summary>
        internal XDocument Document { get; private set; }
        /// <summary>
        /// Filled from GetDocumentYearEnd; it stays null when the document has no year-end element.
        /// </summary>
        internal DateTime? DocumentYearEnd { get; private set; }

        #endregion fields


        #region IFileProviderEx

        /// <summary>
        /// Returns null when the file cannot be read into memory or when the stream is not a
        /// recognised document; loading twice on one provider throws.
        /// </summary>
        public override IFileProviderEx LoadFile(Guid userID, string filePath, SecureString spwd = null)
        {
            if (UnderlyingStream != null)
                throw new InvalidOperationException();

            IFileProviderEx provider = null;

            if (TryLoadFileIntoMemory(filePath, out MemoryStream ms))
            {
                try
                {
                    provider = LoadFromStream(userID, ms, spwd);
                }
                catch (Exception)
                {
                    provider = null;
                }
                finally
                {
                    // Disposed only on failure: on success the memory stream becomes the returned
                    // provider's UnderlyingStream and must stay open.
                    if (provider == null)
                    {
                        ms?.Dispose();
                        ms = null;
                    }
                }
            }

            return provider;
        }

        public override IFileProviderEx LoadFromStream(Guid userID, Stream sourceStream, SecureString spwd = null)
        {
            if (UnderlyingStream != null)
                throw new InvalidOperationException();

            IFileProviderEx provider = null;

            if (sourceStream != null)
            {
                try
                {
                    // The stream itself is stored on the new provider, so it is not disposed here.
                    using (StreamBookmark.Rewind(sourceStream))
                    {
                        var data = XDocument.Load(sourceStream);
                        // The XPath matches the root element's local name at any depth and with
                        // any prefix. If no such element exists, namespace-uri of an empty
                        // node-set is an empty string.
                        var ns = data
                            .XPathEvaluate($"namespace-uri(descendant-or-self::*[local-name()='{AFRSpec.RootElement}'])")
                            .ConvertToString();
                        // Checked only in debug builds; release builds go on, and GetYear then
                        // yields null.
                        Debug.Assert(!string.IsNullOrEmpty(ns));

                        // An unknown namespace gives null, so no provider is built and null is
                        // returned.
                        var year = AFRSpec.GetYear(ns);
                        if (year != null)
                        {
                            var yearEnd = GetDocumentYearEnd(data);
                            if (yearEnd != null)
                            {
                                // A debug-only check; release builds keep the year from the
                                // namespace even when the year-end date falls in another year.
                                Debug.Assert(yearEnd.Value.Year == year.Value, "Year spec conflict");
                            }

                            // An unknown encoding name makes GetEncoding throw, and the catch
                            // below turns that into a null result.
                            var encoding = !string.IsNullOrEmpty(data.Declaration?.Encoding) ? Encoding.GetEncoding(data.Declaration.Encoding) : Encoding.UTF8;

                            provider = new AFRFileProvider(this, userID)
                            {
                                TaxYear = year.Value,

                                UnderlyingStream = sourceStream,
                                UnderlyingStreamEncoding = encoding,

                                YearNamespace = ns,

                                Document = data,
                                DocumentYearEnd = yearEnd,
                            };
                        }
                    }
                }
                catch (Exception)
                {
                    // Parse, XPath and encoding errors all end here, so a caller only sees null
                    // and never the cause.
                    provider = null;
                }
            }

            return provider;
        }

        /// <summary>
        /// Takes the first element in document order whose local name matches, in any namespace,
        /// and converts its text to a nullable date.
        /// </summary>
        private static DateTime? GetDocumentYearEnd(XDocument data) => 
            (data.Descendants()
                .FirstOrDefault(x => x.Name.LocalName == AFRSpec.YearEndElement)?.Value)
                .ConvertToDateNull();

        #endregion IFileProviderEx
    }


    /// <summary>
    /// Hands out one importer instance for all calls and builds providers through the prototype
    /// lambda given to the base.
    /// </summary>
    public class AFRImportFactory : BasePartialImportFactory, IDataConverterFactory
    {
        private readonly BasePartialImporter _Importer;

        public AFRImportFactory(string name, string param1 = default)
            : base(name, () => AFRFileProvider.CreatePrototype(name), param1)
        {
            _Importer = new BaseAFRImporter(name);
        }

        public override IPartialImporter GetImporter() => _Importer;

        /// <summary>
        /// Ignores both types and the context, returning the shared importer cast to
        /// IDataConverter, or null when the cast fails.
        /// </summary>
        public IDataConverter GetConverter(Type sourceType, Type destinationType, IConversionContext context) 
            => _Importer as IDataConverter;

        /// <summary>
        /// Goes through the non-generic overload and then casts, so any pair the importer does not
        /// implement yields null.
        /// </summary>
        public IDataConverter<TSource, TDestination> GetConverter<TSource, TDestination>(IConversionContext context) =>
            GetConverter(typeof(TSource), typeof(TDestination), context) as IDataConverter<TSource, TDestination>;
    }
}
