using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping
{
    /// <summary>
    /// Compiles mapping documents with its factory and keeps them in its collection.
    /// </summary>
    public interface IMappingCompiler
    {
        IMappingFactory Factory { get; }

        MappingCollection Collection { get; }

        CompiledMapping Compile(XElement mapping);

        CompiledMapping Compile(XElement mapping, MappingContext context);

        CompiledMapping CompileInternal(XElement mapping, MappingContext context);
    }
}
