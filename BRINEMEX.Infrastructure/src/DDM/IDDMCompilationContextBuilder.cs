namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Represents a compilation context builder.
    /// </summary>
    /// <remarks>
    /// Has a fully fluent interface.
    /// </remarks>
    public interface IDDMCompilationContextBuilder
    {
        /// <summary>
        /// Sets the tax context for this compilation context. This is optional
        /// </summary>
        /// <param name="taxContext">The tax context to set for this compilation context.</param>
        /// <returns>The compilation context builder as a fluent interface.</returns>
        IDDMCompilationContextBuilder SetTaxContext(ITaxContext taxContext);

        /// <summary>
        /// Adds a variable resolver for variable identifiers for the expression.
        /// </summary>
        /// <param name="variableResolver">The variable resolver to add.</param>
        /// <returns>The compilation context builder as a fluent interface.</returns>
        IDDMCompilationContextBuilder AddVariableResolver(IDDMVariableResolver variableResolver);

        /// <summary>
        /// Builds a fully configured compilation context.
        /// </summary>
        /// <returns>A configured compilation context as configured by this builder.</returns>
        IDDMCompilationContext BuildContext();
    }
}
