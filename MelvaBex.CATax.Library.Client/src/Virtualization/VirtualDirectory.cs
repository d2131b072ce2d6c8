/*
 * Holds a case-insensitive tree of VirtualFile and VirtualDirectory entries in a concurrent
 * dictionary, where each name maps to one object. Lookups give null for an absent name and throw
 * ArgumentException when the name holds the other kind of object. The GetOrAdd methods create
 * missing entries. Removing an entry disposes it, and a directory's Dispose works down through
 * every child.
 */
using System;
using System.Collections.Concurrent;

namespace MelvaBex.CATax.Library.Client.Virtualization
{
    public class VirtualDirectory : VirtualObject
    {
        public static VirtualDirectory Create(string name, VirtualDirectory parent = null) => new VirtualDirectory(name, parent);

        public VirtualDirectory(string name, VirtualDirectory parent = null) : base(name, VirtualObjectType.Directory) => Parent = parent;

        public VirtualDirectory Parent { get; private set; }

        public int Count => _ObjectsInDirectory.Count;

        public VirtualDirectory GetSubDirectory(string name)
        {
            VirtualObject subDir = null;
            // An absent name gives null, but a name holding a file throws, so callers can tell the
            // two cases apart.
            if (_ObjectsInDirectory.TryGetValue(name, out subDir) && subDir?.ObjectType == VirtualObjectType.File)
                throw new ArgumentException(name);

            return subDir as VirtualDirectory;
        }

        public VirtualDirectory GetOrAddSubDirectory(string name)
        {
            // A new child gets this directory as Parent. If the name already holds a file, nothing
            // is added and ArgumentException is thrown.
            var subDir = _ObjectsInDirectory.GetOrAdd(name, (n) => new VirtualDirectory(name, this));
            if (subDir?.ObjectType != VirtualObjectType.Directory)
                throw new ArgumentException(name);

            return subDir as VirtualDirectory;
        }

        public VirtualFile GetFile(string name)
        {
            VirtualObject file = null;
            if (_ObjectsInDirectory.TryGetValue(name, out file) && file?.ObjectType == VirtualObjectType.Directory)
                throw new ArgumentException(name);

            return file as VirtualFile;
        }

        public VirtualFile GetOrAddFile(string name) => GetOrAddFile(name, (n) => new VirtualFile(n));
        public VirtualFile GetOrAddFile(string name, Func<string, VirtualFile> valueFactory)
        {
            if (valueFactory == null) throw new ArgumentNullException(nameof(valueFactory));

            // The update delegate keeps an existing object and reruns valueFactory only when the
            // stored value is null, so a name whose factory once gave null is retried on the next
            // call. Under contention ConcurrentDictionary may run the factory more than once and
            // keep only one result.
            var file = _ObjectsInDirectory.AddOrUpdate(name, valueFactory, (key, existing) => existing ?? valueFactory(key));

            // A null factory result stays stored under the name but is reported as
            // FileNotFoundException.
            if (file == null) throw new System.IO.FileNotFoundException(name);

            // An existing subdirectory with this name comes back from AddOrUpdate unchanged and is
            // rejected here.
            if (file.ObjectType != VirtualObjectType.File)
                throw new ArgumentException(name);

            return file as VirtualFile;
        }

        public bool TryRemove(string name)
        {
            bool hasRemovedFile = false;
            VirtualObject removedFile = null;
            if (_ObjectsInDirectory.TryRemove(name, out removedFile))
            {
                // The removed object is disposed, so references still held elsewhere point at a
                // disposed object.
                removedFile?.Dispose();
                hasRemovedFile = true;
            }
            return hasRemovedFile;
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Disposes every child, recursing through subdirectories, then empties the
                    // map. The directory is not removed from its parent's map.
                    Parent = null;

                    foreach (var fileInDir in _ObjectsInDirectory) fileInDir.Value?.Dispose();
                    _ObjectsInDirectory.Clear();
                }

                disposedValue = true;
            }
        }

        #region Private fields

        /// <summary>
        /// Invariant-culture, case-insensitive keys: "Data" and "DATA" name the same entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, VirtualObject> _ObjectsInDirectory = new ConcurrentDictionary<string, VirtualObject>(StringComparer.InvariantCultureIgnoreCase);

        #endregion
    }
}
