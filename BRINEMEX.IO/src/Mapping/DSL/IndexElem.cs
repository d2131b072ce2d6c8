/*
 * Describes a keyed lookup into the document of an included mapping. Apply only registers the
 * element under its ID. Lookup resolves the IncludeElem named by Name, builds an XPath from
 * Select, Match and Use around the given value, and returns the text of the first hit.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BRINEMEX.IO.Mapping.DSL
{
  /// <summary>
  /// Element || DataReference
  ///   mapping:index
  ///
  /// ACTION:
  /// 
  /// RenditionContent.Element
  /// SchemaType.DataReference
  ///
  /// ORIGIN:
  /// 
  /// http://xbrl.org/2006/xbrldi
  /// 
  /// RETRIEVAL:
  /// 
  /// http://www.xbrl.org/2006/xbrldi-2006.xsd
  /// </summary>
  public class IndexElem : IMappingAction
  {
    public static IndexElem Compile(XObject source)
    {
      var element = MapHelper.GetNamedElement(source, MappingName.index);
      return new IndexElem
      {
        ID = MapHelper.GetMandatoryAttribute(element, MappingName.id),
        Name = MapHelper.GetMandatoryAttribute(element, MappingName.name),
        Select = MapHelper.GetMandatoryAttribute(element, MappingName.select),
        Match = MapHelper.GetMandatoryAttribute(element, MappingName.match),
        Use = MapHelper.GetMandatoryAttribute(element, MappingName.use),
        Default = MapHelper.GetOptAttribute(element, MappingName.@default),
      };
    }

    public string ID { get; set; } // DSL ID
    public string Name { get; set; } // IncludeElem.Name
    public string Select { get; set; }
    public string Match { get; set; }
    public string Use { get; set; }
    public string Default { get; set; }

    public XElement Serialize()
    {
      // The five mandatory attributes are always written; default is written only when set.
      var e = new XElement(MappingName.index, new XAttribute(MappingName.id, ID), new XAttribute(MappingName.name, Name),
        new XAttribute(MappingName.select, Select), new XAttribute(MappingName.match, Match), new XAttribute(MappingName.use, Use));
      if (Default != null)
      {
        e.Add(new XAttribute(MappingName.@default, Default));
      }
      return e;
    }

    public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
    {
      mapper.Include(ID, this);
    }

    internal object Lookup(string value, IMappingInterpreter mapper)
    {
      string result = null;

      var inc = mapper.ResolveAction<IncludeElem>(Name);
      var doc = inc?.Mapping?.Mapping;
      // If there is no include by that name, or it has no document, the result is null.
      if (doc != null)
      {
        // For example, Select "row", Match "@key", Use "label" and value "A1" give
        // "row[@key='A1']/label".
        var xpathLookup = XPathExpression.Compile($"{Select}[{Match}={ToXPathLiteral(value)}]/{Use}");
        // Only node-set expressions are supported; any other return type throws
        // NotImplementedException.
        if (xpathLookup.ReturnType == XPathResultType.NodeSet)
        {
          var nav = doc.CreateNavigator().Select(xpathLookup.Clone());
          // Only the first matching node is used; no match leaves null, and Default is not applied
          // here.
          if (nav.MoveNext())
          {
            result = nav.Current.Value;
          }
        }
        else
        {
          throw new NotImplementedException(string.Format("{0} {1}", nameof(IndexElem), xpathLookup.ReturnType));
        }
      }

      return result;
    }

    /// <summary>
    /// XPath 1.0 literals have no escape, so the value is quoted with whichever quote it lacks, or
    /// split into concat parts when it has both: it's "x" becomes concat('it',"'",'s "x"'). A null
    /// value is treated as empty.
    /// </summary>
    static string ToXPathLiteral(string value)
    {
      value = value ?? string.Empty;
      if (!value.Contains("'")) return "'" + value + "'";
      if (!value.Contains("\"")) return "\"" + value + "\"";
      return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }
  }
}
