/*
 * Exposes static entry points that turn print queue bytes, or an already built PrintQueueData,
 * into e-file XML or JSON text or into a simplified return form. The converter factory is resolved
 * from the service locator by source name. Each method follows the same path: build or take the
 * PrintQueueData, look up the factory, get a converter for the source and target types with the
 * conversion context, convert, and call ToString on the result. PrintQueueDataBuilder assembles a
 * PrintQueueData whose paragraph reader wraps a supplied implementation.
 */
using Modules.TX.Map.EFILE.Infrastructure;
using Modules.TX.Map.EFILE.Models;
using BRINEMEXWrapperLibrary.Configuration;
using BRINEMEXWrapperLibrary.Infrastructure;
using BRINEMEXWrapperLibrary.Models;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using CommonServiceLocator;
using IPrintQueueParagraphData = Modules.TX.Map.EFILE.Infrastructure.IPrintQueueParagraphData;

namespace BRINEMEXWrapperLibrary
{
    public static class EFILEMapperWrapper
    {
        static EFILEMapperWrapper()
        {
             // Runs once, before the first use of any member. If the check throws, that use fails
             // with a TypeInitializationException, and every later use of the class fails the same
             // way.
             Initializer.ThrowIfIncomplete();
        }

        /// <summary>
        /// Returns null when PrintQueueData.Create or the factory lookup gives null. Otherwise it
        /// returns the converted text, whatever the conversion outcome.
        /// </summary>
        public static string MapPrintQueueToEfileXml(string sourceName, byte[] bytes, IConversionContext context)
        {
            string result = null;
            var printQueueData = PrintQueueData.Create(bytes);
            if (printQueueData != null)
            {
                var converterFactory = ServiceLocator.Current.GetInstance<IDataConverterFactory>(sourceName);
                if (converterFactory != null)
                {
                    var converter = converterFactory.GetConverter<PrintQueueData, EfileXmlData>(context);
                    result = converter.Convert(printQueueData, null, context).ToString();
                }
            }
            return result;
        }

        public static bool TryMapPrintQueueToEfileXml(string sourceName, byte[] bytes, IConversionContext context, out string result)
        {
            var printQueueData = PrintQueueData.Create(bytes);
            return TryMapPrintQueueDataToEfileXml(sourceName, printQueueData, context, out result);
        }

        /// <summary>
        /// The result text is filled even when the conversion reports failure. The return value
        /// comes from IsSuccess on the XML data, not from whether any text was produced.
        /// </summary>
        public static bool TryMapPrintQueueDataToEfileXml(string sourceName, PrintQueueData printQueueData, IConversionContext context, out string result)
        {
            var success = false;
            result = null;
            if (printQueueData != null)
            {
                var converterFactory = ServiceLocator.Current.GetInstance<IDataConverterFactory>(sourceName);
                if (converterFactory != null)
                {
                    var converter = converterFactory.GetConverter<PrintQueueData, EfileXmlData>(context);
                    var xmlData = converter.Convert(printQueueData, null, context);
                    result = xmlData.ToString();
                    success = xmlData.IsSuccess;
                }
            }

            return success;
        }

        public static string MapPrintQueueToEfileJson(string sourceName, byte[] bytes, IConversionContext context)
        {
            string result = null;
            var printQueueData = PrintQueueData.Create(bytes);
            if (printQueueData != null)
            {
                var converterFactory = ServiceLocator.Current.GetInstance<IDataConverterFactory>(sourceName);
                if (converterFactory != null)
                {
                    var converter = converterFactory.GetConverter<PrintQueueData, EfileJsonData>(context);
                    result = converter.Convert(printQueueData, null, context).ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Takes raw bytes and forwards to the PrintQueueData overload below; the type of the
        /// second argument is what tells the two overloads apart.
        /// </summary>
        public static bool TryMapPrintQueueDataToEfileJson(string sourceName, byte[] bytes, IConversionContext context, out string result)
        {
            var printQueueData = PrintQueueData.Create(bytes);
            return TryMapPrintQueueDataToEfileJson(sourceName, printQueueData, context, out result);
        }

        public static bool TryMapPrintQueueDataToEfileJson(string sourceName, PrintQueueData printQueueData, IConversionContext context, out string result)
        {
            var success = false;
            result = null;
            if (printQueueData != null)
            {
                var converterFactory = ServiceLocator.Current.GetInstance<IDataConverterFactory>(sourceName);
                if (converterFactory != null)
                {
                    var converter = converterFactory.GetConverter<PrintQueueData, EfileJsonData>(context);
                    var jsonData = converter.Convert(printQueueData, null, context);
                    result = jsonData.ToString(); 
                    // The JSON data is not asked for a success flag here; any non-empty text
                    // counts as success.
                    success = (!string.IsNullOrEmpty(result));
                }
            }

            return success;
        }

       

        /// <summary>
        /// Converts XML text given as xrdXml into the simplified form. No check on the input comes
        /// before the lookup, so the converter receives the string exactly as passed.
        /// </summary>
        public static string SimplifyReturnData(string sourceName, string xrdXml, IConversionContext context)
        {
            string result = null;
            var converterFactory = ServiceLocator.Current.GetInstance<IDataConverterFactory>(sourceName);
            if (converterFactory != null)
            {
                var converter = converterFactory.GetConverter<string, SimplePrintQueueData>(context);
                result = converter.Convert(xrdXml, null, context).ToString();
            }

            return result;
        }

        public static string SimplifyReturnData(string sourceName, PrintQueueData printQueueData, IConversionContext context)
        {
            string result = null;
            var converterFactory = ServiceLocator.Current.GetInstance<IDataConverterFactory>(sourceName);
            if (converterFactory != null)
            {
                var converter = converterFactory.GetConverter<PrintQueueData, SimplePrintQueueData>(context);
                result = converter.Convert(printQueueData, null, context).ToString();
            }

            return result;
        }
    }

    /// <summary>
    /// Creates one PrintQueueData at construction and returns that same instance from every Build
    /// call. Data set after a Build therefore changes objects that were already returned.
    /// </summary>
    public sealed class PrintQueueDataBuilder
    {
        public PrintQueueDataBuilder(IPrintQueueParagraphDataImpl impl)
        {
            GetPrintQueueParagraphData = new PrintQueueParagraphDataWrapper(impl);
            // The same wrapper object is exposed through GetPrintQueueParagraphData and installed
            // as the paragraph reader.
            _Inner = new PrintQueueData().SetParagraphReader(GetPrintQueueParagraphData);
        }

        private readonly PrintQueueData _Inner;

        public int SetData(byte[] data)
        {
            _Inner.Data = data;
            // Returns the byte count. When data is null it returns 0 and Data is set to null.
            return data?.Length ?? 0;
        }

        public IPrintQueueParagraphData GetPrintQueueParagraphData { get; }

        public PrintQueueData Build()
        {
            return _Inner;
        }
    }
}
