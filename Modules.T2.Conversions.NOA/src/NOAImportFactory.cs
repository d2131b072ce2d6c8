/*
 * Creates NOAFileProvider prototypes under the given name, and hands out one shared NOAImporter
 * built in the constructor.
 */
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Conversions;

namespace Modules.T2.Conversions.NOA
{
	public class NOAImportFactory : BasePartialImportFactory
	{
		private readonly IPartialImporter _Importer;

		public NOAImportFactory(string name, string param1 = null, string param2 = null)
			: base(name, () => NOAFileProvider.CreatePrototype(name), param1, param2)
		{
			_Importer = new NOAImporter(name);
		}

		public override IPartialImporter GetImporter() => _Importer;
	}
}
