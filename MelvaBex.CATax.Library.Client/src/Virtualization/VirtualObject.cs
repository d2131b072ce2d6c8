/*
 * Base for VirtualFile and VirtualDirectory, holding a required name, a kind, and a dispose
 * pattern whose disposedValue flag the subclasses set in their own overrides. There is no
 * finalizer, so cleanup happens only through Dispose.
 */
using System;
using System.Diagnostics;

namespace MelvaBex.CATax.Library.Client.Virtualization
{
    public enum VirtualObjectType
    {
        /// <summary>
        /// File is 1 and Directory is 2, so default(VirtualObjectType) names neither.
        /// </summary>
        File = 1, Directory
    }

    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public abstract class VirtualObject : IDisposable
    {
        protected VirtualObject(string name, VirtualObjectType type)
        {
            // Empty and whitespace-only names also throw ArgumentNullException, not just null.
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException(nameof(name));
            this.Name = name;
            this.ObjectType = type;
        }

        public string Name { get; private set; }
        public VirtualObjectType ObjectType { get; private set; }

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose() => Dispose(disposing: true);

        #endregion

        #region DebuggerDisplay

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay => Name;

        #endregion

        protected bool disposedValue = false;
    }
}
