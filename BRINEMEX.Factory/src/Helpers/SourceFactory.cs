/*
 * Turns the data of a library store into markup strings and adds each one as a named page to a
 * PagesSource. GenerateSource writes the globals, the structure and then the table of contents.
 * The contents walk recurses into child items and also builds page markup for every referenced
 * page found in the store's page index. Page markup comes from merging each language's layout tree
 * into one element tree: AppendSection aligns the layouts and hands off to the content, fieldset,
 * input, item and option writers. Group and node state lives on the PagesSource, so
 * OpenGroup/CloseGroup and AddNode/CloseNode calls are paired around nested output.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Schema;
using System.Linq;
using System.Diagnostics;

using BRINEMEX.Factory.Source;
using BRINEMEX.Factory.Source.Internal;
using BRINEMEX.Infrastructure;

using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;

#pragma warning disable 1591

namespace BRINEMEX.Factory.Helpers
{
  public static class SourceFactory
  {
    /// <summary>
    /// Because of Conditional("TRACE"), calls to this method are dropped from callers built without
    /// the TRACE symbol, and that includes the throw for level 1. When it does run, level 1 throws,
    /// levels 5 and above do nothing, and every other level (0, 2–4 and negatives) goes to the
    /// "Parsing" trace source.
    /// </summary>
    [Conditional("TRACE")]
    public static void HandleError(string message, int level)
    {
      if (level == 1)
        throw new Exception(message);
      else if (level >= 5)
        return;
      _ParsingTraceSource.TraceInformation(message);
    }

    /// <summary>
    /// These schema attribute strings are built once, when the class is first used, from the
    /// configured schema root. Later changes to that path do not affect them. The closing quote of
    /// the attribute is part of the file-name argument, so the combined path ends with the quote.
    /// </summary>
    private static string GlobalSchema = "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"" + Path.Combine(ConfigValues.Instance.SchemaRootPath, "GLOBALS.xsd\"");
    private static string TocSchema = "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"" + Path.Combine(ConfigValues.Instance.SchemaRootPath, "TOC.xsd\"");
    private static string XiglSchema = "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"" + Path.Combine(ConfigValues.Instance.SchemaRootPath, "XIGL.xsd\"");

    /// <summary>
    /// The steps run in order: globals, then structure, then the table of contents. The contents
    /// step also adds the page sources of every page it references.
    /// </summary>
    public static PagesSource GenerateSource(ILibraryStore store)
    {
      var source = new PagesSource(store);

      GenerateGlobals(source, store.AllGlobals);
      GenerateStructure(source, store.AllStructure);
      GenerateNodes(source, store.AllToc);

      return source;
    }

    /// <summary>
    /// Adds one page per index entry, keyed by the entry's key. It creates the PagesSource without
    /// a store.
    /// </summary>
    public static PagesSource GeneratePagesSource(IDictionary<string, IPageIndex> index)
    {
      var source = new PagesSource();

      foreach(var page in index)
      {
        GeneratePageSource(source, page.Key, page.Value);
      }

      return source;
    }

    public static void GenerateGlobals(PagesSource source, IEnumerable<IGlobalItem> items)
    {
      var builder = new StringBuilder();
      builder.Append(GlobalParser.SerializeGlobals(items));
      // Only the exact text "<Root>" is replaced. A root tag that already carries attributes would
      // keep them and get no schema reference.
      source.AddPage("_globals", builder.ToString().Replace("<Root>", $"<Root {GlobalSchema}>"));
    }

    public static void GenerateStructure(PagesSource source, IEnumerable<IStructureItem> items)
    {
      var serialized = SerializeStructure.Serialize(items).ToString();
      source.AddPage("_structure", serialized);
    }

    public static void GenerateNodes(PagesSource source, IEnumerable<ITocItem> items)
    {
      var build = new StringBuilder();
      // Child levels are written by recursive calls. Each call builds its own root and adds its
      // own "_toc" page, and a child's page is added before the enclosing level's AddPage at the
      // end.
      build.Append($"<Root {TocSchema}>\r\n");

      foreach(var item in items)
      {
        // Retrieve the page identifier based on the specifieid part key
        var idString = (string)IDT.GetVal(item.ID, PartKey.Static);
        // The static part of the item's identifier is the key into the store's contents index. The
        // entry found supplies the labels, tooltips, pages and identifiers used below.
        var id = source.Store.TocIndex[idString];

        // Generate the IDs for the label and tooltip tables
        var labelID = Guid.NewGuid().ToString();
        var tooltipID = Guid.NewGuid().ToString();

        // The value is null when MaxOccurs is unset, and interpolating null adds nothing. For
        // MaxOccurs 3 it adds maxoccurs="3" followed by a space.
        var occursSerial = item.MaxOccurs.HasValue ? $"maxoccurs=\"{item.MaxOccurs}\" " : null;
        build.Append($"<Item type=\"{item.Type}\" id=\"{ source.FormatValue(idString) }\" {occursSerial}>\r\n");

        // Labels
        var labelRow = new Dictionary<LanguageEnum, string>();
        var tooltipRow = new Dictionary<LanguageEnum, string>();
        // Every LanguageEnum value gets a cell, with null for a language that has no text. The
        // label and tooltip rows therefore always carry the full set of languages.
        foreach(var lang in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
        {
          labelRow.Add(lang, id.Labels.ContainsKey(lang) ? id.Labels[lang] : null);
          tooltipRow.Add(lang, id.Tooltips.ContainsKey(lang) ? id.Tooltips[lang] : null);
        }
        source.AddLabel(build, labelID, labelRow);
        source.AddTooltip(build, tooltipID, tooltipRow);

        // Pages
        build.Append("<Pages>\r\n");
        foreach(var page in id.Pages)
        {
          var includes = RelevanceBuilder.SerializeIncludes(page.Relevance);
          var excludes = RelevanceBuilder.SerializeExcludes(page.Relevance);
          // An empty or null serialization leaves the attribute out entirely, so a page with no
          // relevance rules writes just its path.
          includes = string.IsNullOrEmpty(includes) ? null : $" include=\"{includes}\"";
          excludes = string.IsNullOrEmpty(excludes) ? null : $" exclude=\"{excludes}\"";

          build.Append($"<Page path=\"{source.FormatValue(page.Page)}\"{includes}{excludes} />\r\n");

          // Add pages by default
          if(source.Store.PageIndex.ContainsKey(page.Page))
          {
            // The "-QC" companion page is only looked for when the base page itself exists in the
            // page index.
            GeneratePageSource(source, page.Page, source.Store.PageIndex[page.Page]);
            if(source.Store.PageIndex.ContainsKey(page.Page + "-QC"))
              GeneratePageSource(source, page.Page+"-QC", source.Store.PageIndex[page.Page + "-QC"]);
          }
        }
        build.Append("</Pages>\r\n");

        // Each expression body goes into a CDATA block. The id attribute is written only when
        // present, and subscribe only when it is false.
        if(item.Expressions.Any())
        {
          build.Append("<Expressions>\r\n");
          foreach(var e in item.Expressions)
          {
            var extra = "";
            if (e.ID != null)
              extra += $" id=\"{e.ID}\"";
            if (!e.Subscribe)
              extra += $" subscribe=\"false\"";

            build.Append($"<Expression{extra}><![CDATA[");
            build.Append(e.GetPart.GetString());
            build.Append("]]></Expression>\r\n");
          }
          build.Append("</Expressions>\r\n");
        }

        build.Append("</Item>\r\n");

        // Only items with children open a node. AddNode comes before the recursion and CloseNode
        // after it, so the nesting on the source follows the nesting of the items.
        if(item.Children.Any())
        {
          source.AddNode(idString);

          if(item.Type == TocType.Group)
          {
            // The keyword text is built before OpenGroup because IdentifierToKeyword reads
            // source.Current. The first identifier is used both here and for opening and closing
            // the group, and First throws if the list is empty.
            source.AddPage("_set", $"<section {IdentifierToKeyword(source, id.Identifiers.First())}/>");
            source.OpenGroup(id.Identifiers.First());
          }

          GenerateNodes(source, item.Children);

          if (item.Type == TocType.Group)
          {
            source.CloseGroup(id.Identifiers.First());
          }

          source.CloseNode();
        }
      }

      build.Append("</Root>\r\n");

      source.AddPage("_toc", build.ToString());
    }

    /// <summary>
    /// Writes a single Page element named after the id and adds it under that id.
    /// </summary>
    public static void GeneratePageSource(PagesSource source, string id, IPageIndex i)
    {
      var build = new StringBuilder();

      build.Append($"<Page name=\"{source.FormatValue(id)}\" {XiglSchema}>\r\n");

      var layouts = new Dictionary<LanguageEnum, ILayoutArea>();
      foreach(var lang in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
      {
        // Every language gets an entry, with null when the page has no layout for it. This
        // satisfies AppendSection's check that no language key is missing.
        layouts.Add(lang, i.Layouts.ContainsKey(lang) ? i.Layouts[lang] : null);
      }

      AppendSection(build, source, layouts);

      build.Append($"</{"Page"}>\r\n");

      source.AddPage(id, build.ToString());
    }

    public static void AppendSection(StringBuilder build, PagesSource source, IDictionary<LanguageEnum, ILayoutArea> sections)
    {
      // When every language is null, nothing is written, not even the Section tag, and no group is
      // opened.
      if (!sections.Values.Any(q => q != null))
        return;

      // The reference section is the first non-null value in dictionary order. Its layout list
      // drives the loop below, and the other languages are aligned to it.
      var section = sections.Values.First(q => q != null) as ILayoutSection;

      // ID | classes | position
      build.Append($"<{"Section"} {IdentifierToKeyword(source, section.ID)}{ClassesToString(section.Classes)}{PositionToString(section.Position)}>\r\n");

      // Meta
      AppendMeta(build, sections);

      // Groups
      source.OpenGroup(section.ID);

      // Process inserting layout and items
      int expectedCount = section.Layouts.Count();

      // This check runs after the opening tag and meta are written and the group is opened. A
      // missing language therefore throws with that output already in the builder.
      foreach (var lang in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
      {
        if (!sections.ContainsKey(lang))
          throw new Infrastructure.XiglFormatException("Missing layout for language: " + lang.ToString());
      }

      // outerCount is the position in the reference list. innerCounts holds each language's offset
      // from that position, which becomes negative after a skip and positive after an extra layout
      // is emitted.
      int outerCount = 0;
      var innerCounts = new Dictionary<LanguageEnum, int>();
      foreach (var lang in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
      {
        innerCounts.Add(lang, 0);
      }

      foreach (var layout in section.Layouts)
      {
        // Layout matchin logic
        var inner = new Dictionary<LanguageEnum, ILayoutArea>();
        foreach (var lang in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
        {
          if (sections[lang] == null)
          {
            inner.Add(lang, null);
            continue;
          }

          ILayoutArea current = null;

          try
          {
            // Alignment, worked through for a reference list [Content, Fieldset]. A language with
            // [Fieldset] has fewer layouts than expected: at position 0 the types differ, so its
            // offset becomes -1 and it contributes null, and at position 1 the index 1-1=0 yields
            // the Fieldset. A language with [Section, Content, Fieldset] has at least as many: the
            // Section is written alone as a gap, the offset becomes 1, and Content is taken from
            // index 1. The element that follows a gap is not type-checked again.
            current = (sections[lang] as ILayoutSection).Layouts.ElementAt(outerCount + innerCounts[lang]);
            if (current.Type != layout.Type)
            {
              if ((sections[lang] as ILayoutSection).Layouts.Count() < expectedCount)
              {
                innerCounts[lang]--;
                current = null;
              }
              else
              {
                // In the gap, only the current language carries the extra layout and every other
                // language is null, so the extra layout is written using its own language's
                // values.
                var gap = new Dictionary<LanguageEnum, ILayoutArea>();
                foreach (var language in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
                {
                  gap.Add(language, language == lang ? current : null);
                }

                switch (current.Type)
                {
                  case LayoutType.Section:
                    AppendSection(build, source, gap);
                    break;
                  case LayoutType.Content:
                    AppendContent(build, source, gap);
                    break;
                  case LayoutType.Fieldset:
                    AppendFieldset(build, source, gap);
                    break;
                }

                innerCounts[lang]++;
                current = (sections[lang] as ILayoutSection).Layouts.ElementAt(outerCount + innerCounts[lang]);
              }

            }
          }
          catch
          {
            // ElementAt throws when the computed index runs past the end. That is only logged, and
            // the language is added as null for this reference layout.
            Console.WriteLine("XIGL section layouts collection was shorter than expected for language: " + lang.ToString());
            current = null;
          }

          inner.Add(lang, current);
        }

        // The reference layout's type picks the writer. Any type other than Section, Content or
        // Fieldset writes nothing, but outerCount still advances.
        switch (layout.Type)
        {
          case LayoutType.Section:
            AppendSection(build, source, inner);
            break;
          case LayoutType.Content:
            AppendContent(build, source, inner);
            break;
          case LayoutType.Fieldset:
            AppendFieldset(build, source, inner);
            break;
        }
        outerCount++;
      }

      // This closes the group opened above for the same identifier, before the closing tag is
      // written.
      source.CloseGroup(section.ID);
      build.Append($"</{"Section"}>\r\n");
    }

    public static void AppendContent(StringBuilder build, PagesSource source, IDictionary<LanguageEnum, ILayoutArea> contents)
    {
      // The tag attributes come from the first non-null language. Each language's text only feeds
      // the label row.
      var content = contents.Values.First(q => q != null) as ILayoutContent;

      var id = Guid.NewGuid().ToString();

      build.Append($"<{"Content"} {IdentifierToKeyword(source, content.ID)}{ClassesToString(content.Classes)}{PositionToString(content.Position)}>\r\n");

      var row = new Dictionary<LanguageEnum, string>();
      foreach(var lang in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
      {
        // Adding a char to a string gives a string, so the text "Hi" becomes "{para}Hi{/para}".
        // Languages without content get null.
        row.Add(lang, contents[lang] != null ? '{' + "para}" + (contents[lang] as ILayoutContent).Content + '{' + "/para}" : null);
      }
      source.AddLabel(build, id, row);

      AppendMeta(build, contents);

      build.Append($"</{"Content"}>\r\n");
    }

    public static void AppendFieldset(StringBuilder build, PagesSource source, IDictionary<LanguageEnum, ILayoutArea> fieldsets)
    {
      var fieldset = fieldsets.Values.First(q => q != null) as ILayoutFieldset;

      build.Append($"<{"Fieldset"} {IdentifierToKeyword(source, fieldset.ID)}{ClassesToString(fieldset.Classes)}{PositionToString(fieldset.Position)}>\r\n");

      AppendMeta(build, fieldsets);

      // The first Header input of each language supplies the fieldset's label from its Content and
      // its tooltip from its Description. A language with no header gets null cells.
      if(fieldset.Inputs.Any(q => q.Type == InputType.Header))
      {
        var labelID = Guid.NewGuid().ToString();
        var tooltipID = Guid.NewGuid().ToString();

        var labelRow = new Dictionary<LanguageEnum, string>();
        var tooltipRow = new Dictionary<LanguageEnum, string>();
        foreach (var lang in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
        {
          var header = fieldsets[lang] != null ? (fieldsets[lang] as ILayoutFieldset).Inputs.FirstOrDefault(q => q.Type == InputType.Header) : null;
          labelRow.Add(lang, header != null ? header.Content : null);
          tooltipRow.Add(lang, header != null ? header.Description : null);
        }

        source.AddLabel(build, labelID, labelRow);
        source.AddTooltip(build, tooltipID, tooltipRow);
      }

      int outerCount = 0, headerCount = 0;
      foreach(var i in fieldset.Inputs)
      {
        var inputs = new Dictionary<LanguageEnum, ILayoutItem>();
        foreach (var lang in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
        {
          // Inputs are matched across languages by position, not by type. ElementAt throws if a
          // language has fewer inputs than the reference fieldset.
          inputs.Add(lang, fieldsets[lang] != null ? (fieldsets[lang] as ILayoutFieldset).Inputs.ElementAt(outerCount) : null);
        }

        if (i.IsInput)
        {
          AppendInput(build, source, inputs);
        }
        else
        {
          // The first header is already written as the label above, so it is skipped here; later
          // headers and other non-input items are emitted as items.
          if (i.Type == InputType.Header)
            headerCount++;
          if (i.Type != InputType.Header || headerCount > 1)
          {
            // Spacer, Clear and Hide inputs produce no output at all.
            if (i.Type != InputType.Spacer && i.Type != InputType.Clear && i.Type != InputType.Hide)
            {
              // The match compares the description with "kb/" plus the printed keyword part of the
              // fieldset's id plus ".htm". A matching item is written as a bare item with no
              // attributes and no line break.
              if (i.Type == InputType.Irs_Readers_Edit && i.Description == $"kb/{IDT.PrintVal(fieldset.ID, PartKey.Keyword)}.htm")
              {
                build.Append($"<Item type=\"{InputType.Irs_Readers_Edit}\" />");
              }
              else
              {
                AppendItem(build, source, inputs);
              }
            } 
          }
        }

        outerCount++;
      }

      build.Append($"</{"Fieldset"}>\r\n");
    }

    public static void AppendItem(StringBuilder build, PagesSource source, IDictionary<LanguageEnum, ILayoutItem> items)
    {
      // Only the first non-null language's item supplies the attributes, and the other languages'
      // items are not read. Text values go through FormatValue, while width and height are written
      // as they are.
      var item = items.Values.First(q => q != null);

      // Serialize the options into the body of the input
      var extra = "";
      if (item.Content != null)
        extra += $"content=\"{source.FormatValue(item.Content)}\" ";
      if (item.Description != null)
        extra += $"description=\"{source.FormatValue(item.Description)}\" ";
      if (item.Width != null)
        extra += $"width=\"{item.Width}\" ";
      if (item.Height != null)
        extra += $"height=\"{item.Height}\" ";

      build.Append($"<Item type=\"{item.Type}\" {extra} />\r\n");
    }

    public static void AppendInput(StringBuilder build, PagesSource source, IDictionary<LanguageEnum, ILayoutItem> inputs)
    {
      // Attributes come from the first non-null language's input, and the field name comes from
      // its whole identifier.
      var input = inputs.Values.First(q => q != null) as ILayoutInput;

      // Serialize the id's and other values into the opening tag of the input
      var extra = "";
      if (input.Content != null)
        extra += $"content=\"{source.FormatValue(input.Content)}\" ";
      if (input.Description != null)
        extra += $"description=\"{source.FormatValue(input.Description)}\" ";
      if (input.Width != null)
        extra += $"width=\"{input.Width}\" ";
      if (input.Height != null)
        extra += $"height=\"{input.Height}\" ";

      // An input without options is written as a self-closing tag: the "/" ends the attribute
      // text, so the tag closes as "/>".
      var openOnly = !input.Options.Any();

      if (openOnly)
        extra += "/";

      build.Append($"<Input field=\"{input.ID.ConvertToString()}\" type=\"{input.Type}\" {extra}>\r\n");

      if (!openOnly)
      {
        int outerCount = 0;
        foreach (var o in input.Options)
        {
          var options = new Dictionary<LanguageEnum, IOption>();
          foreach (var lang in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
          {
            // The Source language is matched by position. Other languages are matched by position
            // when the reference option's Value is 0, and otherwise by finding the option with the
            // same Value. For example, a reference option with Value 5 picks each language's
            // option whose Value is 5 wherever it sits. Missing options become null.
            if (lang == LanguageEnum.Source)
              options.Add(lang, inputs[lang] != null ? (inputs[lang] as ILayoutInput).Options.ElementAtOrDefault(outerCount) : null);
            else
              options.Add(lang, inputs[lang] != null ? (o.Value == 0 ? (inputs[lang] as ILayoutInput).Options.ElementAtOrDefault(outerCount) : (inputs[lang] as ILayoutInput).Options.FirstOrDefault(q => q.Value == o.Value)) : null);
          }

          AppendOption(build, source, options);

          outerCount++;
        }

        build.Append("</Input>\r\n");
      }

      input.Validation.Any(q => q.Type == ValueValidationType.Expression);
    }

    public static void AppendOption(StringBuilder build, PagesSource source, IDictionary<LanguageEnum, IOption> option)
    {
      // The first non-null option supplies the value and the nested option list. First throws if
      // every language passed null.
      var first = option.Values.First(q => q != null);

      var labelID = Guid.NewGuid().ToString();
      var labelRow = new Dictionary<LanguageEnum, string>();
      foreach (var lang in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
      {
        labelRow.Add(lang, option[lang] != null ? option[lang].Text : null);
      }

      // An option with no nested options and no non-empty text in any language is written as a
      // self-closing tag with no label.
      if (!first.Contents.Any() && !labelRow.Values.Where(q => !string.IsNullOrEmpty(q)).Any())
      {
        build.Append($"<Option{(first.Value != null ? $" value=\"{first.Value}\"": "")}/>\r\n");
        return;
      }

      build.Append($"<Option{(first.Value != null ? $" value=\"{first.Value}\"" : "")}>\r\n");
      source.AddLabel(build, labelID, labelRow);


      // Recursively append the nested options
      if(first.Contents.Any())
      {
        int outerCount = 0;
        // Nested options are aligned with the same rule as in AppendInput and written by
        // recursion, one level per nesting depth.
        foreach (var c in first.Contents)
        {
          var contents = new Dictionary<LanguageEnum, IOption>();
          foreach (var lang in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
          {
            if (lang == LanguageEnum.Source)
              contents.Add(lang, option[lang] != null ? option[lang].Contents.ElementAtOrDefault(outerCount) : null);
            else
              contents.Add(lang, option[lang] != null ? (c.Value == 0 ? option[lang].Contents.ElementAtOrDefault(outerCount) : option[lang].Contents.FirstOrDefault(q => q.Value == c.Value)) : null);
          }

          AppendOption(build, source, contents);

          outerCount++;
        }
      }

      build.Append("</Option>\r\n");
    }

    /// <summary>
    /// For each language and each meta entry, a value shared by every language is written once by
    /// the Source language with lang="All", and the other languages skip it. Differing values are
    /// written once per language. Example: Source, A and B all holding "x" for one data key give
    /// one All entry. If B holds "y" instead, three entries are written.
    /// </summary>
    public static void AppendMeta(StringBuilder build, IDictionary<LanguageEnum, ILayoutArea> content)
    {
      foreach(var item in content)
      {
        if(item.Value != null)
        {
          if(item.Value.Meta != null)
          {
            foreach(var m in item.Value.Meta)
            {
              var lang = item.Key.ToString();
              if (IsSameValue(m, item.Key, content))
              {
                if (item.Key != LanguageEnum.Source)
                  continue;
                else
                  lang = LanguageEnum.All.ToString();
              }

              build.AppendLine($"<Meta lang=\"{lang}\" data=\"{m.Data.ToString()}\">{m.Value ?? ""}</Meta>");
            }
          }
        }
      }
    }

    /// <summary>
    /// Gathers the value for the same data key from every other language except All. A null entry,
    /// missing meta or missing key counts as null. It appends m's own value and reports true only
    /// if all of them are equal as strings. With no other languages the list has one value and the
    /// result is true.
    /// </summary>
    private static bool IsSameValue(IMeta m, LanguageEnum l, IDictionary<LanguageEnum, ILayoutArea> content)
    {
      if (l == LanguageEnum.All)
        return false;

      var duplicates = new List<string>();
      foreach(var item in content)
      {
        if (item.Key != LanguageEnum.All && item.Key != l)
        {
          if (item.Value == null || item.Value.Meta == null)
            duplicates.Add(null);
          else
          {
            var first = item.Value.Meta.FirstOrDefault(q => q.Data == m.Data);
            if (first == null)
              duplicates.Add(null);
            else
              duplicates.Add(first.Value);
          }
        }
      }
      duplicates.Add(m.Value);

      for (int i = 0; i < duplicates.Count - 1; i++)
        if (duplicates[i] != duplicates[i + 1])
          return false;

      return true;

    }

    #region String Conversions
    private static string IdentifierToString(Identifier id)
    {
      if (id == null)
        return null;

      // An empty printed identifier gives an empty string rather than an empty id attribute.
      var toReturn = IDT.PrintSource(id);
      toReturn = string.IsNullOrEmpty(toReturn) ? "" : $"id=\"{toReturn}\" ";
      return toReturn;
    }

    // Must be run before adding the identifier to the current stack
    private static string IdentifierToKeyword(PagesSource source, Identifier id)
    {
      if (id == null)
        return null;

      // Each part is read only if present, so an identifier can carry any mix of keyword, group
      // and element.
      int? keyword = null, group = null, element = null;
      if (IDT.HasPart(id, PartKey.Keyword))
        keyword = (int)IDT.GetVal(id, PartKey.Keyword);
      if (IDT.HasPart(id, PartKey.Group))
        group = (int)IDT.GetVal(id, PartKey.Group);
      if (IDT.HasPart(id, PartKey.Element))
        element = (int)IDT.GetVal(id, PartKey.Element);
      

      if(group.HasValue)
      {
        var sub = source.Current != null;
        // Inside an open group (source.Current set), the lookup uses the current group's number,
        // and the identifier is resolved as a subgroup of it. Otherwise the identifier's own group
        // is used.
        var g = source.Store.KeywordDictionary.GetGroup(sub ? (int)IDT.GetVal(source.Current, PartKey.Group) : group.Value);
        if(g == null)
        {
          // If a lookup fails, the problem is reported and the plain identifier is returned
          // instead of a keyword name.
          ExceptionReporter.ReportException(3, new XiglFormatException("The group could not be foind in the keyword dictionary: " + group), true);
          return IdentifierToString(id);
        }
        if(sub)
        {
          var d = g.Keywords.FirstOrDefault(q => q.SubGroup != null && q.SubGroup.BranchKeyword.KeywordID == keyword.Value);
          if(d == null)
          {
            ExceptionReporter.ReportException(3, new XiglFormatException("The sub group could not be foind in the keyword dictionary: " + group), true);
            return IdentifierToString(id);
          }
          if (keyword != d.KeywordID)
            ExceptionReporter.ReportException(3, new XiglFormatException("The group located in the dictionary does not match the keyword ID of the source: " + d.KeywordID + " != " + keyword), true);
          // The name is taken from the matching subgroup entry, but the group number comes from
          // the identifier itself. For example, name "Age", group 4 and element 2 give
          // id="~Age++G4++E2" followed by a space. A mismatched keyword is reported, but this text
          // is still returned.
          return $"id=\"~{CleanString(d.Name)}{"++G" + group + (element.HasValue ? "++E" + element : "")}\" ";
        }
        else
        {
          if(keyword != g.GroupHeader.KeywordID)
            ExceptionReporter.ReportException(3, new XiglFormatException("The group located in the dictionary does not match the keyword ID of the source: " + g.GroupHeader.KeywordID + " != " + keyword), true);
          // Outside a group, the group header's name is used in the same "~name++G..++E.." form.
          return $"id=\"~{CleanString(g.GroupHeader.Name)}{"++G" + group + (element.HasValue ? "++E" + element : "")}\" ";
        }
      }
      if (keyword.HasValue)
      {
        var k = source.Store.KeywordDictionary.GetKeyword(keyword.Value);
        if(k == null)
        {
          ExceptionReporter.ReportException(3, new XiglFormatException("The keyword could not be foind in the keyword dictionary: " + keyword), true);
          return IdentifierToString(id);
        }
        // A keyword without a group writes just the name, plus "++E" and the element when there is
        // one.
        return $"id=\"~{CleanString(k.Name)}{(element.HasValue ? "++E" + element : "")}\" ";
      }

      return IdentifierToString(id);
    }

    private static string CleanString(string input)
    {
      var output = input;
      // The ampersand is escaped first so that the entities added in the next steps are not
      // escaped again. For example, "A&B<C" becomes "A&amp;B&lt;C".
      if (output.Contains("&"))
        output = output.Replace("&", "&amp;");
      if (output.Contains("<") || output.Contains(">"))
        output = output.Replace("<", "&lt;").Replace(">", "&gt;");
      if (output.Contains("'"))
        output = output.Replace("'", "&#39;");
      return output;
    }

    private static string ClassesToString(IEnumerable<LayoutStyle> classes)
    {
      // An empty list gives null, so no class attribute is written. The list [X, Y] gives class="X
      // Y" followed by a space.
      if (!classes.Any())
        return null;

      var build = new StringBuilder();
      foreach (var c in classes)
      {
        if (build.Length != 0)
          build.Append(" ");
        build.Append(c.ToString());
      }

      return $"class=\"{ build.ToString() }\" ";
    }

    private static string PositionToString(IPosition position)
    {
      if (position == null)
        return null;

      // A position with none of its six values set writes nothing. Otherwise each value that is
      // set becomes its own attribute with a trailing space, in the fixed order width, height,
      // left, top, right, bottom.
      if (!position.Width.HasValue && !position.Height.HasValue &&
        !position.Left.HasValue && !position.Top.HasValue &&
        !position.Right.HasValue && !position.Bottom.HasValue)
        return null;

      var build = new StringBuilder();

      if (position.Width.HasValue)
        build.Append($"width=\"{position.Width}\" ");
      if (position.Height.HasValue)
        build.Append($"height=\"{position.Height}\" ");
      if (position.Left.HasValue)
        build.Append($"left=\"{position.Left}\" ");
      if (position.Top.HasValue)
        build.Append($"top=\"{position.Top}\" ");
      if (position.Right.HasValue)
        build.Append($"right=\"{position.Right}\" ");
      if (position.Bottom.HasValue)
        build.Append($"bottom=\"{position.Bottom}\" ");

      return build.ToString();
    }
    #endregion

    #region Tracing
    /// <summary>
    /// HandleError writes its messages here. Where they end up depends on the listeners configured
    /// for the "Parsing" source.
    /// </summary>
    private static readonly TraceSource _ParsingTraceSource = new TraceSource("Parsing");
    #endregion
  }
}

#pragma warning restore 1591
