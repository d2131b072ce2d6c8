/*
 * Gives each VirtualFile a distinct non-zero handle value. It allocates an unmanaged block holding
 * the UTF-8 bytes of Signature, and the block's address becomes the handle. ReleaseHandle frees
 * the block.
 */
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Text;

namespace MelvaBex.CATax.Library.Client.Virtualization
{
    public class SafeVirtualFileHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public const string Signature = "SVFH\0";

        public SafeVirtualFileHandle() : base(true)
        {
            var guts = System.Text.Encoding.UTF8.GetBytes(Signature);
            SetHandle(Marshal.AllocHGlobal(guts.Length));
            Marshal.Copy(guts, 0, this.handle, guts.Length);
        }
        protected override bool ReleaseHandle()
        {
            Marshal.FreeHGlobal(this.handle);
            return true;
        }
    }
}
