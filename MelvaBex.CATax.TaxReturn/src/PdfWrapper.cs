/*
 * Wraps a native rendering library that turns a tax return's print queue, federal barcode and
 * paragraph text into page markup, printed output, PDF bytes or a PDF file, and that also renders
 * blank forms and expands text buffers. Each public wrapper checks its inputs and gathers what the
 * native call needs: the print queue from PrintQueuePort, the decoded barcode, buffers and globals
 * from the return data, and paths from the request context. It also turns ReturnOptions values
 * into boolean flags. The native call then runs under one shared write lock, so at most one call
 * into the library runs at a time, whichever wrapper makes it. Results come back as native
 * pointers and lengths. The wrapper copies them into managed arrays, decodes them as code page
 * 1252 where text is expected, and frees them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.Portable;

namespace MelvaBex.CATax.TaxReturn
{
    /// <summary>
    /// Static, so the lock and constants below are shared by every caller in the process. Managed
    /// overloads named GetPDF, GetBlankForm and ExpandBuffer sit beside the imports of the same
    /// name, and the argument list decides which one a call binds to.
    /// </summary>
    public static class PdfWrapper
    {
        /// <summary>
        /// Taken in write mode around every native call except StatusCheckNative, so calls from
        /// different wrappers also exclude each other. No method here uses the read side. The
        /// parameterless constructor does not allow recursion, so a thread that already holds the
        /// lock and enters it again gets a LockRecursionException.
        /// </summary>
        private static readonly System.Threading.ReaderWriterLockSlim ThreadLock = new System.Threading.ReaderWriterLockSlim();
        /// <summary>
        /// Closing tag that ends one page when the markup is XAML. GetTaxReturn cuts the markup
        /// text after each occurrence to get one string per page.
        /// </summary>
        private const string breakStrXAML = "</Canvas>";
        /// <summary>
        /// Closing tag that ends one page of SVG markup. It is the default terminator in
        /// GetTaxReturn and the only one GetBlankForm uses.
        /// </summary>
        private const string breakStrSVG = "</svg>";
        /// <summary>
        /// Library named by every DllImport below. It is loaded at the first native call, and if it
        /// cannot be found the runtime throws DllNotFoundException at that call.
        /// </summary>
        private const string PDFDllFilename = "NextGenPDF.dll";
        /// <summary>
        /// Shared by all imports, so the managed signatures and the native exports agree on how
        /// arguments are pushed and who cleans up the stack.
        /// </summary>
        private const System.Runtime.InteropServices.CallingConvention PInvokeCallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall;
        /// <summary>
        /// String parameters are marshalled as narrow, null-terminated strings in the system ANSI
        /// code page.
        /// </summary>
        private const System.Runtime.InteropServices.CharSet PInvokeCharset = System.Runtime.InteropServices.CharSet.Ansi;

        /// <summary>
        /// Each byte array is followed by its length, marshalled as an unsigned 32-bit value. The
        /// int array is followed by its element count, and PrintPages passes null with 0 when no
        /// filter was given.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(PDFDllFilename, CallingConvention = PInvokeCallingConvention, CharSet = PInvokeCharset)]
        public static extern int Print(
            string printerName
            , byte[] printQueue
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] Int32 printQueueLen
            , byte[] fedBarCode
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] Int32 fedBarCodeLen
            , string paragraphBuffer
            , int[] indexesFilter
            , Int32 indexesFilterLen
            , int nTaxYear
            , int iTxMode
            , int language
            , string resourcePath
        );

        /// <summary>
        /// Each bool is marshalled as a single byte (I1). The finished PDF comes back as a native
        /// pointer in PDFBuffer with its size in PDFBufferLen. The managed GetPDF overload copies
        /// that memory and then frees it with FreeHGlobal.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(PDFDllFilename, CallingConvention = PInvokeCallingConvention, CharSet = PInvokeCharset)]
        public static extern int GetPDF(
            byte[] printQueue
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] Int32 printQueueLen
            , byte[] fedBarCode
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] Int32 fedBarCodeLen
            , string paragraphBuffer
            , int[] indexesFilter
            , Int32 indexesFilterLen
            , string[] indexesFormMappingFilter
            , Int32 indexesFormMappingFilterLen
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bFederalFormFilter
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bQuebecFormFilter
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bAlbertaFormFilter
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bClientCopyFilter
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bCO17Filter
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bCO17AnnexFilter
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bEfileFormFilter
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bSnapshotFederal
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bSnapshotQuebec
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bOnline
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bShowColors
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bQuebecProduction
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bDemoWatermark
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bIsOnvio
            , Int32 nTaxYear
            , Int32 iTxMode
            , Int32 language
            , Int32 productId
            , string resourcePath
            , string efileAgentQ
            , string password
            , ref IntPtr PDFBuffer
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] ref Int32 PDFBufferLen
        );

        /// <summary>
        /// Writes straight to pdfFilePath instead of returning bytes. GetPDFHRB passes its filter
        /// and bOverride arguments through unchanged as formList and bOverrideExisting.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(PDFDllFilename, CallingConvention = PInvokeCallingConvention, CharSet = PInvokeCharset)]
        public static extern int WritePDF_DTMaxHRB(
            string pdfFilePath
            , string formList
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bOverrideExisting
            , byte[] printQueue
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] Int32 printQueueLen
            , byte[] fedBarCode
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] Int32 fedBarCodeLen
            , string paragraphBuffer
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bShowColors
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bQuebecProduction
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bDemoWatermark
            , Int32 nTaxYear
            , Int32 iTxMode
            , Int32 language
            , string efileAgentQ
            , string resourcePath
        );

        /// <summary>
        /// Returns two native buffers, each with a length: pageFormInfo, which GetTaxReturn passes
        /// to ReturnHelper as form info text, and SVGBuffer, which holds page markup in XAML form
        /// when bGenerateXAML is set. GetTaxReturn reads both as code page 1252 text and frees both
        /// after copying.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(PDFDllFilename, CallingConvention = PInvokeCallingConvention, CharSet = PInvokeCharset)]
        public static extern int GetSVGPages(
            byte[] printQueue
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] Int32 printQueueLen
            , byte[] fedBarCode
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] Int32 fedBarCodeLen
            , string paragraphBuffer
            , int[] indexesFilter
            , Int32 indexesFilterLen
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bGenerateXAML
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bOnline
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bShowColors
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bQuebecProduction
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bDemoWatermark
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bEmbeddedImage
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bIsOnvio
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bEmptyMarkupPrint
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bEmptyMarkupScreen
            , Int32 nTaxYear
            , Int32 iTxMode
            , Int32 language
            , string resourcePath
            , string svgImageWebPath
            , string efileAgentQ
            , ref IntPtr pageFormInfo
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] ref Int32 pageFormInfoLen
            , ref IntPtr SVGBuffer
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] ref Int32 SVGBufferLen
            , string letterFileName_E
            , string letterFileName_F);

        /// <summary>
        /// Fills the same pair of pointer-and-length outputs as GetSVGPages, but for a single form
        /// named by formId rather than for a return's print queue.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(PDFDllFilename, CallingConvention = PInvokeCallingConvention, CharSet = PInvokeCharset)]
        public static extern int GetBlankForm(
            string formId
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bQuebecDest
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool bEmbeddedImage
            , Int32 nTaxYear
            , Int32 iTxMode
            , Int32 language
            , string resourcePath
            , string svgImageWebPath
            , ref IntPtr pageFormInfo
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] ref Int32 pageFormInfoLen
            , ref IntPtr SVGBuffer
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] ref Int32 SVGBufferLen);

        /// <summary>
        /// Takes the text of one buffer together with the paragraph buffer and returns new text
        /// through outputBuffer and outputBufferLen.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(PDFDllFilename, CallingConvention = PInvokeCallingConvention, CharSet = PInvokeCharset)]
        public static extern int ExpandBuffer(
            string inputBuffer,
            string paragraphBuffer
            , Int32 nTaxYear
            , Int32 iTxMode
            , Int32 language
            , string resourcePath
            , ref IntPtr outputBuffer
            , [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] ref Int32 outputBufferLen
        );

        /// <summary>
        /// Takes no arguments. StatusCheck returns its result unchanged and without taking
        /// ThreadLock.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(PDFDllFilename, CallingConvention = PInvokeCallingConvention, CharSet = PInvokeCharset)]
        public static extern Int32 StatusCheckNative();

        /// <summary>
        /// Produces an ITaxReturn built from form info text and a list of page markup strings. It
        /// returns null for a null request or data, a return without pages, an empty print queue,
        /// or zero-length form info. Any native code other than 0 or 7 becomes an ArgumentException
        /// whose message is that code.
        /// </summary>
        public static ITaxReturn GetTaxReturn(
            IDataRequest request,
            IReturnData data,
            IEnumerable<ReturnOptions> options)
        {
            if (request == null || data == null)
                return null;

            // Both checks run before the print queue is built, so PrintQueuePort is only asked to
            // convert returns that report pages.
            if (!data.HasTaxReturn || data.GetPages.Count() == 0)
                return null;

            // The queue is built for the request's tax type. A zero-length queue ends the call
            // here, before the lock is taken.
            var printQueue = PrintQueuePort.ConvertToPrintQueue(data, request.TaxType);
            if (printQueue.Length == 0)
                return null;

            // The barcode is stored as Base64 text, keyed by the enum member's name. When the key
            // is absent an empty array is passed, so fedBarCode.Length is 0. Text that is not
            // valid Base64 makes Convert.FromBase64String throw FormatException, still outside the
            // lock.
            var fedBarCodeB64 = data.Buffers.ContainsKey(BRINEMEX.Infrastructure.Enums.Shared.BufferType.BarCodeFederal.ToString()) ? data.Buffers[BRINEMEX.Infrastructure.Enums.Shared.BufferType.BarCodeFederal.ToString()] : null;
            var fedBarCode = (fedBarCodeB64 != null) ? Convert.FromBase64String(fedBarCodeB64) : new byte[0];
            // Stays null when the paragraph buffer is absent, and is passed to the native call
            // either way.
            var paragraphBuffer = data.Buffers.ContainsKey(BRINEMEX.Infrastructure.Enums.Shared.BufferType.Paragraph.ToString()) ? data.Buffers[BRINEMEX.Infrastructure.Enums.Shared.BufferType.Paragraph.ToString()] : null;
            // Null when the global is missing or its value is not a string.
            var agentName = data.GetGlobals.FirstOrDefault(q => q.Key == "efile-AgentQ")?.Value as string;

            Int32 ret = 0;
            // Both out pointers start at IntPtr.Zero. FreeHGlobal ignores a zero pointer, so the
            // finally block is harmless if the native call never sets them.
            IntPtr pageFormInfo = IntPtr.Zero;
            IntPtr SVGBuffer = IntPtr.Zero;
            Int32 pageFormInfoLen = 0;
            Int32 SVGBufferLen = 0;
            // Every flag starts false, and only its matching option sets it. A repeated option has
            // no further effect, and options not handled by this switch are ignored.
            bool ShowColors = false;
            bool QuebecProduction = false;
            bool DemoWatermark = false;
            bool XAMLMarkup = false;
            bool EmptyMarkupPrint = false;
            bool EmptyMarkupScreen = false;
            bool Online = false;
            bool ImageEmbed = false;
            bool IsOnvio = false;

            if (options != null)
            {
                foreach (var option in options)
                {
                    switch (option)
                    {
                        case ReturnOptions.COLORSAMPLES:
                            ShowColors = true;
                            break;
                        case ReturnOptions.QUEBECDEST:
                            QuebecProduction = true;
                            break;
                        case ReturnOptions.DEMO:
                            DemoWatermark = true;
                            break;
                        case ReturnOptions.XAMLMARKUP:
                            XAMLMarkup = true;
                            break;
                        case ReturnOptions.EMPTYMARKUPPRINT:
                            EmptyMarkupPrint = true;
                            break;
                        case ReturnOptions.EMPTYMARKUPSCREEN:
                            EmptyMarkupScreen = true;
                            break;
                        case ReturnOptions.ONLINE:
                            Online = true;
                            break;
                        case ReturnOptions.EMBEDDEDIMAGE:
                            ImageEmbed = true;
                            break;
                        case ReturnOptions.ONVIO:
                            IsOnvio = true;
                            break;
                        default:
                            break;
                    }
                }
            }

            // A context value that is missing or not a string falls back to a default: empty text
            // for the resource path and letter file names, "/" for the image template path.
            var resourcePath = request.GetContext("respath") as string ?? "";
            var svgImgPath = request.GetContext("imgTemplate") as string ?? @"/";
            var letterFileName_E = request.GetContext("letterFileName_E") as string ?? "";
            var letterFileName_F = request.GetContext("letterFileName_F") as string ?? "";

            // Entered only after all managed preparation, so conversion and decoding errors above
            // are thrown without the lock being held.
            ThreadLock.EnterWriteLock();
            try
            {
                // The page index filter is always null with a count of 0 here. The XAMLMarkup flag
                // decides both bGenerateXAML and, below, which terminator splits the result.
                ret = GetSVGPages(printQueue, printQueue.Length, fedBarCode, fedBarCode.Length, paragraphBuffer, null, 0,
                   XAMLMarkup, Online, ShowColors, QuebecProduction, DemoWatermark, ImageEmbed, IsOnvio, EmptyMarkupPrint, EmptyMarkupScreen, request.TaxYear, (int)request.TaxType, (int)request.Language, resourcePath, svgImgPath, agentName, ref pageFormInfo, ref pageFormInfoLen, ref SVGBuffer, ref SVGBufferLen, letterFileName_E, letterFileName_F);

                switch (ret)
                {
                    case 0:     // success
                    // Codes 0 and 7 both mean output was produced and go down the same path. Every
                    // other code reaches the default branch and throws.
                    case 7:
                        {
                            // Zero-length page form info is reported as no return rather than as an
                            // error.
                            if (pageFormInfoLen == 0)
                                return null;

                            List<string> pageInfos = new List<string>();
                            // Page markup is optional. When it is empty, the return is built
                            // from the form info with an empty page list.
                            if (SVGBufferLen > 0)
                            {
                                // The native markup is copied to a managed array of exactly
                                // SVGBufferLen bytes before decoding, so the native buffer can be
                                // freed afterwards.
                                byte[] markupBytes = new byte[SVGBufferLen];
                                System.Runtime.InteropServices.Marshal.Copy(SVGBuffer, markupBytes, 0, SVGBufferLen);
                                string markupText = System.Text.Encoding.GetEncoding(1252).GetString(markupBytes, 0, SVGBufferLen);
                                int fromIdx = 0;
                                // The terminator must match the markup kind requested above, or no
                                // page boundaries are found and the page list stays empty.
                                string breakStr = XAMLMarkup ? breakStrXAML : breakStrSVG;
                                // Example: with the text "<svg>a</svg>\n<svg>b</svg>" and the SVG
                                // terminator, the first search finds index 6 and toIdx becomes 12,
                                // giving "<svg>a</svg>". The second search from 12 finds 19, so
                                // toIdx becomes 25 and "\n<svg>b</svg>" is trimmed to
                                // "<svg>b</svg>". The third search returns -1, so the loop ends
                                // with two pages.
                                while (true)
                                {
                                    int toIdx = markupText.IndexOf(breakStr, fromIdx);
                                    // The loop ends when no terminator follows fromIdx, or when
                                    // one sits at position 0 of the text. Any text after the last
                                    // terminator is not added.
                                    if (toIdx <= 0)
                                        break;

                                    // The terminator is kept in the page string, and the next
                                    // search starts just past it.
                                    toIdx += breakStr.Length;
                                    var valueToAdd = markupText.Substring(fromIdx, toIdx - fromIdx);
                                    // Trimming removes whitespace or line breaks between one
                                    // page's terminator and the next page's opening.
                                    valueToAdd = valueToAdd.Trim();
                                    pageInfos.Add(valueToAdd);
                                    fromIdx = toIdx;
                                }
                            }

                            // Form info is copied and decoded the same way, then handed with the
                            // page list to ReturnHelper.BuildTaxReturn, which builds the result.
                            var formInfoBytes = new byte[pageFormInfoLen];
                            System.Runtime.InteropServices.Marshal.Copy(pageFormInfo, formInfoBytes, 0, pageFormInfoLen);
                            var formInfoText = System.Text.Encoding.GetEncoding(1252).GetString(formInfoBytes, 0, pageFormInfoLen);

                            return MelvaBex.CATax.TaxReturn.Helper.ReturnHelper.BuildTaxReturn(request, formInfoText, pageInfos);
                        }

                    default:
                        throw new ArgumentException(ret.ToString());
                }
            }
            finally
            {
                // Runs after a return, a null return or an exception. The lock is released first,
                // then both native buffers are freed, so the returned ITaxReturn holds only
                // managed copies.
                ThreadLock.ExitWriteLock();
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pageFormInfo);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(SVGBuffer);
            }
        }

        /// <summary>
        /// Sends the return to the printer named printerName. It takes the same early exits as
        /// GetTaxReturn but simply returns, and it reads no ReturnOptions; the only extra input is
        /// an optional page index filter.
        /// </summary>
        public static void PrintPages(
            IDataRequest request,
            IReturnData data,
            IEnumerable<int> filter,
            string printerName)
        {
            if (request == null || data == null)
                return;

            if (!data.HasTaxReturn || data.GetPages.Count() == 0)
                return;

            var printQueue = PrintQueuePort.ConvertToPrintQueue(data, request.TaxType);
            if (printQueue.Length == 0)
                return;

            var fedBarCodeB64 = data.Buffers.ContainsKey(BRINEMEX.Infrastructure.Enums.Shared.BufferType.BarCodeFederal.ToString()) ? data.Buffers[BRINEMEX.Infrastructure.Enums.Shared.BufferType.BarCodeFederal.ToString()] : null;
            var fedBarCode = (fedBarCodeB64 != null) ? Convert.FromBase64String(fedBarCodeB64) : new byte[0];
            var paragraphBuffer = data.Buffers.ContainsKey(BRINEMEX.Infrastructure.Enums.Shared.BufferType.Paragraph.ToString()) ? data.Buffers[BRINEMEX.Infrastructure.Enums.Shared.BufferType.Paragraph.ToString()] : null;
            // The filter is enumerated twice, once by ToArray and once by Count. A null filter
            // gives a null array with size 0, and an empty filter gives an empty array with size
            // 0.
            var filterArray = (filter != null) ? (filter.ToArray()) : null;
            var filterSize = (filter != null) ? filter.Count() : 0;

            if (filterArray != null)
            {
                // Sorts the copy in ascending order. For example, a filter of 5, 2, 9 is passed as
                // 2, 5, 9 with size 3, and the caller's sequence is left as it was.
                Array.Sort(filterArray);
            }

            var resourcePath = request.GetContext("respath") as string ?? "";

            // Taken after all preparation, like the other wrappers, and released in the finally
            // block below.
            ThreadLock.EnterWriteLock();
            try
            {
                var ret = Print(
                               printerName,
                               printQueue,
                               printQueue.Length,
                               fedBarCode,
                               fedBarCode.Length,
                               paragraphBuffer,
                               filterArray,
                               filterSize,
                               request.TaxYear,
                               (int)request.TaxType,
                               (int)request.Language,
                               resourcePath
                           );
            }
            finally
            {
                ThreadLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns the rendered PDF as a byte array, or null on the same early exits as
        /// GetTaxReturn. It also returns null when the native call succeeds but reports zero bytes.
        /// Codes 0 and 5 are accepted, and any other code throws ArgumentException with the code as
        /// its message.
        /// </summary>
        public static byte[] GetPDF(
            IDataRequest request,
            IReturnData data,
            IEnumerable<ReturnOptions> options,
            IEnumerable<int> filter)
        {
            if (request == null || data == null)
                return null;

            if (!data.HasTaxReturn || data.GetPages.Count() == 0)
                return null;

            var printQueue = PrintQueuePort.ConvertToPrintQueue(data, request.TaxType);
            if (printQueue.Length == 0)
                return null;

            var fedBarCodeB64 = data.Buffers.ContainsKey(BRINEMEX.Infrastructure.Enums.Shared.BufferType.BarCodeFederal.ToString()) ? data.Buffers[BRINEMEX.Infrastructure.Enums.Shared.BufferType.BarCodeFederal.ToString()] : null;
            var fedBarCode = (fedBarCodeB64 != null) ? Convert.FromBase64String(fedBarCodeB64) : new byte[0];
            var paragraphBuffer = data.Buffers.ContainsKey(BRINEMEX.Infrastructure.Enums.Shared.BufferType.Paragraph.ToString()) ? data.Buffers[BRINEMEX.Infrastructure.Enums.Shared.BufferType.Paragraph.ToString()] : null;
            var agentName = data.GetGlobals.FirstOrDefault(q => q.Key == "efile-AgentQ")?.Value as string;
            // Like agentName, password is null when the global is missing or its value is not a
            // string.
            var password = data.GetGlobals.FirstOrDefault(q => q.Key == "PasswordPDF")?.Value as string;
            // The "as short?" cast keeps only a value stored as a boxed short. A missing key, or a
            // value boxed as any other type such as int, gives null, and 0 is then passed as
            // productId.
            var productID = data.GetGlobals.FirstOrDefault(q => q.Key == "ProductID")?.Value as short?;

            var PDFBuffer = IntPtr.Zero;
            var PDFBufferLen = 0;
            // All fourteen flags start false, and each is set only by its own option. Options
            // outside this switch are ignored.
            bool FederalFormFilter = false;
            bool QuebecFormFilter = false;
            bool AlbertaFormFilter = false;
            bool ClientCopy = false;
            bool CO17Filter = false;
            bool CO17AnnexFilter = false;
            bool EfileFormFilter = false;
            bool SnapshotFederal = false;
            bool SnapshotQuebec = false;
            bool Online = false;
            bool ShowColors = false;
            bool QuebecProduction = false;
            bool DemoWatermark = false;
            bool IsOnvio = false;

            if (options != null)
            {
                foreach (var option in options)
                {
                    switch (option)
                    {
                        case ReturnOptions.FEDERALFORMSFILTER:
                            FederalFormFilter = true;
                            break;
                        case ReturnOptions.QUEBECFORMSFILTER:
                            QuebecFormFilter = true;
                            break;
                        case ReturnOptions.ALBERTAFORMSFILTER:
                            AlbertaFormFilter = true;
                            break;
                        case ReturnOptions.CLIENTCOPYLAYOUT:
                            ClientCopy = true;
                            break;
                        case ReturnOptions.CO17FORMSFILTER:
                            CO17Filter = true;
                            break;
                        case ReturnOptions.CO17ANNEXFORMSFILTER:
                            CO17AnnexFilter = true;
                            break;
                        case ReturnOptions.EFILEOUTPUTFILTER:
                            EfileFormFilter = true;
                            break;
                        case ReturnOptions.SNAPSHOTPDF_FEDERAL:
                            SnapshotFederal = true;
                            break;
                        case ReturnOptions.SNAPSHOTPDF_QUEBEC:
                            SnapshotQuebec = true;
                            break;
                        case ReturnOptions.COLORSAMPLES:
                            ShowColors = true;
                            break;
                        case ReturnOptions.QUEBECDEST:
                            QuebecProduction = true;
                            break;
                        case ReturnOptions.DEMO:
                            DemoWatermark = true;
                            break;
                        case ReturnOptions.ONLINE:
                            Online = true;
                            break;
                        case ReturnOptions.ONVIO:
                            IsOnvio = true;
                            break;
                        default:
                            break;
                    }
                }
            }

            // Same handling as in PrintPages: a null filter passes null with size 0, and anything
            // else passes a sorted copy with its element count.
            var filterArray = (filter != null) ? (filter.ToArray()) : null;
            var filterSize = (filter != null) ? filter.Count() : 0;

            if (filterArray != null)
            {
                Array.Sort(filterArray);
            }

            // check for form filter mappings, it's just an array of form index for a corresponding form source file for bulk output based on index filtering supplied above
            var jsonForms = data.Buffers.ContainsKey("FormsCollation") ? data.Buffers["FormsCollation"] : null;

            // The collation buffer must be a JSON array of strings. It is passed as a string array
            // with its count, or as null with 0 when the buffer is absent. Text that cannot be
            // read as such an array throws from the deserializer before the lock is taken.
            var formFilterMap = (jsonForms != null) ? Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(jsonForms) : null;
            var formFilterMapArray = formFilterMap?.ToArray();
            var formFilterMapSize = (formFilterMap != null) ? formFilterMap.Count() : 0;

            var resourcePath = request.GetContext("respath") as string ?? "";

            ThreadLock.EnterWriteLock();
            try
            {
                // This call binds to the native import, not to this method, because its argument
                // list matches the extern signature. A productID of null becomes 0.
                var ret = GetPDF(
                               printQueue,
                               printQueue.Length,
                               fedBarCode,
                               fedBarCode.Length,
                               paragraphBuffer,
                               filterArray,
                               filterSize,
                               formFilterMapArray,
                               formFilterMapSize,
                               FederalFormFilter,
                               QuebecFormFilter,
                               AlbertaFormFilter,
                               ClientCopy,
                               CO17Filter,
                               CO17AnnexFilter,
                               EfileFormFilter,
                               SnapshotFederal,
                               SnapshotQuebec,
                               Online,
                               ShowColors,
                               QuebecProduction,
                               DemoWatermark,
                               IsOnvio,
                               request.TaxYear,
                               (int)request.TaxType,
                               (int)request.Language,
                               productID ?? 0,
                               resourcePath,
                               agentName,
                               password,
                               ref PDFBuffer,
                               ref PDFBufferLen
                           );

                switch (ret)
                {
                    case 0:     // success
                    // Codes 0 and 5 both count as success here. Any other code reaches the default
                    // branch and throws.
                    case 5:

                        byte[] outBuffer = null;
                        // A successful call with a zero length leaves outBuffer null, so callers
                        // must handle null on success as well as on early exit.
                        if (PDFBufferLen > 0)
                        {
                            outBuffer = new byte[PDFBufferLen];
                            System.Runtime.InteropServices.Marshal.Copy(PDFBuffer, outBuffer, 0, PDFBufferLen);
                        }

                        return outBuffer;

                    default:
                        throw new ArgumentException(ret.ToString());
                }
            }
            finally
            {
                // The lock is released before PDFBuffer is freed. The pointer is still zero, and
                // freeing it does nothing, if the native call failed before setting it.
                ThreadLock.ExitWriteLock();
                System.Runtime.InteropServices.Marshal.FreeHGlobal(PDFBuffer);
            }
        }

        /// <summary>
        /// Writes the PDF to outputPath through the native library and returns nothing. It uses the
        /// same early exits as GetPDF, reads only three options, and passes filter as a string that
        /// is forwarded unchanged.
        /// </summary>
        public static void GetPDFHRB(
            IDataRequest request,
            IReturnData data,
            IEnumerable<ReturnOptions> options,
            string outputPath,
            string filter,
            bool bOverride)
        {
            if (request == null || data == null)
                return;

            if (!data.HasTaxReturn || data.GetPages.Count() == 0)
                return;

            var printQueue = PrintQueuePort.ConvertToPrintQueue(data, request.TaxType);
            if (printQueue.Length == 0)
                return;

            var fedBarCodeB64 = data.Buffers.ContainsKey(BRINEMEX.Infrastructure.Enums.Shared.BufferType.BarCodeFederal.ToString()) ? data.Buffers[BRINEMEX.Infrastructure.Enums.Shared.BufferType.BarCodeFederal.ToString()] : null;
            var fedBarCode = (fedBarCodeB64 != null) ? Convert.FromBase64String(fedBarCodeB64) : new byte[0];
            var paragraphBuffer = data.Buffers.ContainsKey(BRINEMEX.Infrastructure.Enums.Shared.BufferType.Paragraph.ToString()) ? data.Buffers[BRINEMEX.Infrastructure.Enums.Shared.BufferType.Paragraph.ToString()] : null;
            var agentName = data.GetGlobals.FirstOrDefault(q => q.Key == "efile-AgentQ")?.Value as string;

            bool ShowColors = false;
            bool QuebecProduction = false;
            bool DemoWatermark = false;

            if (options != null)
            {
                foreach (var option in options)
                {
                    switch (option)
                    {
                        case ReturnOptions.COLORSAMPLES:
                            ShowColors = true;
                            break;
                        case ReturnOptions.QUEBECDEST:
                            QuebecProduction = true;
                            break;
                        case ReturnOptions.DEMO:
                            DemoWatermark = true;
                            break;
                        default:
                            break;
                    }
                }
            }

            // Passed to the native call as its last argument, after agentName, following the order
            // of the import's parameters.
            var resourcePath = request.GetContext("respath") as string ?? "";

            ThreadLock.EnterWriteLock();
            try
            {
                var ret = WritePDF_DTMaxHRB(
                               outputPath,
                               filter,
                               bOverride,
                               printQueue,
                               printQueue.Length,
                               fedBarCode,
                               fedBarCode.Length,
                               paragraphBuffer,
                               ShowColors,
                               QuebecProduction,
                               DemoWatermark,
                               request.TaxYear,
                               (int)request.TaxType,
                               (int)request.Language,
                               agentName,
                               resourcePath
                           );

                // Codes 0 and 5 return normally. Any other code throws ArgumentException carrying
                // the code.
                switch (ret)
                {
                    case 0:     // success
                    case 5:
                        {
                            return;
                        }

                    default:
                        throw new ArgumentException(ret.ToString());
                }
            }
            finally
            {
                ThreadLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Renders one blank form with no return data and builds an ITaxReturn from it the same way
        /// GetTaxReturn does. It returns null for a null request, a formId that is not exactly
        /// three characters long, or empty form info or markup.
        /// </summary>
        public static ITaxReturn GetBlankForm(
            IDataRequest request,
            string formId,
            IEnumerable<ReturnOptions> options)
        {
            if (request == null)
                return null;

            if (formId.Length != 3)
                return null;

            Int32 ret;
            IntPtr pageFormInfo = IntPtr.Zero;
            IntPtr SVGBuffer = IntPtr.Zero;
            Int32 pageFormInfoLen = 0;
            Int32 SVGBufferLen = 0;

            bool QuebecDest = false;
            bool EmbeddedImage = false;
            // QUEBECDEST maps to the bQuebecDest argument. ONLINE sets EmbeddedImage, and here
            // that flag only decides whether the two paths are read from the request context.
            if (options != null)
            {
                foreach (var option in options)
                {
                    switch (option)
                    {
                        case ReturnOptions.QUEBECDEST:
                            QuebecDest = true;
                            break;
                        case ReturnOptions.ONLINE:
                            EmbeddedImage = true;
                            break;
                        default:
                            break;
                    }
                }
            }

            // Without ONLINE both paths stay empty strings. With it, missing context values fall
            // back to empty text and "/".
            string resourcePath = "";
            string svgImgPath = "";
            if (EmbeddedImage)
            {
                resourcePath = request.GetContext("respath") as string ?? "";
                svgImgPath = request.GetContext("imgTemplate") as string ?? @"/";
            }

            ThreadLock.EnterWriteLock();

            try
            {
                // The bEmbeddedImage argument is the literal true. Only code 0 is accepted, and
                // every other code throws.
                ret = GetBlankForm(formId, QuebecDest, true, request.TaxYear, (int)request.TaxType, (int)request.Language, resourcePath, svgImgPath, ref pageFormInfo, ref pageFormInfoLen, ref SVGBuffer, ref SVGBufferLen);

                if (ret != 0)
                    throw new ArgumentException(ret.ToString());

                // Unlike GetTaxReturn, empty markup also returns null, so a blank form result
                // always carries page markup.
                if (pageFormInfoLen == 0 || SVGBufferLen == 0)
                    return null;

                byte[] markupBytes = new byte[SVGBufferLen];
                System.Runtime.InteropServices.Marshal.Copy(SVGBuffer, markupBytes, 0, SVGBufferLen);
                string markupText = System.Text.Encoding.GetEncoding(1252).GetString(markupBytes, 0, SVGBufferLen);
                int fromIdx = 0;
                // Always the SVG terminator, because no XAML option is read here. The splitting
                // loop that follows works like the one in GetTaxReturn.
                string breakStr = breakStrSVG;
                List<string> pageInfos = new List<string>();
                while (true)
                {
                    int toIdx = markupText.IndexOf(breakStr, fromIdx);
                    if (toIdx <= 0)
                        break;
                    toIdx += breakStr.Length;
                    var valueToAdd = markupText.Substring(fromIdx, toIdx - fromIdx);
                    valueToAdd = valueToAdd.Trim();
                    pageInfos.Add(valueToAdd);
                    fromIdx = toIdx;
                }

                var formInfoBytes = new byte[pageFormInfoLen];
                System.Runtime.InteropServices.Marshal.Copy(pageFormInfo, formInfoBytes, 0, pageFormInfoLen);
                var formInfoText = System.Text.Encoding.GetEncoding(1252).GetString(formInfoBytes, 0, pageFormInfoLen);

                return MelvaBex.CATax.TaxReturn.Helper.ReturnHelper.BuildTaxReturn(request, formInfoText, pageInfos);
            }
            finally
            {
                ThreadLock.ExitWriteLock();
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pageFormInfo);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(SVGBuffer);
            }
        }

        /// <summary>
        /// Returns the expanded text of the buffer named by efileBuffer, decoded from code page
        /// 1252. It returns null for a null request or data, or when that buffer is absent. Any
        /// nonzero native code throws ArgumentException with the code as its message.
        /// </summary>
        public static string ExpandBuffer(
            IDataRequest request,
            IReturnData data,
            BRINEMEX.Infrastructure.Enums.Shared.BufferType efileBuffer,
            IEnumerable<ReturnOptions> options)
        {
            if (request == null || data == null)
                return null;

            var paragraphBuffer = data.Buffers.ContainsKey(BRINEMEX.Infrastructure.Enums.Shared.BufferType.Paragraph.ToString()) ? data.Buffers[BRINEMEX.Infrastructure.Enums.Shared.BufferType.Paragraph.ToString()] : null;
            // The buffer is looked up by the enum member's name, the same keying used for the
            // paragraph buffer above.
            var inputBuffer = data.Buffers.ContainsKey(efileBuffer.ToString()) ? data.Buffers[efileBuffer.ToString()] : null;
            if (inputBuffer == null)
                return null;

            var outputBuffer = IntPtr.Zero;
            var outputBufferLen = 0;

            // Only ONLINE is checked. Null options give false, so resourcePath stays empty unless
            // ONLINE is present.
            var Online = options?.Any(q => q == ReturnOptions.ONLINE) ?? false;

            string resourcePath = "";
            if (Online)
            {
                resourcePath = request.GetContext("respath") as string ?? "";
            }

            ThreadLock.EnterWriteLock();

            try
            {
                var ret = ExpandBuffer(inputBuffer, paragraphBuffer, request.TaxYear, (int)request.TaxType, (int)request.Language, resourcePath, ref outputBuffer, ref outputBufferLen);

                if (ret != 0)
                    throw new ArgumentException(ret.ToString());

                // The array is sized from the length the native call reported, and the returned
                // string is built from those bytes only, not from any terminator in the native
                // memory.
                var outputBytes = new byte[outputBufferLen];
                System.Runtime.InteropServices.Marshal.Copy(outputBuffer, outputBytes, 0, outputBufferLen);
                return System.Text.Encoding.GetEncoding(1252).GetString(outputBytes, 0, outputBufferLen);
            }
            finally
            {
                ThreadLock.ExitWriteLock();
                System.Runtime.InteropServices.Marshal.FreeHGlobal(outputBuffer);
            }
        }

        /// <summary>
        /// A direct pass-through that takes no lock and allocates no buffers, so it can run while
        /// another thread holds ThreadLock inside a native call.
        /// </summary>
        public static Int32 StatusCheck()
        {
            return StatusCheckNative();
        }
    }
}
