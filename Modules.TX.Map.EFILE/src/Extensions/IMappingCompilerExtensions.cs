/*
 * Lets a function-registration delegate be applied to a mapping compiler inline.
 */
using BRINEMEX.IO.Mapping;

namespace Modules.TX.Map.EFILE.Extensions
{
    public static class IMappingCompilerExtensions {
        public static IMappingCompiler RegisterFunctions( this IMappingCompiler compiler, System.Func<IMappingCompiler, IMappingCompiler> register ) {
            // A null delegate, or one that returns null, leaves the original compiler as the
            // result.
            return register?.Invoke( compiler ) ?? compiler;
        }
    }
}
