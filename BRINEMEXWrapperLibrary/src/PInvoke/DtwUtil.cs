using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace BRINEMEXWrapperLibrary.PInvoke
{
    /// <summary>
    /// Handles the P/Invoking managed code needed to interact with the unmanaged
    /// code contained in the DTWUTIL.DLL library
    /// </summary>
    [SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible",
        Justification = "The methods wrapped here are meant to be used publicly")]
    internal static class DtwUtil
    {
        private const string DLL_FILENAME = "DTWUTIL.DLL";

        static class Impl
        {
            [DllImport(DLL_FILENAME,
                EntryPoint = "?GetLanraNoInternalConfig@@YA_NPBDPA_N@Z",
                CallingConvention = PInvokeHelper.PInvokeCallingConvention,
                CharSet = PInvokeHelper.PInvokeCharSet)]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool GetLanraNoInternalConfig([MarshalAs(UnmanagedType.LPArray)] char[] variableName,
                ref bool value);
        }

        /// <summary>
        /// Returns false, with value false, for a null or empty name, without calling the DLL.
        /// </summary>
        public static bool GetLanraNoInternalConfig(string variableName, out bool value)
        {
            // First verify that the DLL exists before P/Invoking into this API
            PInvokeHelper.ThrowIfDllNotFound(DLL_FILENAME);

            bool result = false;
            value = false;

            if(!String.IsNullOrEmpty(variableName))
            {
                // The name is sent NUL-terminated as a char array. The ANSI charset narrows each
                // char when marshalling.
                result = Impl.GetLanraNoInternalConfig((variableName + '\0').ToCharArray(), ref value);
                // value can only be true when the native call also reports success.
                value &= result;
            }

            return result;
        }

    }
}
