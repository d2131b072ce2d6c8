/*
 * Registers one AFR import factory under the "[AFRT2]" key. It also gives the module lazy,
 * process-wide access to its embedded resources, a library provider, and the years and namespaces
 * AFRSpec supports. GetResourceFile and GetTransform both read resources through one shared
 * resolver rooted at the assembly's ".Resources" namespace. Callers may narrow the supported years
 * with a comma-separated list.
 */
using CommonServiceLocator;
using Modules.T2.Conversions.AFR.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BRINEMEX.Factory.Source.Internal;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Configuration;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Tools;

namespace Modules.T2.Conversions.AFR
{
    public static class Configure
    {
        public const string Name = "[AFRT2]";
        public const string JSONPATH_PROPERTY = "JSONPATH";
        public static void Container(RegisterInstanceDelegate registerInstance)
        {
            // The same factory instance is registered through ConversionCore as an
            // IPartialImporter factory and directly as an IDataConverterFactory, so both lookups
            // by Name yield one object.
            AFRImportFactory factory = new AFRImportFactory(Name, null);
            ConversionCore.RegisterFactory<IPartialImporter>(registerInstance, factory);
            registerInstance(typeof(IDataConverterFactory), Name, factory);
        }

        /// <summary>
        /// The resolver is built on first use and then shared; its root becomes
        /// "Modules.T2.Conversions.AFR.Resources", so file names resolve relative to that
        /// namespace.
        /// </summary>
        internal static readonly Lazy<EmbeddedResourceResolver> EmbeddedResolver = new Lazy<EmbeddedResourceResolver>(()
            => new EmbeddedResourceResolver(Assembly.GetExecutingAssembly(), typeof(Configure).Namespace + ".Resources"));
        internal static Stream LoadEmbeddedFile(string fileName)
        {
            return EmbeddedResolver.Value.GetResource(EmbeddedResolver.Value.GetAbsoluteResourceName(fileName));
        }

        internal static Stream GetTransform(short year)
        {
            // For example, year 2019 selects the resource "afrmapT22019.xsl".
            return GetResourceFile(string.Format("afrmapT2{0}.xsl", year));
        }

        /// <summary>
        /// Resolved once: if the service locator returns null, a SimpleLibraryProvider is used and
        /// kept for the rest of the process.
        /// </summary>
        internal static readonly Lazy<ILibraryProvider> LibraryProviderLoader = new Lazy<ILibraryProvider>(()
            => ServiceLocator.Current.GetInstance<ILibraryProvider>() ?? new SimpleLibraryProvider());
        internal static ILibraryProvider GetLibraryProvider()
        {
            return LibraryProviderLoader.Value;
        }

        internal static Stream GetResourceFile(string fileName)
        {
            return LoadEmbeddedFile(fileName);
        }

        internal static IEnumerable<string> GetSupportedNamespaces()
        {
            return AFRSpec.SupportedNamespaces;
        }

        internal static IEnumerable<short> GetSupportedYears(string years = null)
        {
            if (!string.IsNullOrWhiteSpace(years))
            {
                // For "2018,,abc,2019", the empty entry is skipped and "abc" is dropped if
                // ConvertToShort gives no value. 2018 and 2019 remain only if AFRSpec lists them,
                // and Intersect also removes repeats.
                return years.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(str => str.ConvertToShort())
                    .Where(ns => ns.HasValue)
                    .Select(ns => ns.Value)
                    .Intersect(AFRSpec.SupportedYears);
            }
            // A null, empty or whitespace-only argument returns the full AFRSpec list.
            return AFRSpec.SupportedYears;
        }
    }
}
