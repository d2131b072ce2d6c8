/*
 * Builds the XmlUrlResolver for an import context. The package name comes from the tax year, the
 * package is fetched from the library provider in the service locator by tax type, tax year, name
 * and version, and that package is wrapped in a PackageUrlResolver.
 */
namespace Modules.T2.Conversions.NOA
{
	using System;
	using BRINEMEX.Infrastructure.Interfaces.Providers;
	using CommonServiceLocator;
	using Modules.T2.Conversions.NOA.Tools;
	using BRINEMEX.Infrastructure.Interfaces.Library;
	using BRINEMEX.IO.Conversions;
	using System.Xml;

	public static class ResolverFactory
	{
		public static XmlUrlResolver GetResolver(IImportContext context)
		{
			return CreateLibraryResolver(context);
		}

		#region Helper Methods

		// create a package resolver that serves the library package resources
		private static XmlUrlResolver CreateLibraryResolver(IImportContext context)
		{	
			// Through Spec this throws ArgumentException for years below 1994, and every accepted
			// year maps to the 2022 package year.
			var packageName = Spec.GetPackageName(context.TaxYear);

			var packageResolver = new PackageUrlResolver(
				ServiceLocator.Current.GetInstance<ILibraryProvider>().GetResource($"{context.TaxType}", context.TaxYear, packageName, context.Version)
			);

			return packageResolver;
		}
		#endregion
	}
}
