/*
 * Turns an AFR input into the binary keyword buffer that KeywordBufferImporter consumes. ReadBytes
 * first gets WIGL text from ReadWiglString, which here reads the stream as text and which
 * AFRImporter overrides with an XSLT step. It then hands that text to ConvertWiglToBytes, which
 * calls the native Web2DT_Xlat_Safe translator. WiglBeautifier only reformats WIGL for tracing.
 */
namespace Modules.T1.Conversions.AFR
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces.Providers;
    using BRINEMEX.IO;
    using BRINEMEX.IO.Conversions;
    using BRINEMEX.Keywords.Binary;
    using BRINEMEX.Utilities;
    using PInvoke = Modules.T1.Conversions.FENVALIN.PInvoke;

    /// <summary>
    /// Importer for converting an AFR data (text format) file to an IncomeTaxDataItem (base class).
    /// </summary>
    public class WiglTextImporter : KeywordBufferImporter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">
        /// Importer name.
        /// </param>
        public WiglTextImporter(string name) : base(name)
        {
        }

        protected override byte[] ReadBytes(IFileProviderEx provider, IImportContext context)
        {
            var unicode = ReadWiglString(provider, context);
            return ConvertWiglToBytes(unicode, context);
        }

        protected virtual string ReadWiglString(IFileProviderEx provider, IImportContext context)
        {
            if (!this.IsSupported(provider))
            {
                throw new ConversionException(ConversionErrorCode.UnsupportedConversion);
            }
            string wigl = null;

            // Disposing the StreamReader also closes the provider's underlying stream, so it
            // cannot be read again afterward.
            using (System.IO.StreamReader reader = new System.IO.StreamReader(provider.UnderlyingStream, provider.UnderlyingStreamEncoding))
            {
                wigl = reader.ReadToEnd();
            }
            ConversionCore.TraceData("wigl", wigl);
            return wigl;
        }

        protected byte[] ConvertWiglToBytes(string wigl, IImportContext context)
        {
            // The text is encoded with the legacy encoding and translated into a fixed buffer of
            // MAX_REC_LEN bytes; a null ApplicantID in the context converts to 0.
            var source = BinaryHelper.LegacyDataEncoding.GetBytes(wigl);
            const uint targetLength = PInvoke.FlatWrapper.MAX_REC_LEN;
            var target = new byte[targetLength];
            uint bytesCopied = 0;
            int applicantID = Convert.ToInt32(context.GlobalValues["ApplicantID"]);

            int ret = PInvoke.FlatWrapper.Web2DT_Xlat_Safe(CultureUtility.GetSingleCharLanguage(LanguageEnum.English),
                                                           context.TaxYear,
                                                           applicantID,
                                                           source, (uint)source.Length,
                                                           target, targetLength, ref bytesCopied);

            // A positive return means success and the buffer is trimmed to bytesCopied; zero or
            // negative raises ConversionWarning.
            if (ret > 0)
            {
                Array.Resize(ref target, (int)bytesCopied);
            }
            else
            {
                throw new ConversionException(ConversionErrorCode.ConversionWarning);
            }
            return target;
        }

        public static string WiglBeautifier(string unformatted)
        {
            // Only text beginning with "~" is split, with each match on its own line. ~K...~/K and
            // ~U...~/U spans stay whole, and any other token runs to the next "~", so "~A1~B2"
            // becomes two lines.
            if (!string.IsNullOrWhiteSpace(unformatted) && unformatted.StartsWith("~"))
            {
                var captures = Regex.Matches(unformatted, @"~NN(^~NN)*|~K.*?~/K|~U.*?~/U|~[^~]*");
                var t = new StringBuilder();
                foreach (Match c in captures)
                {
                    t.AppendLine(c.Value);
                }
                return t.ToString();
            }
            return unformatted;
        }
    }
}
