/*
 * Turns an identifier into a variable within a compilation context; the Try form reports success
 * as a bool.
 */
namespace BRINEMEX.Infrastructure.DDM
{
    public interface IDDMVariableResolver
    {
        string Identifier { get; }

        IDDMVariable Resolve(string identifier, IDDMCompilationContext context);

        bool TryResolve(string identifier, IDDMCompilationContext context, out IDDMVariable resolved);
    }
}
