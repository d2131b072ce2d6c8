using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Factory.Objects;

namespace BRINEMEX.Factory.Builders
{
    /// <summary>
    /// Builds an interview one TreeObject at a time.
    /// Objects comprising a TreeObject are added with "Add..." methods.
    /// Once all TreeObjects are built, call 'Complete()'.
    /// </summary>
    public class InterviewBuilder
    {
        /// <summary>
        /// Top of the tree; it is never closed, so Complete always has a section to start from.
        /// </summary>
        readonly BuildSection root;
        readonly bool orderinputs;                  // 'true' when tagging inputs with 'Index' values.

        BuildFieldset fieldset;
        BuildInput prev;
        BuildInput input;
        /// <summary>
        /// Target of AddClass, AddMeta, SetSize and SetPosition. It is null after CloseSection or
        /// CloseFieldset, so those calls need an open or freshly added area first.
        /// </summary>
        BuildArea recent;

        /// <summary>
        /// Stack of open sections, root first. Pointer is its last entry, so children are added to
        /// the innermost open section.
        /// </summary>
        List<BuildSection> path = new List<BuildSection>();

        /// <summary>
        /// Constructs an Interview builder.
        /// </summary>
        public InterviewBuilder(bool order = false)
        {
            this.root = new BuildSection();
            this.path.Add(root);

            FieldPairLabel = null;
            FieldPair = 0;
            AbsolutePosition = false;
            // Not read anywhere in this builder; whoever configures the builder reads it back.
            Unwrapped = false;
            Other = false;
            Relevance = null;

            this.recent = root;
            this.orderinputs = order;
        }

        public string FieldPairLabel { get; set; }

        public int FieldPair { get; set; }

        public bool AbsolutePosition { get; set; }

        public bool Unwrapped { get; set; }

        public bool Other { get; set; }
        
        public TaxJurisdiction? Relevance { get; set; }

        public void AddClass(LayoutStyle style)
        {
            // Duplicate styles are ignored, so calling twice with the same style still leaves one
            // entry.
            if (!recent.Classes.Any(q => q == style)) { 
                recent.Classes.Add(style);
            }
        }

        public void AddClass(string style)
        {
            // Strings that are empty or do not name a LayoutStyle member are dropped without
            // error.
            if (string.IsNullOrEmpty(style)) { return; }
            LayoutStyle classname = 0;
            if (Enum.TryParse(style, out classname)) {
                if (!recent.Classes.Any(q => q == classname)) {
                    recent.Classes.Add(classname);
                }
            }
        }

        public void AddMeta(MetaEnum data, string value)
        {
            // Meta is null until the first call, and an area with no meta passes null to the
            // layout tree.
            if (recent.Meta == null) { recent.Meta = new List<IMeta>(); }
            recent.Meta.Add(new Meta(data, value));
        }

        public void SetSize(double? width, double? height)
        {
            recent.Position.Width = width;
            recent.Position.Height = height;
        }

        public void SetPosition(double? left, double? top, double? right, double? bottom)
        {
            recent.Position.Left = left;
            recent.Position.Top = top;
            recent.Position.Right = right;
            recent.Position.Bottom = bottom;
        }

        /// <summary>
        /// Gets the current section entry point for objects.
        /// </summary>
        public BuildSection Pointer
        {
            get { return path.Last(); }
        }

        /// <summary>
        /// Opens a section with an identifier.
        /// </summary>
        /// <param name="id">Identifier of Section.</param>
        /// <param name="occurs">Indicates if this section will repeat
        /// beyond the first occurrence.  If not NULL, then the
        /// instance identifier will increment by one for each
        /// further occurrence.</param>
        public void OpenSection(Identifier id = null, int? occurs = null)
        {
            BuildSection section = new BuildSection();
            // A repeating section with no instance yet starts at instance 0; an identifier that
            // already has an instance is kept as given.
            section.ID = 
                occurs.HasValue && id.Instance == null
                ? id.FromCombineInstance(0)
                : id;
            section.Type = LayoutType.Section;

            this.Pointer.Layouts.Add(section);
            this.path.Add(section);
            this.recent = section;
        }

        /// <summary>
        /// Closes a section.
        /// </summary>
        public void CloseSection()
        {
            // Closing with only the root left would pop the root and leave Pointer failing on an
            // empty list, so calls must pair with OpenSection.
            this.path.Remove(this.path.Last());
            this.recent = null;
        }

