/*
 * Index record that pairs a 16-character page key with the offset and byte length of two sections,
 * Q and R.
 */
using System;
using System.Runtime.InteropServices;

namespace BRINEMEX.Factory.Wigl
{
    public struct FormWiglPageIndex_t
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Char[] PageKey;

        public Int32 OffsetQ;
        public Int32 cbLenQ;

        public Int32 OffsetR;
        public Int32 cbLenR;
    };
}
