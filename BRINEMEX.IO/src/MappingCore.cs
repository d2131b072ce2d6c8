 /*
  * Resolves the library and cache providers, loads mapping package files through the cache, and
  * compiles a package's entry points into a running mapping program. Providers come from the
  * service locator on first use; if the library lookup fails a built-in provider is used, and if
  * the cache lookup fails a do-nothing cache stands in. GetMappingPackageFile builds a cache key
  * and opens the package through the library provider only when the cache supplies no entry.
  * StartProgramFrom registers a loader on the compiler's factory before compiling, so references
  * between mapping files resolve against the same package.
  */
 using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Mapping;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.IO
{
    public static class MappingCore
    {
        /// <summary>
        /// Resolved once, on first access; any exception from the service locator falls back to the
        /// simple provider, so this never yields a locator failure.
        /// </summary>
        private static readonly Lazy<ILibraryProvider> _LibraryProviderLoader = new Lazy<ILibraryProvider>(() =>
        {
            ILibraryProvider provider = null;
            try
            {
                provider = ServiceLocator.Current.GetInstance<ILibraryProvider>();
            }
            catch
            {
                provider = new BRINEMEX.Factory.Source.Internal.SimpleLibraryProvider();
            }
            return provider;
        });
        /// <summary>
        /// Any exception is swallowed and leaves null; the CacheProvider property substitutes the
        /// no-op cache in that case.
        /// </summary>
        private static readonly Lazy<ICacheProvider> _CacheProviderLoader = new Lazy<ICacheProvider>(() =>
        {
            ICacheProvider provider = null;
            try
            {
                provider = ServiceLocator.Current.GetInstance<ICacheProvider>();
            }
            catch
            {
                // ignore...
            }
            return provider;
        });

        private static ILibraryProvider LibraryProvider
        {
            get { return _LibraryProviderLoader.Value; }
        }

        private static ICacheProvider CacheProvider
        {
            get { return _CacheProviderLoader.Value ?? CacheProviderNull.Instance; }
        }

        /// <summary>
        /// Cache that stores nothing: Exists is always false and GetObject always null, so every
        /// lookup misses and callers rebuild their value each time.
        /// </summary>
        private sealed class CacheProviderNull : ICacheProvider
        {
            private static readonly Lazy<ICacheProvider> _Loader = new Lazy<ICacheProvider>(() =>
            {
                return new CacheProviderNull();
            });

            private CacheProviderNull() { }

            public static ICacheProvider Instance
            {
                get { return _Loader.Value; }
            }

            public void AddObject(string cacheID, object obj) { }
            public bool Exists(string cacheID, Type type) { return false; }
            public object GetObject(string cacheID) { return null; }
            public void RemoveObject(string cacheID) { }
        }

        public const string PackageMappingsFolderName = "Mappings";
        public const string PackageSchemasFolderName = "Schemas";
        public const string IndexFileName = "_index.txt";
        public const string EntryFileName = "_entry.txt";
        /// <summary>
        /// Built on the first GetEmbeddedSchemaSet call; each embedded XSD is added under its own
        /// target namespace, and the reader is disposed right after the schema is added.
        /// </summary>
        private static readonly Lazy<XmlSchemaSet> _SchemaSetLoader
            = new Lazy<XmlSchemaSet>(() =>
        {
            XmlSchemaSet schemas = new XmlSchemaSet();
            foreach (Tuple<string, string> resource in new Tuple<string, string>[] {
                Tuple.Create("BRINEMEX.IO.Schemas.Diagnostic.xsd", Mapping.MappingName.Diagnostics.nsdiag.NamespaceName),
                Tuple.Create("BRINEMEX.IO.Schemas.mapping.xsd", Mapping.MappingName.nsmap.NamespaceName),
            })
            {
                using (Stream stream = typeof(MappingCore).GetTypeInfo().Assembly.GetManifestResourceStream(resource.Item1))
                {
                    using (XmlReader xmlReader = XmlReader.Create(stream))
                    {
                        schemas.Add(resource.Item2, xmlReader);
                    }
                }
            }

            return schemas;
        });

        public static XDocument LoadDocument(string filePath)
        {
            // Line info is kept so later validation or compile errors can point at positions in
            // the source text.
            return XDocument.Parse(File.ReadAllText(filePath), LoadOptions.SetBaseUri | LoadOptions.SetLineInfo);
        }

        public static XDocument LoadDocument(Stream stream)
        {
            return XDocument.Load(stream, LoadOptions.SetBaseUri | LoadOptions.SetLineInfo);
        }

        public static MappingPackageFile GetMappingPackageFile(TaxTypeEnum type, short year, string version, string resourceName)
        {
            return GetMappingPackageFile(CacheProvider, LibraryProvider, type, year, version, resourceName);
        }

        public static MappingPackageFile GetMappingPackageFile(this ILibraryProvider libraryProvider, TaxTypeEnum type, short year, string version, string resourceName)
        {
            return GetMappingPackageFile(CacheProvider, libraryProvider, type, year, version, resourceName);
        }

        /// <summary>
        /// Null providers are replaced by the defaults, so callers may pass null for either.
        /// </summary>
        public static MappingPackageFile GetMappingPackageFile(ICacheProvider cacheProvider, ILibraryProvider libraryProvider, TaxTypeEnum type, short year, string version, string resourceName)
        {
            string cacheId = BuildResourceCacheKey<MappingPackageFile>(type, year, version, resourceName);

            cacheProvider = cacheProvider ?? CacheProvider;
            libraryProvider = libraryProvider ?? LibraryProvider;

            // Any failure while fetching or opening the resource is swallowed and the factory
            // returns null, so a missing or broken package shows up as a null result, not an
            // exception.
            return cacheProvider.GetOrAdd(cacheId, () =>
            {
                MappingPackageFile instance = null;
                try
                {
                    instance = MappingPackageFile.OpenResource(
                        libraryProvider.GetResource(
                            string.Format("{0}", type),
                            year,
                            resourceName,
                            version
                            ));
                }
                catch (Exception)
                {
                    // no-op...
                }
                return instance;
            });
        }

        /// <summary>
        /// For example, T = MappingPackageFile, resource "main.zip" and version "1" give
        /// "MappingPackageFile:{type}-{year}.MAIN.ZIP_1"; only the resource name is upper-cased, so
        /// it alone is case-insensitive in the key, and a null resource name throws.
        /// </summary>
        public static string BuildResourceCacheKey<T>(TaxTypeEnum type, short year, string version, string resourceName)
        {
            return string.Format("{0}:{1}-{2}.{3}_{4}", typeof(T).Name, type, year, resourceName.ToUpperInvariant(), version);
        }

        public static IMappingCompiler NewDefaultMappingCompiler()
        {
            return new MappingCompiler(NewDefaultMappingFactory());
        }

        public static IMappingFactory NewDefaultMappingFactory()
        {
            return new MappingFactory();
        }

        public static IMappingFunctionFactory NewDefaultMappingFunctionFactory()
        {
            return new MappingFunctionFactory();
        }

        public static MappingProgram StartProgramFrom(IResourceInstance mappingResource, IMappingCompiler compiler = null)
        {
            var packageFile = MappingPackageFile.OpenResource(mappingResource);
            return StartProgramFrom(packageFile, compiler);
        }

        /// <summary>
        /// The compiler passed in is changed: a loader is registered on its factory and every entry
        /// point is compiled into it.
        /// </summary>
        public static MappingProgram StartProgramFrom(MappingPackageFile packageFile, IMappingCompiler compiler = null)
        {
            if (packageFile == null)
            {
                throw new ArgumentNullException("packageFile");
            }

            if (compiler == null)
            {
                compiler = NewDefaultMappingCompiler();
            }

            // Must be registered before Load runs, so that names referenced from one mapping file
            // resolve to the root element of another file in this package, or null when the
            // package has no such file.
            compiler.Factory.RegisterLoader(name =>
            {
                return packageFile.GetMappingFile(name)?.Root;
            });

            // Entry points are loaded and compiled in the order the package lists them.
            foreach (var entryPoint in packageFile.EntryPoints)
            {
                var element = compiler.Factory.Load(entryPoint);
                compiler.Compile(element);
            }

            return MappingProgram.StartFrom(compiler);
        }

        /// <summary>
        /// Writes the resource into memory, opens that copy as a package, and reads the named file
        /// from its schemas folder.
        /// </summary>
        public static XDocument LoadSchema(IResourceInstance mappingResource, string schemaName)
        {
            if (mappingResource == null)
            {
                throw new ArgumentNullException("mappingResource");
            }

            if (string.IsNullOrEmpty(schemaName))
            {
                throw new ArgumentNullException("schemaName");
            }

            using (var ms = new MemoryStream())
            {
                using (new StreamBookmark(ms))
                {
                    // A false result from serialization stops here, since an empty or partial
                    // stream could not be opened as a package.
                    if (!SerializeResource.Serialize(mappingResource, ms))
                    {
                        throw new InvalidOperationException("MappingCore.LoadSchema");
                    }
                }

                using (var package = new BRINEMEX.Factory.Source.Internal.PackageFile(ms))
                {
                    // Path.Combine uses the platform separator, so the entry path inside the
                    // package follows the running platform's convention.
                    var path = Path.Combine(PackageSchemasFolderName, schemaName);
                    return package.GetXml(path, LoadOptions.SetBaseUri | LoadOptions.SetLineInfo);
                }
            }
        }

        public static XDocument LoadSchema(MappingPackageFile packageFile, string schemaName)
        {
            // Both a null package and a schema that is not found end in the same
            // ArgumentNullException naming packageFile.
            XDocument xdoc = packageFile?.GetSchemaFile(schemaName);
            if (xdoc == null)
            {
                throw new ArgumentNullException("packageFile");
            }
            return xdoc;
        }

        public static XmlSchemaSet GetEmbeddedSchemaSet()
        {
            return _SchemaSetLoader.Value;
        }
    }
}
