using System;
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping
{
    /// <summary>
    /// Turns a mapping-language element or attribute into its IMapping, by the compile method
    /// registered for its name.
    /// </summary>
    public interface IMappingFactory
    {
        IMappingFunctionFactory FunctionFactory { get; }

        IMappingFactory RegisterMethod(XName name, Func<XObject, IMapping> factoryMethod);

        IMappingFactory RegisterMethod(XName name, Func<XObject, IMappingCompiler, IMapping> factoryMethod);

        IMappingFactory RegisterMethod(XName name, Func<XObject, IMappingCompiler, MappingContext, IMapping> factoryMethod);

        IMapping Create(XObject source, IMappingCompiler compiler, MappingContext context);

        IMappingFactory RegisterLoader(Func<string, XElement> loader);

        XElement Load(string key);
    }
}
