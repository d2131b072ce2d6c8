/*
 * Wraps a mapping element and takes its Name from the name attribute, except on apply,
 * apply_template and format elements. The element is stored through CloneWithAnnotations. Clone
 * passes the stored element back through the public constructor, so name extraction and that copy
 * step run again.
 */
using System;
using System.Diagnostics;
using System.Xml.Linq;

using BRINEMEX.Infrastructure.Interfaces.Misc;
using BRINEMEX.IO.Extensions;
using BRINEMEX.IO.Mapping.DSL;

namespace BRINEMEX.IO.Mapping
{
    [DebuggerDisplay("{_DebuggerDisplay}")]
    public class CompiledMapping : ICloneable_<CompiledMapping>, IMapping
    {
        public CompiledMapping(XElement mapping)
        {
            if (mapping == null) { throw new ArgumentNullException(nameof(mapping)); }
            var maybeName = mapping.GetOptAttribute(MappingName.name);
            // Name stays null when the attribute is missing or empty, and also for these three
            // element kinds even when they carry a name. The debugger display then falls back to
            // the class name.
            if (!string.IsNullOrEmpty(maybeName) && mapping.Name != MappingName.apply && mapping.Name != MappingName.apply_template && mapping.Name != MappingName.format)
            {
                Name = maybeName;
            }
            Mapping = mapping.CloneWithAnnotations(typeof(IMapping));
        }

        protected CompiledMapping(CompiledMapping other) : this(other.Mapping) { }

        public string Name { get; }
        public XElement Mapping { get; }
        public CompiledMapping Clone() { return new CompiledMapping(this); }



        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay => Name ?? nameof(CompiledMapping);
    }
}
