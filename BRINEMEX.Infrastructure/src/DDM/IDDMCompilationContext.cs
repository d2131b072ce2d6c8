using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Represents a compilation context for #IDDMExpression-s.
    /// </summary>
    public interface IDDMCompilationContext : IDDMRulesContext, ITaxContext, Interfaces.Misc.ICloneable_<IDDMCompilationContext>
    {
        /// <summary>
        /// Compiles an expression to valid #IDDMExpression.
        /// </summary>
        /// <remarks>
        /// Note: Setup (compile-time) errors will be returned in separate call to #VariableResolver.
        /// </remarks>
        /// <param name="expression">Expression to compile.</param>
        /// <returns>The compiled #IDDMExpression.</returns>
        IDDMExpression Compile(string expression);

        /// <summary>
        /// Manually resolve a single variable descriptor.
        /// </summary>
        /// <param name="identifier">The variable identifier.</param>
        /// <returns>If the variable is resolved, then returns a #IDDMVariable representing the identifier, 
        /// otherwise null.</returns>
        IDDMVariable ResolveVariable(string identifier);

        /// <summary>
        /// All resolved variables yet for this context (including those resolved internally by @Compile method).
        /// </summary>
        IEnumerable<IDDMVariable> ResolvedVariables { get; }
    }
}
