/*
 * Serves files to callers through integer handles, in the manner of C file-descriptor calls.
 * OpenFile finds or builds a master VirtualFile in the tree under _RootDirectory, filled from the
 * library provider or from SerializeResource. It then hands out a clone registered in _FileCache
 * under the clone's handle value. ReadFromFile, SeekFile and CloseFile look clones up by handle,
 * so each open keeps its own Position while clones of one name share bytes. Masters stay in the
 * tree, so a second open of the same name doesn't load the file again.
 */
using MelvaBex.CATax.Library.Client.Core.Extensions;
using MelvaBex.CATax.Library.Client.Extensions;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Utilities.Tools;
using System.Collections.Concurrent;

namespace MelvaBex.CATax.Library.Client.Virtualization
{
    public class VirtualFileManager
    {
        #region Singleton 

        public static VirtualFileManager Instance => _Instance;

        #endregion

        #region Member vars/init

        private static readonly VirtualFileManager _Instance = new VirtualFileManager();
        /// <summary>
        /// Interpolating the enum gives its name, "ApplicationData", not a folder path; the string
        /// is only the root's label.
        /// </summary>
        private readonly VirtualDirectory _RootDirectory = new VirtualDirectory($"{Environment.SpecialFolder.ApplicationData}");
        /// <summary>
        /// Open clones keyed by HandleInt32. An entry leaves only through CloseFile.
        /// </summary>
        private readonly ConcurrentDictionary<int, VirtualFile> _FileCache = new ConcurrentDictionary<int, VirtualFile>();

        private VirtualFileManager() { }

        #region stdio file handle consts

        /// <summary>
        /// Open rejects any of these bits in oFlags. O_RDONLY is zero, so a read-only open with
        /// O_BINARY passes.
        /// </summary>
        private static readonly stdio.OFlags _UnsupportedOFlags = stdio.OFlags.O_WRONLY | stdio.OFlags.O_RDWR | stdio.OFlags.O_APPEND | stdio.OFlags.O_CREAT | stdio.OFlags.O_TRUNC | stdio.OFlags.O_EXCL | stdio.OFlags.O_TEXT | stdio.OFlags.O_U16TEXT | stdio.OFlags.O_U8TEXT | stdio.OFlags.O_OBTAIN_DIR;

        private static readonly stdio.ShFlags _AcceptedSFlags = stdio.ShFlags.SH_DENYNO;

        #endregion

        #region MEF

        /// <summary>
        /// Resolved once, on first use. If no service locator is set at that moment, or resolution
        /// fails, null is cached and every later call sees no provider.
        /// </summary>
        private static Lazy<ILibraryProvider> loader = new Lazy<ILibraryProvider>(() =>
        {
            ILibraryProvider provider = null;
            if (ServiceLocator.IsLocationProviderSet)
                provider = ServiceLocator.Current.GetInstanceSafe<ILibraryProvider>();

            return provider;
        });

        #endregion

        #endregion

        #region Public routines

        /// <summary>
        /// Counts registered clones whose SafeHandle is not marked closed.
        /// </summary>
        public int GetActiveHandleCount() => _FileCache.Where(file => !file.Value.SafeHandle.IsClosed).Count();

        /// <summary>
        /// Both overloads ignore their argument: every file counts as local when no provider was
        /// resolved.
        /// </summary>
        public bool IsLocalFile(string filePath) => GetProvider == null;

        public bool IsLocalFile(int handle) => GetProvider == null;

        public VirtualFile OpenFile(string fileName, Encoding encoding = null)
        {
            VirtualFile vFile = null;

            encoding = encoding ?? Encoding.UTF8;

            try
            {
                ResourcePathBuilder resourcePath = null;
                // A name that parses as a resource path is cached directly under the root by its
                // full text. Its bytes come from the provider's first named resource for that
                // path. With no provider, GetResource gives null and the open fails as
                // FileNotFoundException.
                if (ResourcePathBuilder.TryParse(fileName, ref resourcePath))
                {
                    vFile = _RootDirectory.GetOrAddResource(fileName,
                        (name) => GetProvider.GetResource(resourcePath),
                        (res) => SerializeResource.GetBytes(res));
                }
                else
                {
                    var dir = _RootDirectory;
                    // Other names are split on both separators with empty parts dropped. For
                    // example, "a//b/c.txt" walks or creates a and b, then caches c.txt in b, with
                    // contents from SerializeResource.DeserializeFile given the full name.
                    var path = fileName.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < path.Length - 1; i++) dir = dir.GetOrAddSubDirectory(path[i]);

                    vFile = dir.GetOrAddResource(path.Last(),
                        (name) => SerializeResource.DeserializeFile(fileName),
                        (res) => SerializeResource.GetBytes(res));
                }
            }
            catch (Exception ex)
            {
                // Every failure surfaces as FileNotFoundException with the cause as the inner
                // exception. This includes a name that holds a directory and an empty name, where
                // path.Last() throws.
                throw new FileNotFoundException(fileName, ex);
            }

