/*
 * Holds the tax year and root element name for one FENVALIN namespace.
 */
namespace Modules.T1.Conversions.FENVALIN
{
	internal class Spec
	{
		public short TaxYear { get; set; }
		public string NamespaceName { get; set; }
		public string RootName { get; set; }
	}
}
