/*
 * Holds the package's fixed values: the supported year bounds, the root element name and the XML
 * namespaces. Any year from MinPriorYearSupported upward is accepted and mapped to the single
 * package year MinYearSupported, whose name Configure supplies. The namespace manager and
 * LookupPrefix work as a pair: the manager maps the default prefix to the tdd 2-1-0 namespace and
 * ns100 to the bn namespace, and LookupPrefix turns a namespace into a year, accepting only the
 * ns100 one.
 */
namespace Modules.T2.Conversions.NOA
{
	using System;
	using CommonServiceLocator;
	using BRINEMEX.Infrastructure.Interfaces.Library;
	using BRINEMEX.Infrastructure.Interfaces.Providers;
	using System.Xml;
    using System.Xml.Linq;

    internal static class Spec
    {
        public const short MinYearSupported = 2022;
        public const short MinPriorYearSupported = 1994;
        public const short MaxYearSupported = 2024;

        // <Correspondence> root element
        public const string RootElementName = "Correspondence";

        // Namespaces
        public static readonly XNamespace ns_cra_bn_1_0_0 = "http://www.cra-arc.gc.ca/xmlns/bn/1-0-0";
        public static readonly XNamespace ns_cra_tdd_noa_1_0_0 = "http://www.cra-arc.gc.ca/xmlns/tdd/noa/1-0-0";
        public static readonly XNamespace ns_cra_tdd_2_1_0 = "http://www.cra-arc.gc.ca/xmlns/tdd/2-1-0";

        // determine if the specified year is supported
        public static bool IsSupported(short year)
        {
            // There is no upper bound here, so a year above MaxYearSupported also counts as
            // supported.
            return year >= MinPriorYearSupported;
        }

        // determine the tax year of the package to use
        public static short GetPackageYear(short year)
        {
            if (!IsSupported(year))
            {
                throw new ArgumentException($"{year}");
            }
            // Example: 1994 and 2030 both return 2022, while 1993 throws with "1993" as the
            // message.
            return MinYearSupported;
        }

        public static string GetPackageName(short year)
        {
            return Configure.GetPackageName(GetPackageYear(year));
        }

        internal static XmlNamespaceManager CreateNamespaceManager(XmlNameTable nameTable)
        {
            var nsManager = new XmlNamespaceManager(nameTable);
            // Registering String.Empty sets the default namespace.
            nsManager.AddNamespace(String.Empty, ns_cra_tdd_2_1_0.NamespaceName);
            nsManager.AddNamespace("ns100", ns_cra_bn_1_0_0.NamespaceName);
            return nsManager;
        }

        internal static short? LookupPrefix(XmlNamespaceManager nsManager, String nsName)
        {
            short? prefix = null;
            // A null or empty name returns null without consulting the manager.
            if (!String.IsNullOrEmpty(nsName))
            {
                var prefixName = nsManager.LookupPrefix(nsName);
                // Only the ns100 prefix maps to a year. The default namespace looks up as an empty
                // prefix and an unknown one as null, and both throw NotImplementedException.
                if (prefixName == "ns100")
                {
                    prefix = MinYearSupported;
                }
                else
                {
                    throw new NotImplementedException(nsName);
                }
            }
            return prefix;
        }
    }
}