        /// <summary>
        /// Changes the identifier in the current section.
        /// </summary>
        /// <param name="id">Identifier to use.</param>
        public void ChangeIdentifier(Identifier id)
        {
            this.Pointer.ID = id;
        }

        /// <summary>
        /// Sets the ID of an EnumOption that carries this section.
        /// </summary>
        /// <param name="on">Complete identifier path.</param>
        public void AddExpandOn(IdentifierPath on)
        {
            this.Pointer.ExpandOn = on;
        }

        /// <summary>
        /// Adds a content block to the current section.
        /// </summary>
        /// <param name="content">Content HTML.</param>
        public void AddContent(string content)
        {
            // Adding the same content twice in a row produces one block; equal content with
            // something else in between is added again.
            if (this.recent?.Type == LayoutType.Content 
                && (this.recent as BuildContent).Content == content) { return; }

            BuildContent section = new BuildContent();
            // Content blocks carry no identifier.
            section.ID = null;
            section.Type = LayoutType.Content;
            section.Content = content;

            this.Pointer.Layouts.Add(section);
            this.recent = section;
        }

        /// <summary>
        /// Gets the current fieldset being built.
        /// </summary>
        public BuildFieldset Fieldset
        {
            get { return this.fieldset; }
        }

        /// <summary>
        /// Gets the current Input being built.
        /// </summary>
        public BuildInput FieldInput
        {
            get { return this.input; }
        }

