using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;

namespace BRINEMEXWrapperLibrary.PInvoke
{
    /// <summary>
    /// Helper methods and structures common to the p/invoke wrappers
    /// </summary>
    [SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible",
        Justification = "This is meant to contain the P/Invoke infrastructure")]
    internal static class PInvokeHelper
    {
        /// <summary>
        /// These are consts so they can be used inside DllImport attribute arguments.
        /// </summary>
        public const CharSet PInvokeCharSet = CharSet.Ansi;
        public const CallingConvention PInvokeCallingConvention = CallingConvention.Cdecl;

        /// <summary>
        /// Helper method to make sure a DLL exists, throws an exception if the DLL is not
        /// found in the directory where this library resides
        /// </summary>
        /// <param name="dllName">The DLL file name</param>
        /// <exception cref="System.ArgumentNullException">When dllName is not specified</exception>
        /// <exception cref="System.IO.FileNotFoundException">Thrown when the DLL doesn't exist</exception>
        public static void ThrowIfDllNotFound(string dllName)
        {
            if(String.IsNullOrEmpty(dllName))
            {
                throw new ArgumentNullException("dllName");
            }

            // Only the application base directory is checked, even though the loader's DLL search
            // could find the file elsewhere.
            var dllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dllName);

            // If it doesn't exist, we need to fail now (otherwise, we get a BadImageFormatException)
            if(!File.Exists(dllPath))
            {
                throw new FileNotFoundException(dllPath);
            }
        }
    }
}
