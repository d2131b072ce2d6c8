/*
 * MappingPackageFile loads a mapping package archive into memory. The archive has two text files:
 * an index, which maps archive entries to map names, and an entry list, which marks which maps are
 * entry points. Indexed entries are parsed as mapping documents and stored by map name; any other
 * entry is kept as text under its entry path. OpenResource first serializes a resource instance
 * into a memory stream, then reads that stream back as a PackageFile. All name lookups use
 * ResourceNameEqualityComparer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BRINEMEX.Factory.Source.Internal;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.IO.Extensions;
using BRINEMEX.IO.Tools;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.IO.Mapping
{
    public class MappingPackageFile
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly List<string> _EntryPoints = new List<string>();
        /// <summary>
        /// Keyed by map name from the index, not by archive path.
        /// </summary>
        private readonly ConcurrentDictionary<string, XDocument> _MappingFiles = new ConcurrentDictionary<string, XDocument>(EntryNameComparer);
        /// <summary>
        /// Keyed by archive entry path, holding decoded text.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _OtherFiles = new ConcurrentDictionary<string, string>(EntryNameComparer);

        public static string EntryFilePath { get; } = Path.Combine("Mappings", "_entry.txt");
        public static string IndexFilePath { get; } = Path.Combine("Mappings", "_index.txt");

        public String Name { get; private set; }

        public static MappingPackageFile OpenResource(IResourceInstance resourceInstance)
        {
            if (resourceInstance == null) { throw new ArgumentNullException("resourceInstance"); }

            MappingPackageFile ret = null;
            using (var stream = new MemoryStream())
            {
                //write hub resource to a zip archive stream
                if (false == SerializeResource.Serialize(resourceInstance, stream, null))
                {
                    throw new InvalidOperationException("OpenResource");
                }
                // Rewinds so reading starts at the archive just written rather than at the
                // stream's end.
                stream.Rewind();

                //read back zip archive stream, index and load all mapping
                using (var file = new PackageFile(stream))
                {
                    ret = OpenPackageFile(file);
                    // Replaces the package name set by OpenPackageFile with the resource's name.
                    ret.Name = resourceInstance.Name;
                }
            }
            return ret;
        }
        public static MappingPackageFile OpenPackageFile(PackageFile packageFile)
        {
            if (packageFile == null) { throw new ArgumentNullException("packageFile"); }
            if (packageFile.HasEntry(EntryFilePath) == false) { throw new FileNotFoundException(EntryFilePath); }
            if (packageFile.HasEntry(IndexFilePath) == false) { throw new FileNotFoundException(IndexFilePath); }

            var ret = new MappingPackageFile() { Name = packageFile.Name };

            // Distinct removes repeated identical lines, but two different lines naming the same
            // file still make ToDictionary throw ArgumentException.
            var indexMapping =
                packageFile.GetAllLines(IndexFilePath)
                .Distinct(EntryNameComparer)
                .Select((line) => MappingMetaInfo.Parse(line))
                .ToDictionary((x) => x.FileName, (x) => x, EntryNameComparer);

            // Entry lines are not deduplicated, so a repeated line for one file makes ToDictionary
            // throw.
            var entryMapping =
                packageFile.GetAllLines(EntryFilePath)
                .Select((line) => MappingMetaInfo.Parse(line))
                .ToDictionary((x) => x.FileName, (x) => x.MapName, EntryNameComparer);

            var allKnownFiles = new[] { EntryFilePath, IndexFilePath };
            foreach (var file in packageFile.EnumerateRawContent())
            {
                if (!EntryNameComparer.Equals(file.Key, IndexFilePath) && !EntryNameComparer.Equals(file.Key, EntryFilePath))
                {
                    // Only indexed entries become mappings, and an entry point is recorded only
                    // for a file that is also indexed.
                    if (indexMapping.TryGetValue(file.Key, out MappingMetaInfo mapping))
                    {
                        ret.AddMapping(mapping.MapName, file.Value);
                        if (entryMapping.TryGetValue(file.Key, out string entryMapName))
                        {
                            ret.AddEntryPoint(entryMapName);
                        }
                    }
                    else if(allKnownFiles.Contains(file.Key, EntryNameComparer) == false)
                    {
                        ret.AddOtherFile(file.Key, file.Value);
                    }
                }
            }

            return ret;
        }

        private MappingPackageFile AddMapping(String name, Byte[] content)
        {
            using (var stream = new MemoryStream(content))
            {
                XDocument xml = MappingCore.LoadDocument(stream);
                return AddMapping(name, xml);
            }
        }
        private MappingPackageFile AddMapping(String name, XDocument map)
        {
            // TryAdd keeps the first document when two files share a map name.
            _MappingFiles.TryAdd(name, map);
            return this;
        }

        private MappingPackageFile AddEntryPoint(String name)
        {
            // Skips empty names and duplicates, and requires the map to be loaded already;
            // OpenPackageFile calls this right after AddMapping, which satisfies that.
            if (!String.IsNullOrEmpty(name)
                && !_EntryPoints.Contains(name)
                && _MappingFiles.ContainsKey(name))
            {
                _EntryPoints.Add(name);
            }
            return this;
        }

        private MappingPackageFile AddOtherFile(String name, Byte[] content)
        {
            using (var stream = new MemoryStream(content))
            using (var reader = new StreamReader(stream))
            {
                var final = reader.ReadToEnd();
                return AddOtherFile(name, final);
            }
        }
        private MappingPackageFile AddOtherFile(String name, String content)
        {
            _OtherFiles.TryAdd(name, content);
            return this;
        }

        public XDocument GetMappingFile(String name)
        {
            if (!_MappingFiles.TryGetValue(name, out XDocument ret)) { throw new FileNotFoundException(name); }
            return ret;
        }
        public IEnumerable<String> EntryPoints => _EntryPoints;

        public XDocument GetSchemaFile(String name)
        {
            XDocument ret = null;
            // GetFile throws FileNotFoundException for a missing schema; null comes back only when
            // the file is empty.
            var content = GetFile(Path.Combine("Schemas", name));
            if (!String.IsNullOrEmpty(content))
            {
                // Keeps base URI and line info so schema errors can point to positions.
                ret = XDocument.Parse(content, LoadOptions.SetBaseUri | LoadOptions.SetLineInfo);
            }
            return ret;
        }
        public String GetFile(String name)
        {
            // Plain files are looked up first, then a mapping with that name, which is returned as
            // its serialized XML text.
            if (!_OtherFiles.TryGetValue(name, out String ret))
            {
                if (_MappingFiles.TryGetValue(name, out XDocument mapping))
                {
                    ret = mapping.ToString();
                }
                else
                {
                    throw new FileNotFoundException(name);
                }
            }
            return ret;
        }

        /// <summary>
        /// Shared by every dictionary here and by index parsing, so path matching behaves the same
        /// everywhere.
        /// </summary>
        private static readonly IEqualityComparer<String> EntryNameComparer = new BRINEMEX.IO.Tools.ResourceNameEqualityComparer();
    }
}
