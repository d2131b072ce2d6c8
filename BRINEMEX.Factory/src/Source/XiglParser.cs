/*
 * Turns XiGL layout XML into interview layout sections. The root element holds named pages, and
 * each page is walked as nested Section, Content and Fieldset elements that drive an
 * InterviewBuilder. An IFactoryContext is shared through every call: it holds the current group,
 * language, page name and VR dictionaries that the `id` attributes are resolved against.
 * Identifier strings are parsed by their first character: `~` is a keyword or group name looked up
 * in the VR, `#`, `$` and `@` go to IDT.Parse, and anything else becomes a prompt response.
 * Structure mismatches found while binding are passed to ExceptionReporter, while malformed markup
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Parsers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Factory.Builders;

namespace BRINEMEX.Factory.Source
{
    /// <summary>
    /// Stateless: all state lives in the InterviewBuilder and IFactoryContext passed to each call,
    /// so open and close calls on them must stay paired across the recursion.
    /// </summary>
    public static class XiglParser
    {
        /// <summary>
        /// Element names recognised in XiGL markup; names are compared exactly, so case matters.
        /// </summary>
        private const string xmlRoot = "Root";
        private const string xmlPage = "Page";
        private const string xmlSection = "Section";
        private const string xmlContent = "Content";
        private const string xmlFieldset = "Fieldset";
        private const string xmlLabel = "Label";
        private const string xmlTooltip = "Tooltip";
        private const string xmlText = "Text";
        private const string xmlInputs = "Inputs";
        private const string xmlInput = "Input";
        private const string xmlItem = "Item";
        private const string xmlValue = "Value";
        private const string xmlOption = "Option";
        private const string xmlMeta = "Meta";
        /// <summary>
        /// Attribute names read from XiGL elements; `desc` is read only on validation children of
        /// an Input Value element.
        /// </summary>
        private const string attID = "id";
        private const string attON = "on";
        private const string attName = "name";
        private const string attContent = "content";
        private const string attDescription = "description";
        private const string attData = "data";
        private const string attWidth = "width";
        private const string attHeight = "height";
        private const string attClass = "class";
        private const string attLeft = "left";
        private const string attTop = "top";
        private const string attBottom = "bottom";
        private const string attRight = "right";
        private const string attRepeat = "repeatable";
        private const string attLang = "lang";
        private const string attType = "type";
        private const string attValue = "value";
        private const string attField = "field";
        private const string attMin = "min";
        private const string attMax = "max";
        private const string attRegex = "regex";
        private const string attMask = "mask";
        private const string attReqired = "required";
        private const string attDescriptor = "desc";

        /// <summary>
        /// Creates pages.
        /// </summary>
        /// <param name="xml">The root element holding the XiGL pages to be parsed.</param>
        /// <param name="context">The current factory state.</param>
        public static IEnumerable<KeyValuePair<String, ILayoutSection>> CreatePages(XElement xml, IFactoryContext context)
        {
                // A null root gives null rather than an empty list, so callers must check for
                // null.
                if (xml == null)
                    return null;

                //pages fragments will always have a root element which we will need to discard, as well as a name which we will use to id the layout person wants
                if (xml.Name != xmlRoot)
                    throw new XiglParseException("Expected root element: " + xmlRoot);

                // A list of pairs rather than a dictionary, so two pages with the same name are
                // both kept, in document order.
                List<KeyValuePair<String, ILayoutSection>> pages = new List<KeyValuePair<string,ILayoutSection>>();
                
                // Every child of Root is handed to CreatePage, which throws unless the child is a
                // Page element.
                foreach (XElement page in xml.Elements())
                {
                    if(page.Attribute(attName) == null)
                        throw new XiglParseException("The page element requires the attribute: " + attName);

                    // The name attribute keys the pair; CreatePage checks for it again because it
                    // is also public and callable on its own.
                    pages.Add(new KeyValuePair<string,ILayoutSection>(page.Attribute(attName).Value, CreatePage(page, context)));
                }
                return pages;
        }

        /// <summary>
        /// Builds one page: the Page element itself is walked as the outermost section, so its id,
        /// repeatable, size, position, class, meta and `on` attributes apply to that section.
        /// </summary>
        public static ILayoutSection CreatePage(XElement xml, IFactoryContext context)
        {
            if (xml.Name != xmlPage)
                throw new XiglParseException("Xigl pages must start with the element: " + xmlPage);

            //builder has a new page nodes state factory has the existing state this facilatates the split mode state to be 'remembered'
            InterviewBuilder cB = new InterviewBuilder(false);

            // Checked before any builder or context state is touched, so a failure here leaves the
            // context's group stack unchanged.
            if(xml.Attribute(attName) == null)
                    throw new XiglParseException("The page element requires the attribute: " + attName);
            
            // Opens the page's section and, recursively, every child layout element; the builder
            // must hold a fully closed tree before Complete is called.
            RecurseSection(cB, xml, context, true);

            return cB.Complete();
        }

        /// <summary>
        /// Dispatches each child of a section or page. Meta children are skipped here because
        /// AddMetaFromElement reads them from the parent, and any other unknown element name throws
        /// a FormatException with no message.
        /// </summary>
        private static void RecurseLayout(InterviewBuilder builder, XElement xml, IFactoryContext context)
        {
            foreach (XElement element in xml.Elements())
            {
                switch (element.Name.ToString())
                {
                    case xmlSection:
                        RecurseSection(builder, element, context);
                        break;
                    case xmlContent:
                        CreateContent(builder, element, context);
                        break;
                    case xmlFieldset:
                        CreateFieldset(builder, element, context);
                        break;
                    case xmlMeta:
                        break;
                    default:
                        throw new FormatException();
                }
            }
        }

        /// <summary>
        /// Order matters: the group is opened in both the builder and the context before children
        /// are walked, so nested ids are checked against this group; the context is closed before
        /// the builder, which reverses the order they were opened in.
        /// </summary>
        private static void RecurseSection(InterviewBuilder builder, XElement xml, IFactoryContext context, bool ignoreUnknownAttribute = false)
        {
            // Null when there is no id attribute or it is blank; the section is then opened
            // without a group.
            var group = GroupFromAttribute(xml.Attribute(attID), xml.Attribute(attRepeat), context);

            // Checked only when a group with a keyword part is nested inside an open group; the
            // new group must equal, by IDT.CompareParts, one of the current group's child IDs.
            if (group != null && context.CurrentGroup != null &&
                IDT.HasPart(group, PartKey.KeywordID) &&
                context.CurrentGroup.Children.Any(q => IDT.CompareParts(q.ID, group)) == false)
            {
                // The attribute is certainly present here, because a non-null group can only come
                // from a non-blank id attribute.
                ExceptionReporter.ReportException(2, new XiglBindingException("Group " + xml.Attribute(attID).Value + "(" + IDT.Print(group) + ") not present in " + IDT.Print(context.CurrentGroup.ID) + " on page:" + context.PageName));
            }

            builder.OpenSection(group);
            //add to context
            context.OpenGroup(group);
            //dimensions
            builder.SetSize(XmlFormatter.DoubleValue(xml.Attribute(attWidth)), XmlFormatter.DoubleValue(xml.Attribute(attHeight)));
            // Arguments are passed in the order left, top, right, bottom; each missing attribute
            // is passed as whatever XmlFormatter.DoubleValue returns for null.
            builder.SetPosition(XmlFormatter.DoubleValue(xml.Attribute(attLeft)), XmlFormatter.DoubleValue(xml.Attribute(attTop)), XmlFormatter.DoubleValue(xml.Attribute(attRight)), XmlFormatter.DoubleValue(xml.Attribute(attBottom)));
            //classes
            AddClassesFromAttribute(builder, xml.Attribute(attClass));
            //meta
            AddMetaFromElement(builder, xml, context);
            //event add expand on
            builder.AddExpandOn(PathFromAttribute(xml.Attribute(attON), context));
            //recurse to children elements
            RecurseLayout(builder, xml, context);
            // Must mirror the OpenGroup call above so later siblings see the parent group as
            // current again.
            context.CloseGroup(group);
            builder.CloseSection();
        }

        /// <summary>
        /// Chooses one language variant of the content. Every child is expected to carry a lang
        /// attribute: a child matching the context language wins, and otherwise the text from a
        /// child marked `none` is used.
        /// </summary>
        private static void CreateContent(InterviewBuilder builder, XElement xml, IFactoryContext context)
        {
            XElement element = null;
            XElement defaultElement = null;
            foreach (XElement node in xml.Elements())
            {
                // A later `none` child replaces an earlier one, so the last `none` seen before the
                // loop stops is the default.
                if (node.Attribute(attLang).Value == @"none")
                {
                    defaultElement = node;
                }

                // Stops at the first language match; with children [none:"A", en:"B"] and language
                // en, element ends up "B" and "B" is used.
                if (node.Attribute(attLang).Value == context.Language.ToString())
                {
                    element = node;
                    break;
                } 
            }

            // With no match and no default, an element with no text is created so the Value read
            // below has an element to read and the content entry is still added.
            if(element == null && defaultElement == null)
            {
                defaultElement = new XElement("x");
            }

            // The language match is preferred over the default; the text is cleaned, then run
            // through ResourceParser against the context.
            builder.AddContent(ResourceParser.ProcessString((element == null ? Content.CleanString(defaultElement.Value) : Content.CleanString(element.Value)), context));

            //dimensions
            builder.SetSize(XmlFormatter.DoubleValue(xml.Attribute(attWidth)), XmlFormatter.DoubleValue(xml.Attribute(attHeight)));
            builder.SetPosition(XmlFormatter.DoubleValue(xml.Attribute(attLeft)), XmlFormatter.DoubleValue(xml.Attribute(attTop)), XmlFormatter.DoubleValue(xml.Attribute(attRight)), XmlFormatter.DoubleValue(xml.Attribute(attBottom)));
            //classes
            AddClassesFromAttribute(builder, xml.Attribute(attClass));
            //meta
            AddMetaFromElement(builder, xml, context);
        }
       
        /// <summary>
        /// Creates fieldsets within a layout. Fieldsets as a fundamental datatype that have individual contents and styling, within that they
        /// can specify children identifiers that bind a UI element to specific pieces of data within the structure abstraction. These
        /// fieldset specify a label, tooltip, one or more inputs to represent the data, and a set of options for selection controls 
        /// (i.e. Radio Buttons and Dropdowns) that express the collperation between the constraints of the static structure and the 
        /// flexible layout.
        /// </summary>
        /// <param name="xml">The intput xml file.</param>
        /// <param name="context">The current factory state and references to the current database.</param>
        private static void CreateFieldset(InterviewBuilder builder, XElement xml, IFactoryContext context)
        {
            // The id and repeatable attributes give the fieldset's identifier; a blank or missing
            // id gives null and skips all structure binding below.
            Identifier id = IdentFromAttribute(xml.Attribute(attID), xml.Attribute(attRepeat), context);

            // Unlike sections, the match against the current group's children uses CompareSkip
            // with PartKey.Instance passed, so an id carrying an instance can still match the
            // child.
            if (id != null && context.CurrentGroup != null &&
            IDT.HasPart(id, PartKey.KeywordID) && context.CurrentGroup.Children.Any( q => IDT.CompareSkip(q.ID, id, PartKey.Instance)) == false)
            {
                ExceptionReporter.ReportException(2, new XiglBindingException("Keyword " + xml.Attribute(attID).Value + "(" + IDT.Print(id) + ") not present in " + IDT.Print(context.CurrentGroup.ID) + " on page:" + context.PageName));
            }

            // unwrappedEnum is set only when the id's instance part is read as an enum value
            // instead of an instance number.
            ushort? unwrappedEnum = null;
            IKeywordDefinition keyDef = null;
            IStructureItem structItem = null;

            if (id != null && IDT.HasPart(id, PartKey.KeywordID))
            {
                // The keyword definition comes from the VR default dictionary by the id's
                // KeywordID and is later handed to CreateInput for enum registration.
                keyDef = context.VR.DefaultDictionary.GetKeyword((Int32)IDT.GetVal(id, PartKey.KeywordID));
                // First try an exact match of the full identifier among the current group's
                // children.
                structItem = context.CurrentGroup == null ? null : context.CurrentGroup.Children.FirstOrDefault( q => IDT.CompareParts(q.ID, id));

                // With no exact match and an instance part present, the instance is read as an
                // enum value; Convert.ToUInt16 throws if it lies outside 0 to 65535.
                if (structItem == null && IDT.HasPart(id, PartKey.Instance))
                {
                    unwrappedEnum = Convert.ToUInt16(IDT.GetVal(id, PartKey.Instance));

                    // Retried with IDT.CompareNoEnum, which is given the full id, to find the
                    // structure item that the enum-bearing id belongs to.
                    structItem = context.CurrentGroup == null ? null : context.CurrentGroup.Children.FirstOrDefault( q => IDT.CompareNoEnum(q.ID, id));

                    // Both checks only report; the item stays bound even when its enum value is
                    // missing or has an input type other than None.
                    if (structItem != null)
                    {
                        var value = structItem.Values.FirstOrDefault(q => q.Type == ValType.Enum);

                        if (value == null)
                            ExceptionReporter.ReportException(2, new XiglBindingException("Keyword " + IDT.Print(id) + " is constructed with the enum as part of the identifier"));
                        else if (value.Input != InputType.None)
                            ExceptionReporter.ReportException(2, new XiglBindingException("Keyword " + IDT.Print(id) + " has an unwrapped enum value that is not type 'None'"));
                    }
                }
            }

            // MaxOccurs comes from the bound structure item and is null when nothing was bound.
            builder.OpenFieldset(id, structItem == null ? (short?)null : structItem.MaxOccurs, unwrappedEnum);
            // For an enum-bearing fieldset, the item must now have an Enum value or parsing
            // throws, unlike the report-only check above.
            if (unwrappedEnum != null && structItem != null)
            {
                if (structItem.Values.FirstOrDefault(q => q.Type == ValType.Enum) == null)
                    throw new XiglParseException();

                bool foundRequiredEnum = false;
                // Each RequiredEnum validation on the item's Enum value is compared, with Equals,
                // against the enum value from the id.
                foreach (var st in structItem.Values.First(q => q.Type == ValType.Enum).Validation.Where(r => r.Type == ValueValidationType.RequiredEnum))
                {
                    if (unwrappedEnum.Equals(st.Value))
                        foundRequiredEnum = true;
                }
                // When no RequiredEnum validation matched, the fieldset gets the EnumRequired
                // style class.
                if (foundRequiredEnum == false)
                {
                    builder.AddClass(LayoutStyle.EnumRequired);
                }
            }

            // Children are processed in document order, so which label or tooltip wins depends on
            // their order and on the builder's own rules.
            foreach (XElement element in xml.Elements())
            {
                switch (element.Name.ToString())
                {
                    // Input children are given the keyword definition and structure item resolved
                    // above so they can check types and copy validations.
                    case xmlInput:
                        CreateInput(builder, element, context, keyDef, structItem);
                        break;
                    case xmlItem:
                        CreateItem(builder, element, context);
                        break;
                    case xmlLabel:
                        double? xLabelWidth = XmlFormatter.DoubleValue(element.Attribute(attWidth));
                        double? yLabelWidth = XmlFormatter.DoubleValue(element.Attribute(attHeight));

                        // A label for the context language is always added; a `none` label is
                        // added only while the builder has no label yet, so a default that comes
                        // first can be followed by the language match.
                        if (element.Attribute(attLang).Value == context.Language.ToString() || (!builder.HasLabel() && element.Attribute(attLang).Value == "none"))
                            builder.AddLabel(ResourceParser.ProcessString(Content.CleanString(element.Value), context), null, xLabelWidth, yLabelWidth);
                        break;
                    case xmlTooltip:
                        // Tooltips use the same language rule, still tested against HasLabel.
                        if (element.Attribute(attLang).Value == context.Language.ToString() || (!builder.HasLabel() && element.Attribute(attLang).Value == "none"))
                            builder.AddTooltip(ResourceParser.ProcessString(Content.CleanString(element.Value), context));
                        break;
                    case xmlMeta:
                        break;
                    default:
                        throw new FormatException();
                }
            }

            // Size, position, classes and meta are applied after all children have been added.
            builder.SetSize(XmlFormatter.DoubleValue(xml.Attribute(attWidth)), XmlFormatter.DoubleValue(xml.Attribute(attHeight)));
            builder.SetPosition(XmlFormatter.DoubleValue(xml.Attribute(attLeft)), XmlFormatter.DoubleValue(xml.Attribute(attTop)), XmlFormatter.DoubleValue(xml.Attribute(attRight)), XmlFormatter.DoubleValue(xml.Attribute(attBottom)));
            AddClassesFromAttribute(builder, xml.Attribute(attClass));
            AddMetaFromElement(builder, xml, context);
        }

        /// <summary>
        /// Converts an attribute value into a nullable byte
        /// </summary>
        /// <param name="att"></param>
        /// <returns></returns>
        private static byte? GetByteOrNull(XAttribute att)
        {
            // Null or blank gives null; otherwise byte.Parse throws for non-numeric text or values
            // above 255, so a field of "300" stops parsing.
            return (att == null || string.IsNullOrWhiteSpace(att.Value)) ? default(byte?) : byte.Parse(att.Value);
        }

        /// <summary>
        /// Creates Interface Items for Selection Controls
        /// </summary>
        /// <param name="xml">The input XML</param>
        /// <param name="context">Global context</param>
        private static void CreateItem(InterviewBuilder builder, XElement xml, IFactoryContext context)
        {
            //parse attributes
            InputType	item = XmlFormatter.StringValue(xml.Attribute(attType)).InputEnum();
            // Type, size, content and description come from attributes; content and description go
            // through ResourceParser, and the type string is mapped by InputEnum.
            Double?		xWidth = XmlFormatter.DoubleValue(xml.Attribute(attWidth));
            Double?		yWidth = XmlFormatter.DoubleValue(xml.Attribute(attHeight));
            String		content = ResourceParser.ProcessString(XmlFormatter.StringValue(xml.Attribute(attContent)), context);
            String		desc = ResourceParser.ProcessString(XmlFormatter.StringValue(xml.Attribute(attDescription)), context);

            //if encountered a help link and no description is attached then add auto generated link based on keyword name
            if (item == InputType.HelpLink && desc == null)
            {
                // A link can only be generated from a fieldset with a keyword part; otherwise the
                // problem is reported and the item is left out.
                if (builder.Fieldset.ID == null || IDT.HasPart(builder.Fieldset.ID, PartKey.KeywordID) == false)
                {
                    ExceptionReporter.ReportException(8, new XiglParseException("Help link could not be auto generated: missing keyword identifier"));
                    return;
                }

                // The description becomes "kb/" plus the keyword value as printed by IDT.PrintVal
                // plus ".htm".
                desc = String.Format("kb/{0}.htm", IDT.PrintVal(builder.Fieldset.ID, PartKey.KeywordID));
            }
                
            // The item is added whether or not content or description resolved to a value.
            builder.AddItem(item, content, desc, xWidth, yWidth);
        }

        /// <summary>
        /// Creates the individual inputs that facilitate the primary touch point between structure and layout.
        /// </summary>
        /// <param name="xml">The input XML fragment.</param>
        /// <param name="context">The current factory state</param>
        private static void CreateInput(InterviewBuilder builder, XElement xml, IFactoryContext context, IKeywordDefinition def, IStructureItem item)
        {
            // The field attribute is required: a missing one throws below, and a non-numeric one
            // or one above 255 throws inside GetByteOrNull.
            byte?			field = GetByteOrNull(xml.Attribute(attField));
            String			type = XmlFormatter.StringValue(xml.Attribute(attType));
            Double?			xWidth = XmlFormatter.DoubleValue(xml.Attribute(attWidth));
            Double?			yWidth = XmlFormatter.DoubleValue(xml.Attribute(attHeight));

            //hardcode text value if not specified
            if (String.IsNullOrEmpty(type))
                type = xmlText;

            //istantiate a new input
            if (field == null)
                throw new FormatException();
            
            // The field number is passed for both arguments; the new input then becomes
            // builder.FieldInput, which the rest of this method configures.
            builder.AddInput(field.Value, field.Value);

            // The type string, "Text" when none was given, is mapped to an InputType before the
            // structure type is compared with it.
            builder.FieldInput.SetInputType(type.InputEnum());

            //apply structure boundary value will override input default
            if (item != null)
            {
                // The structure value is found by matching its ID to the field number, so field 2
                // binds to the value with ID 2.
                IValueItem structValue = item.Values.FirstOrDefault(q => q.ID == field);

                if (structValue != null)
                {
                    // A type mismatch is only reported; the layout's input type is kept.
                    if (builder.FieldInput.Type != structValue.Input)
                        ExceptionReporter.ReportException(9, new XiglParseException("The layout input type: " + builder.FieldInput.Type.ToString() + " is bound to the structure type: " + structValue.Input.ToString() + " for keyword " + IDT.Print(builder.Fieldset.ID)));

                    //Old properties module supplies the relevance as part of the explicit binding
                    foreach (var valid in structValue.Validation.Where(q => q.Relevance.Null))
                    {
                        // Only validations whose Relevance is Null are copied from the structure
                        // onto the input.
                        builder.FieldInput.Validation.Add(valid);
                    }
                }
            }

            //dimensions
            if (xWidth != null)
                builder.FieldInput.Width = xWidth;
            if (yWidth != null)
                builder.FieldInput.Height = yWidth;

            //descriptors
            builder.FieldInput.Content		= ResourceParser.ProcessString(XmlFormatter.StringValue(xml.Attribute(attContent)), context);
            builder.FieldInput.Description	= ResourceParser.ProcessString(XmlFormatter.StringValue(xml.Attribute(attDescription)), context);

            // An input may hold only Value and Option children; anything else throws.
            foreach (XElement valueOrOption in xml.Elements())
            {
                if (valueOrOption.Name == xmlValue)
                {
                    //it is possibel to passin a null value for certain base inputs, and allow password boxes to use default values set in the vr; as datatypes and scenarios become more complex, we may explicity require a 'blank' value to be interpretted as null, so that it is important to understand when to use the default value vs a null value
                    if (valueOrOption.Elements().Any() == false && string.IsNullOrWhiteSpace(valueOrOption.Value) == false)
                        builder.FieldInput.Value = valueOrOption.Value;

                    // Attribute shortcuts for common validations: each present attribute sets one
                    // rule through SetValidation.
                    bool? xReq = XmlFormatter.BooleanNullValue(valueOrOption.Attribute(attReqired));
                    Double? xMax = XmlFormatter.DoubleValue(valueOrOption.Attribute(attMax));
                    Double? xMin = XmlFormatter.DoubleValue(valueOrOption.Attribute(attMin));
                    String xMask = XmlFormatter.StringValue(valueOrOption.Attribute(attMask));
                    String xRegex = XmlFormatter.StringValue(valueOrOption.Attribute(attRegex));

                    if (xMax != null)
                        builder.FieldInput.SetValidation(ValueValidationType.Maximum, xMax);
                    if (xMin != null)
                        builder.FieldInput.SetValidation(ValueValidationType.Minimum, xMin);
                    if (xMask != null)
                        builder.FieldInput.SetValidation(ValueValidationType.Mask, xMask);
                    if (xRegex != null)
                        builder.FieldInput.SetValidation(ValueValidationType.Regex, xRegex);
                    if (xReq != null)
                        builder.FieldInput.SetValidation(ValueValidationType.Required, xReq);

                    // Child elements named after a ValueValidationType member add that rule, with
                    // its desc attribute as description; names that do not parse,
                    // case-sensitively, are skipped without error.
                    foreach (XElement val in valueOrOption.Elements())
                    {
                        ValueValidationType valid = 0;

                        if (Enum.TryParse(val.Name.ToString(), out valid))
                        {
                            builder.FieldInput.SetValidation(valid, val.Value, XmlFormatter.StringValue(val.Attribute(attDescriptor)));
                        }
                    }
                }
                else if (valueOrOption.Name == xmlOption)
                {
                    // Nested Option children are built recursively into the option's own list.
                    EnumOption option = AddOption(valueOrOption, context);

                    //repopulate factory enum definition
                    builder.FieldInput.Options.Add(option);

                    // The option is registered as an enum value only when a structure item is
                    // bound, the option has a value, and the keyword definition has an enum set;
                    // its text is stored under the context language.
                    if (item != null)
                    {
                        //we want to populate enums from Xigl. 
                        //basic rule is if a keyword definition exists, and if an an enum option with a value and a description exists
                        if (option.Value != null && def != null && def.EnumSet != null )
                            context.AddEnum((ushort)def.EnumSet.EnumSetID, (ushort)(option.Value.Value), option.Text, context.Language);
                    }
                }
                else
                {
                    throw new FormatException();
                }
            }

            // Duplicate check over top-level options only, ignoring null and zero values; with
            // values 1, 2, 2 the value 2 is reported twice, once for each option holding it.
            if (builder.FieldInput.Options.Any())
            {
                foreach (var opt in builder.FieldInput.Options.Where(q => q.Value != null && q.Value != 0))
                {
                    if (builder.FieldInput.Options.Any(f => f.Value == opt.Value && f != opt))
                        ExceptionReporter.ReportException(5, new XiglFormatException("Duplicate enum value: " + opt.Value.ToString() + " on page " + context.PageName));
                }
            }
        }

        /// <summary>
        /// Builds an enum option for an Input
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="context"></param>
        private static EnumOption AddOption(XElement xml, IFactoryContext context)
        {
            // Builds one option from its value attribute and label; nested Option elements become
            // child options, and other child elements are ignored.
            String text = null;
            UInt32? value = XmlFormatter.UIntValue(xml.Attribute(attValue));
            List<EnumOption> options = new List<EnumOption>();

            foreach (XElement element in xml.Elements())
            {
                switch (element.Name.ToString())
                {
                    case xmlOption:
                        options.Add(AddOption(element, context));
                        break;
                    case xmlLabel:
                        // A label for the context language replaces any text found so far; a
                        // `none` label is used only while no text is set. Line breaks are removed
                        // and the text is trimmed before ResourceParser runs.
                        if (element.Attribute(attLang).Value == context.Language.ToString() || (element.Attribute(attLang).Value == "none" && text == null))
                            text = element.Value.Replace("\n", "").Trim();
                        break;
                }
            }
            return new EnumOption(value, ResourceParser.ProcessString(text, context), options);
        }

        /// <summary>
        /// convert an attribute store path to an identifier array
        /// </summary>
        public static IdentifierPath PathFromAttribute(XAttribute att, IFactoryContext context)
        {
            // Parses a path attribute such as the `on` value of a section; a missing or blank
            // attribute yields null.
            if (att == null || String.IsNullOrWhiteSpace(att.Value))
                return null;

            String io = att.Value.Trim();
            // Only the first slash splits; its prefix sets the start. "/A" gives an empty prefix
            // (Absolute), "./A" a one-character prefix (Relative), "../A" two characters (Type),
            // and no slash or a longer prefix leaves None.
            Int32 ioi = io.IndexOf("/");
            String prefix = ioi > -1 ? io.Substring(0, ioi) : null;

            //string value is the identifier in the body of the string
            io = ioi > -1 ? io.Substring(ioi + 1) : io;
            ExpressionStart start = ExpressionStart.None;

            if (prefix != null)
            {
                switch (prefix.Length)
                {
                    case 0:
                        start = ExpressionStart.Absolute;
                        break;
                    case 1:
                        start = ExpressionStart.Relative;
                        break;
                    case 2:
                        start = ExpressionStart.Type;
                        break;
                    default:
                        break;
                }
            }

            IdentPathBuilder builder = new IdentPathBuilder(start);
            // The rest is split on semicolons into path nodes; any later slashes stay inside the
            // nodes.
            String[] nodes = io.Split(';');
            Int32 i = 0;

            //all but the last of a path can be group identifiers(backend does not currently support a leading keyword)
            foreach (String node in nodes)
            {
                // ++i counts nodes, so only the last node is parsed as an identifier and each
                // earlier node as a group; "/~G;~K" gives an absolute path of group G then keyword
                // K. The repeat flag is always false here.
                Identifier ident = nodes.Length == ++i ? CreateIdentifier(node, false, context) : CreateGroupIdentifier(node, false, context);

                // Nodes that resolve to null, such as empty segments or ones starting with '^',
                // are dropped from the path.
                if (ident != null)
                    builder.Append(ident);
            }

            return builder.Complete();
        }

        /// <summary>
        /// Helper function when creating field set - constructs a valid identifier based upon attributes
        /// </summary>
        /// <param name="att">An attribute holding the identifier</param>
        /// <param name="context">Global context</param>
        public static Identifier IdentFromAttribute(XAttribute att, XAttribute rep, IFactoryContext context)
        {
            // A blank or missing id gives null; otherwise the trimmed value and the repeatable
            // flag, read with XmlFormatter.BooleanValue, are parsed.
            if (att == null || String.IsNullOrWhiteSpace(att.Value))
                return null;

            return CreateIdentifier(att.Value.Trim(), XmlFormatter.BooleanValue(rep), context);
        }

        /// <summary>
        /// The first character picks the kind of identifier; empty input gives null.
        /// </summary>
        private static Identifier CreateIdentifier(String input, Boolean repeat, IFactoryContext context)
        {
            if (String.IsNullOrEmpty(input))
                return null;

            IdentBuilder ident = null;

            switch (input[0])
            {
                case '~':
                    String keyword = null;
                    Int32? rep = null;
                    try
                    {
                        // "++" is turned into '~', so "~Height++E2" and "~Height~E2" both split
                        // into "Height" and "E2"; Trim('E') then leaves 2 as the instance.
                        String[] split = input.Substring(1).Replace(@"++", @"~").Split('~');
                        keyword = split[0];
                        rep = split.Length > 1 ? Int32.Parse(split[1].Trim('E')) : default(Int32?);
                    }
                    catch
                    {
                        // A bad instance number is rethrown as XiglFormatException carrying the
                        // whole input.
                        throw new XiglFormatException("The syntax of the identifier was improperly formatted: " + input);
                    }

                    // The keyword is matched by name, ignoring case, in the VR default dictionary;
                    // no match throws FormatException.
                    var myKeyDef = context.VR.DefaultDictionary.Keywords.FirstOrDefault(q => String.Compare(q.Name, keyword, true) == 0);

                    if (myKeyDef == null)
                        throw new FormatException("The keyword " + input + " could not be found in the VR.");

                    ident = new IdentBuilder(IdentifierType.DataIdentifier);
                    ident.AddPart(PartKey.KeywordID, myKeyDef.KeywordID);
                    // The instance part is added even when no instance was given, with rep left
                    // null.
                    ident.AddPart(PartKey.Instance, rep);
                    break;
                case '#':
                    // '#', '$' and '@' identifiers keep their prefix and are parsed whole by
                    // IDT.Parse.
                    return IDT.Parse(input);
                case '$':
                    return IDT.Parse(input);
                case '@':
                    return IDT.Parse(input);
                case '^':
                    // A '^' identifier yields null, which callers treat as no identifier.
                    return null;
                default:    
                    // Any other text becomes a prompt response identifier; the repeat flag, which
                    // no other branch reads, adds instance 0.
                    ident = new IdentBuilder(IdentifierType.IdentResponse);
                    ident.AddPart(PartKey.Prompt, input);

                    if (repeat == true)
                        ident.AddInstance((Int16)0);

                    break;
            }

            return ident.Complete();
        }

        /// <summary>
        /// Helper function when creating section - constructs a valid identifier based upon attributes
        /// </summary>
        /// <param name="att">An attribute holding the identifier</param>
        /// <param name="context">Global context</param>
        public static Identifier GroupFromAttribute(XAttribute att, XAttribute rep, IFactoryContext context)
        {
            // Same as IdentFromAttribute, but for sections, whose ids are resolved as groups.
            if (att == null || String.IsNullOrWhiteSpace(att.Value))
                return null;

            return CreateGroupIdentifier(att.Value.Trim(), XmlFormatter.BooleanValue(rep), context);
        }

        private static Identifier CreateGroupIdentifier(String input, Boolean repeat, IFactoryContext context)
        {
            if (String.IsNullOrEmpty(input))
                return null;

            IdentBuilder ident = null;

            if (input.StartsWith("~"))
            {
                String keyword = null;
                Int32? group = null;
                Int32? rep = null;
                try
                {
                    //allow instances to be specified in the fashion G+E
                    //currently not used in base XIGLs
                    String[] split = input.Substring(1).Replace(@"++", @"~").Split('~');
                    keyword = split[0];
                    group = split.Length > 1 ? Int32.Parse(split[1].Trim('G')) : default(Int32?);
                    rep = split.Length > 2 ? Int32.Parse(split[2].Trim('E')) : default(Int32?);
                }
                catch
                {
                    throw new XiglParseException("The syntax of the identifier was improperly formatted: " + input);
                }
                
                //CCC scenario the context assigns a specific group parent
                //LLL and PPP scenarios the keyword layout is root-down rather than forest-root so there is no need to associate a parent
                if (context.Current != null && IDT.HasPart(context.Current, PartKey.KeywordID))
                {
                    // The current identifier's GroupID must exist in the VR before the sub group
                    // is looked up.
                    if (context.VR.DefaultDictionary.GetGroup((Int32)IDT.GetVal(context.Current, PartKey.GroupID)) == null)
                        throw new XiglParseException("The parent group " + (IDT.GetVal(context.Current, PartKey.GroupID)) + " could not be found in the VR.");

                    var myKeyDef = context.VR.DefaultDictionary.Keywords.FirstOrDefault(q => String.Compare(q.Name, keyword, true) == 0);

                    if(myKeyDef == null)
                        throw new XiglParseException("The sub group " + input + " could not be found in the VR.");

                    // The keyword must head a sub group; that sub group's GroupID and the
                    // keyword's own ID form the identifier.
                    if(myKeyDef.SubGroup ==null)
                        throw new XiglParseException("The sub group " + input + " is not a branch header.");

                    ident = new IdentBuilder(IdentifierType.DataIdentifier);
                    ident.AddPart(PartKey.GroupID, myKeyDef.SubGroup.GroupID);
                    ident.AddPart(PartKey.KeywordID, myKeyDef.KeywordID);
                    ident.AddPart(PartKey.Instance, rep);
                }
                else
                {
                    //the group matching 'keyword' could be the root node (which does not have a keyword) so lookup by name
                    var myGroup = context.VR.DefaultDictionary.Groups.FirstOrDefault(q => String.Compare(q.GroupHeader.Name, keyword, true) == 0);

                    if(myGroup == null)
                        throw new XiglParseException("The group " + input + " could not be found in the VR.");

                    if (group != null && group != myGroup.GroupID)
                        throw new XiglParseException("The group id specified does not match the one located in the keyword dictionary: " + input);

                    ident = new IdentBuilder(IdentifierType.DataIdentifier);
                    ident.AddPart(PartKey.GroupID, myGroup.GroupID);
                    ident.AddPart(PartKey.KeywordID, myGroup.GroupHeader.KeywordID);
                    ident.AddPart(PartKey.Instance, rep);
                }
            }
            else if (input.StartsWith("#"))
            {
                // '#', '$' and '@' identifiers are parsed whole by IDT.Parse, as in
                // CreateIdentifier.
                return IDT.Parse(input);
            }
            else if (input.StartsWith("$"))
            {
                return IDT.Parse(input);
            }
            else if (input.StartsWith("@"))
            {
                return IDT.Parse(input);
            }
            else
            {
                // Plain text becomes a prompt response; the repeat flag adds instance 0.
                ident = new IdentBuilder(IdentifierType.IdentResponse);
                ident.AddPart(PartKey.Prompt, input);

                if (repeat == true)
                    ident.AddInstance((Int16)0);
            }

            return ident.Complete();
        }

        private static void AddClassesFromAttribute(InterviewBuilder builder, XAttribute att)
        {
            if (att == null || String.IsNullOrWhiteSpace(att.Value))
                return;

            // Classes are split on single spaces, so "a  b" passes "a", an empty name and "b" to
            // AddClass in turn.
            foreach (String style in att.Value.Split(' '))
                builder.AddClass(style.Trim());
        }

        private static void AddMetaFromElement(InterviewBuilder builder, XElement xml, IFactoryContext context)
        {
            if (xml == null)
                return;

            // Only direct Meta children of the element are read.
            IEnumerable<XElement> metas = xml.Elements(xmlMeta);

            if (!metas.Any())
            {
                return;
                
            }
            
            foreach (XElement meta in metas)
            {
                LanguageEnum lang = ParseLanguage(meta.Attribute(attLang));
                // A meta applies when its lang matches the context language or is `all`, which is
                // also the value for a missing lang. The data attribute, after ResourceParser,
                // must name a MetaEnum member or Enum.Parse throws; the element text is the meta
                // value.
                if (lang == context.Language || lang == LanguageEnum.all)
                    builder.AddMeta((MetaEnum)Enum.Parse(typeof(MetaEnum), ResourceParser.ProcessString(XmlFormatter.StringValue(meta.Attribute(attData)), context)), meta.Value);
            }
        }

        private static LanguageEnum ParseLanguage(XAttribute att)
        {
            // A missing or empty lang means all languages.
            if (att == null || string.IsNullOrEmpty(att.Value))
                return LanguageEnum.all;

            // Parsing is case-sensitive and throws ArgumentException for unknown names, including
            // a value that is only whitespace.
            return (LanguageEnum)Enum.Parse(typeof(LanguageEnum), att.Value.Trim());
        }
    }
}
