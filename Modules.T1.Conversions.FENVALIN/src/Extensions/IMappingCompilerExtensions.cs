/*
 * Lets a mapping compiler be set up fluently: one method hands the compiler to a caller-supplied
 * registration delegate, and the other registers the compile methods for the portable-file and CSV
 * elements on the compiler's factory.
 */
using System;

using BRINEMEX.IO.Mapping;

using Modules.T1.Conversions.FENVALIN.MappingExtensions;

namespace Modules.T1.Conversions.FENVALIN.Extensions
{
    public static class IMappingCompilerExtensions
    {
        #region Methods

        public static IMappingCompiler RegisterCustomFunctions(this IMappingCompiler compiler, Func<IMappingCompiler, IMappingCompiler> register)
        {
            // A null delegate, or one that returns null, leaves the original compiler as the
            // result, so chaining continues.
            return register?.Invoke(compiler) ?? compiler;
        }

        public static IMappingCompiler RegisterCustomMethods(this IMappingCompiler compiler)
        {
            //the registrations are chained, one call per element.
            compiler.Factory
                .RegisterMethod(PortableFileElem.ElementName, PortableFileElem.Compile)
                .RegisterMethod(CSVColElem.ElementName, CSVColElem.Compile)
                .RegisterMethod(CSVRowElem.ElementName, CSVRowElem.Compile)
                .RegisterMethod(CSVElem.ElementName, CSVElem.Compile);
            return compiler;
        }

        #endregion
    }
}
