using System;
using System.Windows.Forms;

namespace BralaRia.Utiles
{
    /// <summary> Shows the wait cursor until disposed </summary>
    public sealed class WaitCursor : IDisposable
    {
        readonly Cursor previous = Cursor.Current;

        public WaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = previous;
        }
    }
}
