/*
 * Compiles an include element that names another mapping. It loads and compiles that mapping
 * through the compiler's collection and keeps the result in Mapping. Apply registers the element
 * with the interpreter under its name, where IndexElem.Lookup can later find the included
 * document.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using BRINEMEX.IO.Mapping.DSL;

namespace BRINEMEX.IO.Mapping.DSL
{
  public class IncludeElem : IMappingAction
  {
    public static IncludeElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
    {
      var element = MapHelper.GetNamedElement(source, MappingName.include);
      var name = MapHelper.GetMandatoryAttribute(element, MappingName.name);
      CompiledMapping mapping = null;
      try
      {
        // The factory runs only when the collection has to produce the mapping; a definition that
        // the loader can't find raises MappingNotFoundException.
        mapping = compiler.Collection.GetOrAddMapping(name, key => {
          var def = compiler.Factory.Load(key);
          if (def == null) { throw new MappingNotFoundException(key); }
          return compiler.Compile(def, context);
      });
      }
      catch (KeyNotFoundException ex)
      {
        throw new MappingException(source, "Included map '" + name + "' not found.", ex);
      }
      var include = new IncludeElem
      {
        Name = name,
        Select = MapHelper.GetOptAttribute(element, MappingName.select),
        Match = MapHelper.GetOptAttribute(element, MappingName.match),
        Default = MapHelper.GetOptAttribute(element, MappingName.@default),
        Mapping = mapping,
      };
      XName [] deprecated = new XName[] { MappingName.select, MappingName.match, MappingName.@default };
      // This is true when any of select, match or default is present; Serialize writes those three
      // attributes only in that case.
      include.SourceOfApply = element.Attributes().Any(a => deprecated.Contains(a.Name));
      return include;
    }

    public XElement Serialize()
    {
      var e = new XElement(MappingName.include, new XAttribute(MappingName.name, Name));
      if (SourceOfApply)
      {
        if (Select != null) { e.Add(new XAttribute(MappingName.select, Select)); }
        if (Match != null) { e.Add(new XAttribute(MappingName.match, Match)); }
        if (this.Default != null)
        {
          e.Add(new XAttribute(MappingName.@default, this.Default));
        }
      }
      return e;
    }

    public string Name { get; set; }

    public string Select { get; set; }
    public string Match { get; set; }
    public string Default { get; set; }
    public bool SourceOfApply { get; set; }

    public CompiledMapping Mapping { get; protected set; }

    public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
    {
      mapper.Include(Name, this);
    }
  }
}