        /// <summary>
        /// Gets the Help item from the current fieldset.
        /// </summary>
        public BuildItem FieldHelp
        {
            get
            {
                if (this.Fieldset != null)
                {
                    // Returns the first match only; AddHelp and AddBox keep at most one of each.
                    return this.Fieldset.Inputs.FirstOrDefault(q => q.Type == InputType.Help);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the Label item from the current fieldset.
        /// </summary>
        public BuildItem FieldLabel
        {
            get
            {
                if (this.Fieldset != null)
                {
                    return this.Fieldset.Inputs.FirstOrDefault(q => q.Type == InputType.Label);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the tooltip item from the current fieldset.
        /// Is a TextArea.
        /// </summary>
        public BuildItem FieldBox
        {
            get
            {
                if (this.Fieldset != null)
                {
                    return this.Fieldset.Inputs.FirstOrDefault(q => q.Type == InputType.Box);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the input in the fieldset with the given number.
        /// </summary>
        /// <param name="num">Number of Input to find.</param>
        public BuildInput GetInput(int num)
        {
            if (this.Fieldset == null) { throw new Exception("Cannot get and input from a null fieldset!"); }
            // Returns null when no input has that number, or when the match is a plain item rather
            // than a BuildInput.
            return this.Fieldset.Inputs.FirstOrDefault(q => q.ID == num) as BuildInput;
        }

        /// <summary>
        /// Removes the current input and substitutes the previous input.
        /// </summary>
        public void SetPreviousInput()
        {
            // Only one step of history is kept; a second call leaves input equal to prev.
            this.input = prev;
        }

        /// <summary>
        /// Opens a Fieldset.
        /// </summary>
        /// <param name="id">Fieldset identifier (no hints).</param>
        /// <param name="occurs">Max Fieldset occurrences.</param>
        public void OpenFieldset(Identifier id = null, short? occurs = null, ushort? enumValue = null)
        {
            BuildFieldset fieldset = new BuildFieldset();
            // Same instance rule as OpenSection: a repeating fieldset without an instance gets
            // instance 0.
            fieldset.ID =
                occurs.HasValue && id.Instance == null
                ? id.FromCombineInstance(0)
                : id;
            fieldset.Type = LayoutType.Fieldset;
            fieldset.MaxOccurs = occurs;
            fieldset.EnumValue = enumValue;

            // The fieldset becomes a child of the innermost section but does not enter the section
            // path, so it needs no matching close on that stack.
            this.Pointer.Layouts.Add(fieldset);
            this.fieldset = fieldset;
            this.recent = fieldset;
        }

        /// <summary>
        /// Closes the fieldset and Concludes the current TreeObject.
        /// </summary>
        public void CloseFieldset()
        {
            this.fieldset = null;
            this.prev = null;
            this.input = null;
            this.recent = null;
        }

        /// <summary>
        /// Returns TRUE if there is a label.
        /// </summary>
        public bool HasLabel()
        {
            // Throws when no fieldset is open, unlike the Field... getters, which return null.
            return Fieldset.Inputs.Any(q => q.Type == InputType.Label);
        }

        /// <summary>
        /// Adds a Label to the fieldset.
        /// </summary>
        /// <param name="content">Label content.</param>
        /// <param name="width">Width in CSS value.</param>
        /// <param name="height">Height in CSS value.</param>
        public void AddLabel(string content, byte? identifier = null, double? width = null, double? height = null)
        {
            if (this.Fieldset == null) { throw new Exception("Cannot add label to null fieldset!"); }
            if (this.Fieldset.Inputs.Any(q => q.Type == InputType.Label)) { throw new Exception("Cannot add second label to fieldset!"); }
            BuildItem item = new BuildItem();
            item.ID = identifier;
            item.Type = InputType.Label;
            item.Content = content;
            item.Description = null;
            item.Style = null;
            if (width.HasValue) { item.Width = width; }
            if (height.HasValue) { item.Height = height; }
            // Index only matters when the builder orders inputs. 10 sorts below the box at 50 and
            // inputs at 100 and up, so the label comes first.
            item.Index = 10; // Force label to appear first.
            this.Fieldset.Inputs.Add(item);
        }
         /// <summary>
        /// Adds a tooltip to the fieldset.
        /// </summary>
        /// <param name="content">Tooltip content.</param>
        public void AddTooltip(string content) {
            if (this.Fieldset == null) { throw new Exception("Cannot add tooltip to null fieldset!"); }
            var label = this.Fieldset.Inputs.FirstOrDefault(q => q.Type == InputType.Label);
            if (label == null) { throw new Exception ("Cannot add tooltip to missing label!"); }
            // The tooltip is stored on the label, so it must be added after AddLabel; a later call
            // replaces the earlier text.
            label.Description = content;
        }
       
        /// <summary>
        /// Adds a help button to the fieldset.  This button must be handled by javascript.
        /// </summary>
        /// <param name="link">Link to help content.</param>
        /// <param name="style">Help subheading style.</param>
        public void AddHelp(string link, string style = null)
        {
            if (this.Fieldset == null) { throw new Exception("Cannot add help to null fieldset!"); }
            if (string.IsNullOrEmpty(link)) { return; }
            var check = this.Fieldset.Inputs.FirstOrDefault(q => q.Type == InputType.Help);
            // An existing help item is reused and overwritten, so the fieldset keeps one help
            // button.
            if (check == null) { check = new BuildItem(); }
            check.ID = null;
            check.Type = InputType.Help;
            check.Style = style;
            check.Width = 20;
            check.Content = "?";
            check.Description = link;
            // 1000 places help after inputs numbered up to 9, whose Index is num * 100.
            check.Index = 1000;
            if (!this.Fieldset.Inputs.Contains(check)) { this.Fieldset.Inputs.Add(check); }
        }

        /// <summary>
        /// Removes the Help button from the fieldset.
        /// </summary>
        public void RemoveHelp()
        {
            if (this.Fieldset == null) { throw new Exception("Cannot remove help from a null fieldset!"); }
            if (this.FieldHelp == null) {return;}
            this.Fieldset.Inputs.Remove(this.FieldHelp);
        }

        /// <summary>
        /// Adds a ruleset help tooltip.
        /// </summary>
        /// <param name="content">Content to display in the box.</param>
        /// <param name="style">Style of the box.</param>
        public void AddBox(string content, string style)
        {
            if (this.Fieldset == null) { throw new Exception("Cannot add box to null fieldset!"); }
            // The first box wins; later boxes are ignored instead of replacing it.
            if (this.Fieldset.Inputs.FirstOrDefault(q => q.Type == InputType.Box) != null) { return; }
            BuildItem box = new BuildItem();
            box.ID = null;
            box.Type = InputType.Box;
            box.Style = style;
            box.Width = 20;
            // Only trailing and leading ']' characters are removed, for example "note]]" becomes
            // "note". A null content throws.
            box.Content = content.Trim(']');
            box.Description = null;
            box.Index = 50;
            this.Fieldset.Inputs.Add(box);
        }

        /// <summary>
        /// Gets the BuildItem for a Repeat button topmark.
        /// </summary>
        /// <returns></returns>
        public BuildItem GetRepeatable()
        {
            return new BuildItem()
            {
                ID = null,
                Type = InputType.Repeatable,
                Content = "+",
                Description = null,
                Index = 9002
            };
        }

        /// <summary>
        /// Gets the BuildItem for an Alt-Jurisdiction topmark.
        /// </summary>
        /// <returns></returns>
        public BuildItem GetAltJ()
        {
            return new BuildItem()
            {
                ID = null,
                Type = InputType.AltJmark,
                Content = "|",
                Description = null,
                Index = 9001
            };
        }

        /// <summary>
        /// Gets the BuildItem for a Fed-Jurisdiction topmark.
        /// </summary>
        /// <returns></returns>
        public BuildItem GetFedJ()
        {
            return new BuildItem()
            {
                ID = null,
                Type = InputType.FederalJmark,
                Content = "|",
                Description = null,
                Index = 9002
            };
        }

        /// <summary>
        /// Adds an item to the fieldset.
        /// </summary>
        /// <param name="type">Type hint for input.</param>
        /// <param name="width">Width hint for input.</param>
        /// <param name="height">Height hint for input.</param>
        public void AddItem(InputType type, string content, string description, double? width = null, double? height = null, int index = 0)
        {
            if (this.Fieldset == null) { throw new Exception("Cannot add an item to null fieldset!"); }
            BuildItem item = new BuildItem();
            item.ID = null;
            item.Type = type;
            item.Content = content;
            item.Description = description;
            item.Width = width;
            item.Height = height;
            item.Index = index;
            this.Fieldset.Inputs.Add(item);
        }

        /// <summary>
        /// Adds an input to the fieldset.
        /// </summary>
        /// <param name="id">Input identifier.</param>
        public BuildInput AddInput(byte id, int num)
        {
            if (this.Fieldset == null) { throw new Exception("Cannot add input to null fieldset!"); }
            BuildInput input = new BuildInput();
            input.ID = id;
            // Index is num * 100, for example num 3 gives 300. Zero maps to 50, which sorts ahead
            // of numbered inputs but after the label at 10.
            input.Index = num != 0 ? num * 100 : 50;
            this.Fieldset.Inputs.Add(input);
            // Keeps the replaced input so SetPreviousInput can step back once.
            prev = this.input;
            this.input = input;
            return input;
        }

        /// <summary>
        /// Copies an input for use in another field.
        /// </summary>
        /// <param name="id">Input identifier.</param>
        public void CopyInput(byte id, BuildInput source)
        {
            if (this.Fieldset == null) { throw new Exception("Cannot add input to null fieldset!"); }
            BuildInput input = new BuildInput();
            input.ID = id;
            // Offset 50 puts the copy right after its source but before the next numbered input.
            // For example, source 300 gives 350, which is below 400.
            input.Index = source.Index + 50;
            input.Type = source.Type;
            input.ValueType = source.ValueType;
            input.Width = source.Width;
            input.Value = source.Value;
            input.Content = source.Content;
            input.Description = source.Description;
            input.Min = source.Min;
            input.Max = source.Max;
            input.Regex = source.Regex;
            input.Mask = source.Mask;
            input.Required = source.Required;
            if (source.Options.Any())
            {
                foreach (EnumOption option in source.Options)
                {
                    // Options are shared by reference with the source, so changes to one option
                    // object show in both inputs.
                    input.Options.Add(option);
                }
            }
            this.Fieldset.Inputs.Add(input);
            prev = this.input;
            this.input = input;
        }

        /// <summary>
        /// Finishes the current interview TreeObject and returns it.
        /// </summary>
        public ILayoutSection Complete()
        {
            // Only the root's ID, position and classes are taken; its ExpandOn and Meta are passed
            // as null.
            return new LayoutSection(
                root.ID,
                GetPosition(root.Position),
                root.Classes,
                GetLayouts(root),
                null,
                null
            );
        }

        IEnumerable<ILayoutArea> GetLayouts(BuildSection section) {
            // Sized to all children. An area whose Type is none of the three cases leaves a null
            // slot at the end of the array.
            ILayoutArea[] areas = new ILayoutArea[section.Layouts.Count];
            int x = 0;
            foreach (var area in section.Layouts) {
                switch (area.Type) {
                    case LayoutType.Section:
                        var sec = (area as BuildSection);
                        areas[x++] = new LayoutSection(
                            sec.ID,
                            GetPosition(sec.Position),
                            sec.Classes,
                            GetLayouts(sec),
                            sec.ExpandOn,
                            sec.Meta
                        );
                        break;
                    case LayoutType.Content:
                        var con = (area as BuildContent);
                        areas[x++] = new LayoutContent(
                            con.ID,
                            GetPosition(con.Position),
                            con.Classes,
                            con.Content,
                            con.Meta
                        );
                        break;
                    case LayoutType.Fieldset:
                        var fld = (area as BuildFieldset);
                        areas[x++] = new LayoutFieldset(
                            fld.ID,
                            GetPosition(fld.Position),
                            fld.Classes,
                            GetItems(fld),
                            fld.EnumValue,
                            fld.Meta
                        );
                        break;
                }
            }
            return areas;
        }

        IEnumerable<ILayoutItem> GetItems(BuildFieldset fieldset)
        {
            List<ILayoutItem> items = new List<ILayoutItem>();

            // Without ordering, items keep insertion order and Index values have no effect.
            // OrderBy is stable, so equal indexes keep insertion order.
            var list = (!orderinputs ? fieldset.Inputs.AsEnumerable() : fieldset.Inputs.OrderBy(q => q.Index));
            
            foreach (var item in list)
            {
                if (item.IsInput)
                {
                    BuildInput input = item as BuildInput;
                    // Complete runs once per input, so repeated Complete calls on the builder do
                    // not complete it again.
                    if(!input.Completed) { input.Complete(); }

                    // Insert a blank item first if first is defined.
                    var test = input.Options.Any() ? input.Options.First().Value : null;
                    // A leading blank option is inserted only when the first option has a value.
                    // This mutates the builder's list, so calling Complete again inserts another
                    // blank.
                    if (test.HasValue) {
                        input.Options.Insert(0, new EnumOption(null, "", null));
                    }

                    // IDs 101 to 129 are treated as jurisdiction values, and each such input is
                    // preceded by a mark item. ID 120 shows a "{$Province}" placeholder instead of
                    // the enum name.
                    if (input.ID > 100 && input.ID < 130 ) {
                        items.Add(new LayoutItem(
                            null, // This allows the client to override this result.
                            Relevance == TaxJurisdiction.Federal ? InputType.AltJmark : InputType.FederalJmark,
                            false,
                            input.ID == 120 ? "{$Province}" : ((TaxJurisdiction)input.ID.Value).ToString(),
                            input.ID.ToString(),
                            null,
                            null
                        ));
                    }

                    items.Add(new LayoutInput(
                        input.ID.Value,
                        input.Type,
                        item.IsInput,
                        item.Content,
                        item.Description,
                        input.Width,
                        input.Height,
                        input.Options,
                        input.Validation
                    ));
                }
                else
                {
                    items.Add(new LayoutItem(
                        item.ID,
                        item.Type,
                        item.IsInput,
                        item.Content,
                        item.Description,
                        item.Width,
                        item.Height
                    ));
                }
            }
            return items.ToArray();
        }

        IPosition GetPosition(BuildPosition input)
        {
            // A position with nothing set yields null, so the layout carries no empty position
            // object.
            if (input == null) {return null;}
            if (input.Width == null
                && input.Height == null
                && input.Left == null
                && input.Top == null
                && input.Right == null
                && input.Bottom == null) {return null;}
            // Only width or height set gives a size-only position; only edges set gives an
            // edges-only one; any mix gives the full form.
            if (input.Left == null
                && input.Top == null
                && input.Right == null
                && input.Bottom == null
                && (input.Width != null || input.Height != null)) {
                return new Position(input.Width, input.Height);
            }
            if (input.Width == null && input.Height == null ) {
                return new Position(input.Left, input.Top, input.Right, input.Bottom);
            }
            return new Position(input.Left, input.Top, input.Right, input.Bottom, input.Width, input.Height);
        }
    }


    /// <summary>
    /// A Section, Fieldset, or Content layout.
    /// </summary>
    public abstract class BuildArea
    {
        protected BuildArea() { }

        public Identifier ID { get; set; }

        public LayoutType Type { get; set; }

        public BuildPosition Position = new BuildPosition();

        public List<LayoutStyle> Classes = new List<LayoutStyle>();

        /// <summary>
        /// Null until AddMeta is first called on this area.
        /// </summary>
        public List<IMeta> Meta;

        public short? MaxOccurs;
    }

    public class BuildSection : BuildArea
    {
        public IdentifierPath ExpandOn;

        public List<BuildArea> Layouts = new List<BuildArea>();
    }

    public class BuildFieldset : BuildArea
    {
        public ushort? EnumValue;

        public List<BuildItem> Inputs = new List<BuildItem>();
    }

    public class BuildContent : BuildArea
    {
        public string Content;
    }
}
