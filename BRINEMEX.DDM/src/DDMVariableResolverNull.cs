/*
 * Null-object resolver in which every lookup fails: Resolve returns null and TryResolve returns
 * false with a null variable; one shared instance is created in the static constructor and exposed
 * as Empty.
 */
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.DDM
{
    class DDMVariableResolverNull : IDDMVariableResolver
    {
        static DDMVariableResolverNull()
        {
            Empty = new DDMVariableResolverNull();
        }

        public static IDDMVariableResolver Empty { get; private set; }

        public string Identifier
        {
            get { return string.Empty; }
        }

        public IDDMVariable Resolve(string identifier, IDDMCompilationContext context)
        {
            return null;
        }

        public bool TryResolve(string identifier, IDDMCompilationContext context, out IDDMVariable resolved)
        {
            resolved = null;
            return false;
        }
    }
}
