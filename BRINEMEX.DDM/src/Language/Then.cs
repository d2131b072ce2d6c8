/*
 * A then branch that is itself an if/then/else RuleBlock, identified by the type 'then'.
 */
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Language
{
	internal class Then : RuleBlock<Then>
	{
		public override string Type
		{
			get { return "then"; }
		}

		internal static IDDMElementBuilder<Then> Builder
		{
			get { return new Then(); }
		}
	}
}
