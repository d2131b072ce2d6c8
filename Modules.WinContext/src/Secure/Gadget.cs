/*
 * Declares the P/Invoke bindings to the native gadget.dll that UX calls: string-returning user and
 * customer lookups, calls that fill a caller-supplied StringBuilder, and SpinInt.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Modules.WinContext.Secure
{
    internal static class Gadget
    {
        // Standard name of the Gadget dll
        internal const string DLL_FILENAME = "gadget.dll";

        /// <summary>
        /// The native ANSI string result is marshalled into a managed string.
        /// </summary>
        [DllImport(DLL_FILENAME,
        CallingConvention = CallingConvention.Cdecl,
        EntryPoint = "?GetUserInfo1@@YGPADXZ")]
        [return: MarshalAs(UnmanagedType.LPStr)]

        internal static extern string GetUserInfo1();   // Gets CIN


        [DllImport(DLL_FILENAME,
        CallingConvention = CallingConvention.Cdecl,
        EntryPoint = "?GetUserInfo@@YGPADXZ")]
        [return: MarshalAs(UnmanagedType.LPStr)]

        internal static extern string GetUserInfo();


        /// <summary>
        /// Writes into the caller's StringBuilder, so its capacity must cover the output; UX
        /// allocates 400 characters.
        /// </summary>
        [DllImport(DLL_FILENAME,
        CallingConvention = CallingConvention.Cdecl,
        EntryPoint = "?GetUserIce@@YAXPAD@Z")]

        internal static extern void GetUserIce(StringBuilder pwd);

        [DllImport(DLL_FILENAME,
        CallingConvention = CallingConvention.Cdecl,
        EntryPoint = "?GetUserIceVine@@YAXPAD@Z")]

        internal static extern void GetUserIceVine(StringBuilder pwd);


        /// <summary>
        /// Both GetCustInfo bindings use StdCall with ANSI marshalling, unlike the Cdecl entries,
        /// and their entry point names select the string or integer overload.
        /// </summary>
        [DllImport(DLL_FILENAME,
        CharSet = CharSet.Ansi,
        CallingConvention = CallingConvention.StdCall,
        EntryPoint = "?GetCustInfo@@YGPADPAD@Z")]
        [return: MarshalAs(UnmanagedType.LPStr)]

        internal static extern string GetCustInfoM(string InStr);   // String input


        [DllImport(DLL_FILENAME,
        CharSet = CharSet.Ansi,
        CallingConvention = CallingConvention.StdCall,
        EntryPoint = "?GetCustInfo@@YGPADH@Z")]
        [return: MarshalAs(UnmanagedType.LPStr)]

        internal static extern string GetCustInfoS(int InVal);  // Integer input

        /// <summary>
        /// k and t are inputs, s is filled by the native side, and n, f, p and e are read and
        /// written by reference; UX.Reference casts the returned int to BrinemexErrorCodes.
        /// </summary>
        [DllImport(DLL_FILENAME,
        CallingConvention = CallingConvention.Cdecl,
        EntryPoint = "?SpinInt@@YAHPBDPADPAHH222@Z")]

        internal static extern int SpinInt(string k, StringBuilder s, ref int n, short t,
                    ref bool f, ref bool p, ref bool e);

    }
}
