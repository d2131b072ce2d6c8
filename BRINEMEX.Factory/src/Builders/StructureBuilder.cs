/*
 * Builds and edits a tree of live structure nodes by walking it like a cursor: a path list holds
 * the nodes from the root down to the current one, OpenStructure descends into a child, creating
 * or merging it, and CloseStructure steps back up. A node's values, expressions and rules are
 * fixed when it is constructed. So every edit that adds one of these removes the current node from
 * its parent, rebuilds it through OpenStructure, then restores its state and reattaches its
 * children. A selected value sits beside the path, and together they form CurrentPath. Each edit
 * relies on the path entry before Pointer being Pointer's parent, so opens and closes must stay
 * balanced.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Factory.Builders
{
    public class StructureBuilder
    {
        private readonly IStructureLive root;
        /// <summary>
        /// Cursor stack from the root to the current node; Pointer is its last entry, and each edit
        /// assumes the entry before it is the current node's parent.
        /// </summary>
        private readonly List<IStructureLive> path;
        /// <summary>
        /// Top-level children opened directly under the root, at most one per ID as judged by
        /// IDT.CompareParts; feeds RootIdentifiers.
        /// </summary>
        private readonly List<IStructureLive> appended;
        /// <summary>
        /// Value last selected by AddValue; OpenStructure and CloseStructure do not clear it, so it
        /// stays in CurrentPath until the next AddValue.
        /// </summary>
        private IValueLive value;

        public StructureBuilder(ref IStructureLive root)
        {
            this.root = root;
            this.path = new List<IStructureLive>();
            this.appended = new List<IStructureLive>();

            // Seeding the stack with the root makes Pointer valid before any OpenStructure call.
            this.path.Add(root);
        }

        public IStructureLive Pointer
        {
            get { return this.path.Last(); }
        }

        public IValueLive Value
        {
            get { return this.value; }
        }

        public bool IsRoot
        {
            get { return this.Pointer == this.root; }
        }

        public bool IsNull
        {
            get { return this.root == null; }
        }

        public IEnumerable<Identifier> RootIdentifiers
        {
            get
            {
                // IDs come out in first-opened order; the list is empty when the builder was made
                // with a null root.
                var ids = new List<Identifier>();
                if (this.root != null)
                {
                    foreach (var item in this.appended)
                    {
                        ids.Add(item.ID);
                    }
                }
                return ids;
            }
        }

        public IdentifierPath CurrentPath
        {
            get
            {
                // Appends every path entry root first, including the root's own ID, then the
                // selected value's ID as a field part; e.g. root R with A then B opened and value
                // 3 selected gives R, A, B, then field 3, before Complete.
                var path = new IdentPathBuilder(ExpressionStart.Backward);
                foreach (var item in this.path)
                {
                    path.Append(item.ID);
                }
                if (this.Value != null)
                {
                    path.Append(IDT.FromField(this.Value.ID));
                }
                return path.Complete();
            }
        }


        /// <summary>
        /// Descends into the child of Pointer whose ID matches by IDT.CompareParts, creating it if
        /// absent or rebuilding it with merged values and relevance if present, then pushes it onto
        /// path.
        /// </summary>
        public void OpenStructure(Identifier id, short? occurs, IRelevance relevance = null, IEnumerable<IValueLive> values = null, IEnumerable<IExpression> expressions = null, IEnumerable<IValidationProperty> rules = null)
        {
            var parent = this.Pointer;
            var child = parent.Children.FirstOrDefault(q =>
            {
                return q.ID != null && IDT.CompareParts(q.ID, id);
            }) as IStructureLive;

            // An id that matches the current node itself rather than one of its children opens
            // nothing and leaves path unchanged.
            if (child == null && IDT.CompareParts(parent.ID, id))
            {
                return;
            }

            if (child == null)
            {
                var item = new StructureLive(id, occurs, relevance, values, expressions, rules);
                this.Pointer.AddChild(item);
                child = item;
            }
            else
            {
                // Existing values are copied first and win on an ID clash, while incoming values
                // only fill in missing IDs; e.g. existing 1 and 2 plus incoming 2 and 3 yields
                // copies of 1 and 2 followed by the new 3.
                var vals = new List<IValueLive>();
                foreach (var val in child.Values)
                {
                    vals.Add(StructureFactory.CopyValueLive(val));
                }
                foreach (var val in values ?? Enumerable.Empty<IValueLive>())
                {
                    if (!vals.Any(q => q.ID == val.ID))
                    {
                        vals.Add(val);
                    }
                }
                // Relevance is merged only when new relevance is given and differs from the
                // child's; occurs, expressions and rules passed in are ignored for an existing
                // child, which keeps its own.
                var relv = relevance != null && !RelevanceBuilder.AreEqual(child.Relevance, relevance)
                    ? RelevanceBuilder.Merge(child.Relevance, relevance)
                    : child.Relevance;
                var item = new StructureLive(child.ID, child.MaxOccurs, relv, vals, child.Expressions, child.Rules, child.Children);
                // The replacement is a new object, so links and flags are copied over before it
                // takes the old child's place in the parent.
                foreach (var link in child.TocLinks)
                {
                    item.AddTocLink(link);
                }
                item.IsRelevant = child.IsRelevant;
                item.IsRemoved = child.IsRemoved;
                item.IsVisible = child.IsVisible;
                item.Link = child.Link;
                item.Page = child.Page;
                this.Pointer.RemoveChild(child);
                this.Pointer.AddChild(item);
                child = item;
            }
            // appended is checked by ID, not by reference, so a rebuilt top-level child keeps its
            // original entry there; only IDs are read from it.
            if (this.Pointer == this.root && !this.appended.Any(q => IDT.CompareParts(q.ID, child.ID)))
            {
                this.appended.Add(child);
            }
            this.path.Add(child);
        }

        public void CloseStructure()
        {
            // Steps back to the parent; closing while only the root is on path empties it, after
            // which Pointer (Enumerable.Last) throws.
            this.path.Remove(this.path.Last());
        }

        /// <summary>
        /// Renames the current node by removing it from its parent and reopening it under the new
        /// id with its values and expressions; rules, flags and links are not passed on, and the
        /// old children are reattached to whichever node OpenStructure lands on, which can be an
        /// existing sibling with that id.
        /// </summary>
        public void ChangeIdentifier(Identifier id)
        {
            var pointer = this.Pointer;
            this.CloseStructure();
            this.Pointer.RemoveChild(pointer);

            this.OpenStructure(id, pointer.MaxOccurs, pointer.Relevance, pointer.Values as IEnumerable<IValueLive>, pointer.Expressions);
            foreach (var child in pointer.Children)
            {
                this.Pointer.AddChild(child);
            }
        }

        /// <summary>
        /// Selects the value with the item's ID, adding it first if absent; adding rebuilds the
        /// current node in its parent, since values are fixed when the node is constructed. The
        /// root has no parent, so it takes no new value and none is selected.
        /// </summary>
        public void AddValue(IValueLive item)
        {
            var value = this.Pointer.Values.FirstOrDefault(q => q.ID == item.ID) as IValueLive;
            if (value == null && !this.IsRoot)
            {
                value = item;
                var parent = this.Pointer;
                this.CloseStructure();
                this.Pointer.RemoveChild(parent);
                var vals = new List<IValueLive>();
                vals.AddRange(parent.Values as IEnumerable<IValueLive>);
                vals.Add(value);
                this.OpenStructure(parent.ID, parent.MaxOccurs, parent.Relevance, vals, parent.Expressions, parent.Rules);
                // The old node was removed from the parent before OpenStructure, so OpenStructure
                // normally built a fresh node, and links and flags must be copied onto it here.
                this.CarryState(parent);
                // Children are reattached by reference, so subtrees are moved rather than copied.
                foreach (var child in parent.Children)
                {
                    this.Pointer.AddChild(child);
                }
            }
            this.value = value;
        }

        /// <summary>
        /// Same lookup-or-rebuild as the IValueLive overload, but the value is built from the
        /// input's fields, with its ID narrowed to a byte.
        /// </summary>
        public void AddValue(BuildInput input)
        {
            var value = this.Pointer.Values.FirstOrDefault(q => q.ID == input.ID) as IValueLive;
            if (value == null && !this.IsRoot)
            {
                value = StructureFactory.AnyValueParam(input.ValueType, (byte)input.ID, input.Type, input.IsEnabled, input.IsVisible, input.Value, input.Validation);
                var parent = this.Pointer;
                this.CloseStructure();
                this.Pointer.RemoveChild(parent);
                var vals = new List<IValueLive>();
                vals.AddRange(parent.Values as IEnumerable<IValueLive>);
                vals.Add(value);
                this.OpenStructure(parent.ID, parent.MaxOccurs, parent.Relevance, vals, parent.Expressions, parent.Rules);
                this.CarryState(parent);
                foreach (var child in parent.Children)
                {
                    this.Pointer.AddChild(child);
                }
            }
            this.value = value;
        }
        /// <summary>
        /// Same flow again, with the value's fields given directly.
        /// </summary>
        public void AddValue(ValType valtype, byte id, InputType type, bool enabled, bool visible, object value, IEnumerable<IValidationProperty> validation)
        {
            var val = this.Pointer.Values.FirstOrDefault(q => q.ID == id) as IValueLive;
            if (val == null && !this.IsRoot)
            {
                val = StructureFactory.AnyValueParam(valtype, id, type, enabled, visible, value, validation);
                var parent = this.Pointer;
                this.CloseStructure();
                this.Pointer.RemoveChild(parent);
                var vals = new List<IValueLive>();
                vals.AddRange(parent.Values as IEnumerable<IValueLive>);
                vals.Add(val);
                this.OpenStructure(parent.ID, parent.MaxOccurs, parent.Relevance, vals, parent.Expressions, parent.Rules);
                this.CarryState(parent);
                foreach (var child in parent.Children)
                {
                    this.Pointer.AddChild(child);
                }
            }
            this.value = val;
        }

        /// <summary>
        /// Appends a compiled expression to the current node by rebuilding the node under its
        /// parent; if ExpressionFactory returns null the tree is left untouched.
        /// </summary>
        public void AddExpression(string name, string expression)
        {
            var expr = ExpressionFactory.CreateExpression(name, expression, true);
            if (this.Pointer == null || expr == null)
            {
                return;
            }

            var parent = this.Pointer;
            this.CloseStructure();
            this.Pointer.RemoveChild(parent);
            var exprs = new List<IExpression>();
            exprs.AddRange(parent.Expressions);
            exprs.Add(expr);
            this.OpenStructure(parent.ID, parent.MaxOccurs, parent.Relevance, parent.Values as IEnumerable<IValueLive>, exprs, parent.Rules);
            this.CarryState(parent);
            foreach (var child in parent.Children)
            {
                this.Pointer.AddChild(child);
            }
        }

        /// <summary>
        /// Copies TOC links and the relevance, removal, visibility, link and page state from the
        /// replaced node onto the newly opened Pointer; a Pointer that is not a StructureLive is
        /// left as it is.
        /// </summary>
        private void CarryState(IStructureLive source)
        {
            var item = this.Pointer as StructureLive;
            if (item == null)
            {
                return;
            }
            foreach (var link in source.TocLinks)
            {
                item.AddTocLink(link);
            }
            item.IsRelevant = source.IsRelevant;
            item.IsRemoved = source.IsRemoved;
            item.IsVisible = source.IsVisible;
            item.Link = source.Link;
            item.Page = source.Page;
        }

        /// <summary>
        /// Returns the ID tree of the current node's children, without the current node itself.
        /// </summary>
        public IEnumerable<IdentifierNode> GetNodes()
        {
            return CreateIdentifierNodes(Pointer.Children);
        }


        /// <summary>
        /// Recursively mirrors a structure subtree as identifier nodes; a null source gives an
        /// empty list, which ends the recursion at items with no Children.
        /// </summary>
        public static IEnumerable<IdentifierNode> CreateIdentifierNodes(IEnumerable<IStructureItem> source)
        {
            var dst = new List<IdentifierNode>();
            if (source == null)
            {
                return dst;
            }

            foreach (var item in source)
            {
                dst.Add(new IdentNode(item.ID, CreateIdentifierNodes(item.Children)));
            }
            return dst;
        }

        /// <summary>
        /// Replays parent's subtree under the current Pointer depth-first, merging into existing
        /// nodes by ID; each opened child is closed before its next sibling, so path depth is
        /// restored on return. Rules and state flags of the source nodes are not passed.
        /// </summary>
        public void RecurseAppend(IStructureLive parent)
        {
            foreach (IStructureLive child in parent.Children)
            {
                OpenStructure(child.ID, child.MaxOccurs, child.Relevance, child.Values as IEnumerable<IValueLive>, child.Expressions);
                if (child.Children.Any())
                {
                    this.RecurseAppend(child);
                }
                this.CloseStructure();
            }
        }
    }
}
