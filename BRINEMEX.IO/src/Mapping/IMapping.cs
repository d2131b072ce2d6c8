using System.Collections.Generic;
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping
{
    /// <summary>
    /// A compiled mapping-language node, kept as an annotation on the mapping element or attribute
    /// it was compiled from.
    /// </summary>
    public interface IMapping
    {
    }

    /// <summary>
    /// A mapping node that produces a TOut from the current source element.
    /// </summary>
    public interface IMapping<out TOut> : IMapping
    {
        TOut Apply(XElement source, IMappingInterpreter mapper, MappingContext context);
    }

    /// <summary>
    /// Changes the interpreter or the context and adds no output node.
    /// </summary>
    public interface IMappingAction : IMapping
    {
        void Apply(XElement source, IMappingInterpreter mapper, MappingContext context);
    }

    /// <summary>
    /// Replaces the mapping node it annotates with the node it produces.
    /// </summary>
    public interface IMappingTransformation : IMapping
    {
        XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context);
    }

    /// <summary>
    /// Applies to the element already built from the mapping node it annotates.
    /// </summary>
    public interface IMappingScopedTransformation : IMapping
    {
        XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context);
    }

    /// <summary>
    /// Produces any number of nodes in place of the mapping node it annotates.
    /// </summary>
    public interface IMappingProjection : IMapping
    {
        IEnumerable<XObject> Apply(XElement source, IMappingInterpreter mapper, MappingContext context);
    }
}
