namespace BRINEMEX.DDM.Language
{
	/// <summary>
	/// Class Else.
	/// Implements the <see cref="BRINEMEX.DDM.Language.RuleBlock{BRINEMEX.DDM.Language.Else}" />
	/// </summary>
	/// <seealso cref="BRINEMEX.DDM.Language.RuleBlock{BRINEMEX.DDM.Language.Else}" />
	internal class Else : RuleBlock<Else>
	{
		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>The element name.</value>
		public override string Type => DDMName.@else;

		/// <summary>
		/// Gets the DDM element builder.
		/// </summary>
		/// <value>The builder.</value>
		internal new static IDDMElementBuilder<Else> Builder => new Else();
	}
}