            // The caller always gets a clone, not the cached master. It shares the master's bytes
            // and Length but starts at Position 0 with its own handle.
            var clonedResults = vFile.Clone();
            if (!_FileCache.TryAdd(clonedResults.HandleInt32, clonedResults)) // ref's key to clonedValue
                throw new InvalidOperationException(fileName);

            return clonedResults;
        }


        /// <summary>
        /// Example: oFlags O_BINARY (0x8000) with sFlags SH_DENYNO (0x40) opens, while O_RDWR (0x2)
        /// or SH_DENYWR (0x20) throw. pmode is not used.
        /// </summary>
        public int Open(string fileName, int oFlags, int sFlags, int pmode = 0) // partially emulates stdio.h::_sopen_s
        {
            if ((oFlags & (int)_UnsupportedOFlags) > 0) // exclude unsupported o flags
                throw new InvalidOperationException($"{nameof(VirtualFileManager)}.{nameof(Open)}(o={oFlags})");

            if ((sFlags & (int)_AcceptedSFlags) == 0) // include accepted s flags
                throw new InvalidOperationException($"{nameof(VirtualFileManager)}.{nameof(Open)}(s={sFlags})");

            return OpenFile(fileName).HandleInt32;
        }

        /// <summary>
        /// An unknown handle gives null. Otherwise it returns the bytes from Position to Length,
        /// capped by maxCount, and advances Position. For example, with Length 100, Position 40 and
        /// maxCount 16, it returns 16 bytes; with no maxCount, it returns 60.
        /// </summary>
        public byte[] ReadFromFile(int handle, uint? maxCount = null)
        {
            byte[] buffer = null;

            VirtualFile file = null;
            if (_FileCache.TryGetValue(handle, out file))
            {
                bool addRef = true;
                file.SafeHandle.DangerousAddRef(ref addRef);
                if (!addRef) throw new InvalidOperationException($"{nameof(VirtualFile)}.{nameof(ReadFromFile)}({handle})+");
                
                var bytesLeftInFile = file.Length - file.Position;
                buffer = new byte[Math.Min(maxCount ?? bytesLeftInFile, bytesLeftInFile)];
                file.Read(buffer);

                file.SafeHandle.DangerousRelease();
            }

            return buffer;
        }

        /// <summary>
        /// An unknown handle gives 0, which looks the same as a seek to the start.
        /// </summary>
        public long SeekFile(int handle, long offset, SeekOrigin origin)
        {
            long position = 0;
            VirtualFile file = null;
            if (_FileCache.TryGetValue(handle, out file))
            {
                bool addRef = true;
                file.SafeHandle.DangerousAddRef(ref addRef);
                if (!addRef) throw new InvalidOperationException($"{nameof(VirtualFile)}.{nameof(SeekFile)}({handle})+");

                position = file.Seek(offset, origin);

                file.SafeHandle.DangerousRelease();
            }

            return position;
        }

        /// <summary>
        /// Returns true whether or not the handle was open. A known handle is removed first, so
        /// closing it a second time does nothing. Only the clone is disposed; the master stays in
        /// the tree.
        /// </summary>
        public bool CloseFile(int handle)
        {
            VirtualFile file = null;
            if (_FileCache.TryRemove(handle, out file))
            {
                bool addRef = true;
                file.SafeHandle.DangerousAddRef(ref addRef);
                if (addRef)
                {
                    file.Close();

                    file.SafeHandle.DangerousRelease();
                }
            }

            return true;
        }


        #endregion

        #region Private routines

        /// <summary>
        /// May be null; see loader.
        /// </summary>
        private ILibraryProvider GetProvider => loader.Value;

        #endregion
    }
}
