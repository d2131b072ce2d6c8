/*
 * Returns a provider's raw plan data structures in a single request, without building filing,
 * applicant or plan objects. The request is assembled by DataRequestBuilder from the provider and
 * the context, and a null result from GetPlanData becomes an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Extensions;
using BRINEMEX.IO.Tools;

// ReSharper disable once CheckNamespace
namespace BRINEMEX.IO.Conversions.BRINEMEX
{
	public class BRINEMEXPartialImporter : BasePartialImporter
	{
		public BRINEMEXPartialImporter(string name)
			: base (name)
		{ }

		public override bool IsSupported(IFileProviderEx provider)
		{
			return base.IsSupported(provider)
				&& (provider is IGetData);
		}

		public override System.Collections.Generic.IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
		{
			// The cast comes before the support check but is used only after IsSupported has
			// confirmed IGetData.
			var getData = provider as IGetData;

			if (!IsSupported(provider))
			{
				throw new ConversionException(ConversionErrorCode.UnsupportedImport);
			}


			IDataRequest request =
				new DataRequestBuilder()
				.AddProvider(provider)
				.AddContext(context)
				.Build();

			var data = getData.GetPlanData(request);

			return (data ?? Enumerable.Empty<IStructureData>());
		}
	}
}
