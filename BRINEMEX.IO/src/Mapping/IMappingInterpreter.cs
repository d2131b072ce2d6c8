using System;
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping
{
    /// <summary>
    /// Runs a compiled mapping over a data element (Mapper and UpMapper build the template's
    /// shape, DownMapper follows the data's shape) and keeps the named actions included on the way.
    /// </summary>
    public interface IMappingInterpreter
    {
        int NextAvailableInstance { get; }

        XElement Transform(XElement data, CompiledMapping mapping);

        XElement Transform(XElement data, CompiledMapping mapping, MappingContext context);

        XObject TransformInternal(XElement data, CompiledMapping mapping, MappingContext context);

        void Include(String key, IMappingAction action);

        IMappingAction ResolveAction(String key);

        TMappingAction ResolveAction<TMappingAction>(String key) where TMappingAction : class, IMappingAction;
    }
}
