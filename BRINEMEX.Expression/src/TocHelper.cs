/*
 * Wraps one live Toc node in a helper tree, links the node back to its helper, and keeps the
 * structure items that point at this Toc. Relevance flows down from each linked structure to its
 * non-template children, so a removed child makes its whole subtree irrelevant. Expression
 * properties map onto the live node; setting Relevant or Remove cascades through linked structures
 * and child Toc nodes by way of their Link helpers. Each successful set then notifies the view and
 * property subscribers. Duplicating a child builds a live copy with its own helper and refreshes
 * the ChildCount of matching siblings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities;

namespace BRINEMEX.Expression
{
    /// <summary>
    /// Represents a helper interface for a Toc
    /// </summary>
    public class TocHelper : BaseHelper, ITocHelper
    {
        /// <summary>
        /// Type of this helper instance
        /// </summary>
        public override HelperType Type
        {
            get { return HelperType.Toc; }
        }

        /// <summary>
        /// Live Toc element
        /// </summary>
        private readonly ITocLive item;

        /// <summary>
        /// Structure elements which link to the Toc
        /// </summary>
        private readonly List<IStructureItem> structures = new List<IStructureItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TocHelper"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="input">The input.</param>
        /// <param name="layout"></param>
        public TocHelper(ITocHelper parent, ITocLive input, IViewHelper layout = null)
            : base(parent, layout)
        {
            this.item = input;
            if (input != null)
            {
                // Setting the back-link lets code that only holds a child node reach its helper
                // through Link, as UpdateCountId, TriggerSubscribers, SetProperty and Cleanup all
                // do.
                input.Link = this;
            }
        }

        /// <summary>
        /// Live Toc element
        /// </summary>
        public ITocLive Item
        {
            get { return this.item; }
        }

        /// <summary>
        /// Structure elements which link to the Toc
        /// </summary>
        public IEnumerable<IStructureItem> Structures
        {
            get { return this.structures; }
        }

        /// <summary>
        /// Compiles the toc path based on the tree structure, in recursive manner.
        /// </summary>
        public IdentifierPath GetTocPath()
        {
            // The path is built recursively, with the ancestors' IDs first and this node's ID
            // last. For example, a root A, child B and grandchild C give the absolute path A, B,
            // C.
            var builder = new IdentPathBuilder(ExpressionStart.Absolute);

            if (Parent != null)
            {
                var parpath = (Parent as ITocHelper).GetTocPath();
                if (parpath != null)
                {
                    foreach (var id in parpath.GetPath)
                    {
                        builder.Append(id);
                    }
                }
            }
            // Item must be non-null here, because its ID is always appended.
            builder.Append(this.Item.ID);

            return builder.Complete();
        }

        /// <summary>
        /// Set (recursively) whether a structure is still relevant
        /// </summary>
        /// <param name="live"></param>
        /// <param name="rel"></param>
        private void SetRelevence(IStructureLive live, bool rel)
        {
            // Each non-template child is relevant only if its parent is relevant and the child
            // itself is not removed. With rel true and a removed child, that child and all of its
            // descendants become irrelevant.
            live.IsRelevant = rel;
            if (live.Children.Any())
            {
                foreach (IStructureLive child in live.Children.Where(q => !q.Template))
                {
                    SetRelevence(child, rel && !child.IsRemoved);
                }
            }
        }

        /// <summary>
        /// Adds a structure.
        /// </summary>
        /// <param name="item">The item</param>
        public void AddReference(IStructureLive item)
        {
            if (item != null)
            {
                // The starting relevance depends only on whether the structure itself is removed.
                SetRelevence(item, !item.IsRemoved);
            }
            // The link is kept on both sides: the structure records this Toc, and this Toc records
            // the structure in its list.
            item.AddTocLink(this);
            this.structures.Add(item);
        }

        /// <summary>
        /// Clears structures from toc.
        /// </summary>
        public void ClearReferences()
        {
            // Static structures keep their relevance and their Toc link, and template structures
            // keep their relevance but lose the link. The list is then emptied of every entry,
            // static ones included.
            foreach (IStructureLive item in this.structures.Where(q => !q.Static))
            {
                if (!item.Template)
                {
                    this.SetRelevence(item, false);
                }
                item.RemoveTocLink(this);
            }
            this.structures.Clear();
        }

        /// <summary>
        /// Search for a child item.
        /// </summary>
        /// <param name="func">The function.</param>
        /// <returns></returns>
        public ITocItem FindItem(Func<ITocItem, bool> func)
        {
            // Only direct children are searched, not deeper descendants.
            return this.Item.Children.FirstOrDefault(func);
        }

        /// <summary>
        /// Find all child items.
        /// </summary>
        /// <param name="func">The function.</param>
        /// <returns></returns>
        public IEnumerable<ITocItem> FindItems(Func<ITocItem, bool> func)
        {
            // Like FindItem, only direct children are matched. The result is lazy and reflects the
            // children at enumeration time.
            return this.Item.Children.Where(func);
        }

        /// <summary>
        /// Duplicates a child toc item
        /// </summary>
        /// <param name="item">Item to duplicate</param>
        /// <param name="id">Identifier for new item</param>
        /// <returns></returns>
        public ITocLive DuplicateChild(ITocItem item, Identifier id)
        {
            if (id == null)
            {
                // With no ID supplied, the new ID combines the item's ID with the next free
                // instance number. If the highest instance among non-template children is 3, the
                // copy gets instance 4.
                id = IDT.FromCombineInstance(item.ID, this.GetNextInstance(item.ID));
            }
            var copy = TocFactory.CopyToLive(item, id, false, null);
            // The helper is created for its side effect: its constructor sets copy.Link and makes
            // this helper its parent.
            new TocHelper(this, copy, null);
            this.Item.AddChild(copy);
            // The counts are refreshed after AddChild so that they include the new copy.
            this.UpdateCountId(id);
            return copy;
        }

        /// <summary>
        /// Updates the child count.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public virtual void UpdateCountId(Identifier id)
        {
            // Every child matching the template of id receives the same count. With three matching
            // instances, each one gets ChildCount 3.
            int? count = this.InstancesOf(id);
            foreach (ITocLive child in this.Item.Children.Where(q => q.ID.CompareTemplate(id, false)))
            {
                // The ChildCount set goes through the child's helper with triggered set to true.
                child.Link.SetProperty(ExpressionProperty.ChildCount, count, true);
            }
        }

        /// <summary>
        /// Counts the occurrences.
        /// </summary>
        /// <param name="ident">The ident</param>
        public short? InstancesOf(Identifier ident)
        {
            // The count includes any child whose ID matches, template children as well, because no
            // Template filter is applied.
            return (short?)this.Item.Children.Count(q => q.ID.CompareTemplate(ident, false));
        }

        /// <summary>
        /// Gets the next instance of the specified identifier.
        /// </summary>
        /// <param name="ident">The ident.</param>
        public short? GetNextInstance(Identifier ident)
        {
            // The scan takes the highest Instance across all non-template children, whatever their
            // ID.
            short? ret = 0;
            foreach (var child in this.Item.Children.Where(q => !q.Template))
            {
                int? copyval = child.ID.Instance;
                int? retVal = ret;
                // A lifted comparison with a null instance is false, so children without an
                // instance are skipped.
                if ((copyval > retVal) && (copyval != null))
                {
                    ret = child.ID.Instance;
                }
            }
            // Instances 1, 3 and null give 4. With no non-template children, the result is 1.
            ret = (short?)((ret ?? 0) + 1);
            return ret;
        }

        /// <summary>
        /// Triggers all subscribers for the elements/expressions.
        /// </summary>
        public override void TriggerSubscribers(IRootHelper context, bool recurse = false)
        {
            // This helper's own subscribers fire first. When recursing, each non-template child's
            // helper fires its own subscribers and recurses further.
            base.TriggerSubscribers(context, recurse);
            if (recurse)
            {
                foreach (ITocLive child in this.Item.Children.Where(q => !q.Template))
                {
                    child.Link.TriggerSubscribers(context, true);
                }
            }
        }

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="prop">Property identifier.</param>
        public override IExpressionValue GetProperty(ExpressionProperty prop)
        {
            // Properties not listed below return null. IsConstant always reports true for a Toc.
            IExpressionValue val = null;
            switch (prop)
            {
                case ExpressionProperty.IsConstant:
                    val = ExpressionFactory.CreateValue(ValType.Binary, true);
                    break;
                case ExpressionProperty.Identifier:
                    val = ExpressionFactory.CreateValue(ValType.Text, this.Item.ID.PrintVal());
                    break;
                case ExpressionProperty.TocPage:
                    val = ExpressionFactory.CreateValue(ValType.Text, this.Item.Page);
                    break;
                case ExpressionProperty.TocValue:
                    val = ExpressionFactory.CreateValue(ValType.Text, this.Item.Value);
                    break;
                case ExpressionProperty.MaxOccurs:
                    val = ExpressionFactory.CreateValue(ValType.Integer, this.Item.MaxOccurs);
                    break;
                case ExpressionProperty.Displayed:
                    val = ExpressionFactory.CreateValue(ValType.Binary, this.Item.IsEnabled);
                    break;
                case ExpressionProperty.Visible:
                    val = ExpressionFactory.CreateValue(ValType.Binary, this.Item.IsVisible);
                    break;
                case ExpressionProperty.Label:
                    val = ExpressionFactory.CreateValue(ValType.Text, this.Item.Label);
                    break;
                case ExpressionProperty.Tooltip:
                    val = ExpressionFactory.CreateValue(ValType.Text, this.Item.Tooltip);
                    break;
            }
            return val;
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="prop">Property identifier.</param>
        /// <param name="setter">Setter.</param>
        /// <param name="triggered"></param>
        public override bool SetProperty(ExpressionProperty prop, object setter, bool triggered)
        {
            // Properties without a case here return false and trigger no notification.
            var retVal = false;
            switch (prop)
            {
                case ExpressionProperty.IsConstant:
                    return false;

                case ExpressionProperty.TocPage:
                    var setterString = setter.ConvertToString();
                    // When the page is unchanged, nothing is cleared, but the set still counts as
                    // successful and still notifies.
                    if (this.Item.Page != setterString)
                    {
                        this.Item.Page = setterString;
                        if (triggered)
                        {
                            // Only a triggered page change clears the values of the non-template
                            // structures linked to this Toc.
                            foreach (var structure in this.Structures.Where(q => !q.Template).Cast<IStructureLive>())
                            {
                                structure.ClearValues();
                            }
                        }
                    }
                    retVal = true;
                    break;

                case ExpressionProperty.TocValue:
                    this.Item.Value = setter.ConvertToString();
                    retVal = true;
                    break;

                // A value that cannot be converted makes the set return false straight away, so
                // the view and subscribers are not notified.
                case ExpressionProperty.MaxOccurs:
                    try
                    {
                        this.Item.MaxOccurs = setter.ConvertToShort();
                        retVal = true;
                    }
                    catch
                    {
                        return false;
                    }
                    break;

                case ExpressionProperty.Displayed:
                    try
                    {
                        this.Item.IsEnabled = setter.ConvertToBoolean();
                        retVal = true;
                    }
                    catch
                    {
                        return false;
                    }
                    break;

                case ExpressionProperty.Visible:
                    try
                    {
                        this.Item.IsVisible = setter.ConvertToBoolean();
                        retVal = true;
                    }
                    catch
                    {
                        return false;
                    }
                    break;

                // The node's own relevance is set first. The same setter is then passed to each
                // non-template linked structure and child Toc that has a helper.
                case ExpressionProperty.Relevant:
                    try
                    {
                        this.Item.IsRelevant = setter.ConvertToBoolean();
                        foreach (var child in this.Structures.Where(q => !q.Template).Cast<IStructureLive>())
                        {
                            if (child.Link != null)
                            {
                                child.Link.SetProperty(ExpressionProperty.Relevant, setter, triggered);
                            }
                        }
                        foreach (var toc in this.Item.Children.Where(q => !q.Template).Cast<ITocLive>())
                        {
                            if (toc.Link != null)
                            {
                                toc.Link.SetProperty(ExpressionProperty.Relevant, setter, triggered);
                            }
                        }
                        // Linked structures are re-evaluated only when the Toc has become
                        // relevant.
                        if (this.Item.IsRelevant)
                        {
                            // All linked structures are passed, template ones included.
                            RootEvaluator.EvalStructures(GetRoot(), this.Structures);
                        }
                        retVal = true;
                    }
                    catch
                    {
                        return false;
                    }
                    break;

                // Removal cascades down the tree and, for nodes with a MaxOccurs, detaches the
                // node from its parent.
                case ExpressionProperty.Remove:
                    try
                    {
                        var val = setter.ConvertToBoolean();
                        // Linked structures are removed only when this Toc node has a MaxOccurs.
                        if (this.Item.MaxOccurs != null)
                        {
                            foreach (var child in this.Structures.Where(q => !q.Template).Cast<IStructureLive>())
                            {
                                if (child.Link != null)
                                {
                                    child.Link.SetProperty(ExpressionProperty.Remove, val, true);
                                }
                            }
                        }

                        // These nested calls go through this same method. Relevance cascades and
                        // each property notifies on its own; removing sets both Relevant and
                        // Visible to false, and restoring sets them to true.
                        this.SetProperty(ExpressionProperty.Relevant, !val, true);
                        this.SetProperty(ExpressionProperty.Visible, !val, true);

                        foreach (var toc in this.Item.Children.Where(q => !q.Template).Cast<ITocLive>())
                        {
                            if (toc.Link != null)
                            {
                                // Child Toc nodes receive the caller's triggered flag, while
                                // linked structures always receive true.
                                toc.Link.SetProperty(ExpressionProperty.Remove, val, triggered);
                            }
                        }
                        if (val )
                        {
                            // Only nodes that have a MaxOccurs are detached from the parent's
                            // children, and only when val is true.
                            if (this.Item.MaxOccurs != null)
                            {
                                (this.Parent as ITocHelper).Item.RemoveChild(this.Item.ID);
                            }
                        }
                        ((this.Parent as TocHelper) ?? this).UpdateCountId(this.Item.ID);
                        // After removing instance 2 of 3, the parent's matching children both
                        // receive ChildCount 2. Without a TocHelper parent, this node counts its
                        // own matching children.
                        retVal = true;
                    }
                    catch
                    {
                        return false;
                    }
                    break;

                case ExpressionProperty.Label:
                    this.Item.Label = setter.ConvertToString();
                    retVal = true;
                    break;

                case ExpressionProperty.Tooltip:
                    this.Item.Tooltip = setter.ConvertToString();
                    retVal = true;
                    break;
            }
            // Every successful set notifies the view first and then the subscribers of this
            // property.
            if (retVal)
            {
                this.NotifyChange(prop);
                this.TriggerSubscribersProperty(GetRoot(), prop);
            }
            return retVal;
        }

        /// <summary>
        /// Gets the toc set helper.
        /// </summary>
        public ITocHelper GetTocSet()
        {
            // The method climbs the parents until it finds a node of type Set. It relies on such a
            // node existing on the path to the root.
            if (this.Item.Type == TocType.Set)
            {
                return this;
            }
            return (this.Parent as ITocHelper).GetTocSet();
        }

        /// <summary>
        /// Return structures by predicate
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public override IEnumerable<IStructureItem> FindKeywords(Func<IStructureItem, bool> func)
        {
            // Only the linked structure items are searched, not the child Toc nodes.
            return Structures.Where(func);
        }

        /// <summary>
        /// Notify the view of a change
        /// </summary>
        /// <param name="prop"></param>
        protected void NotifyChange(ExpressionProperty prop)
        {
            // Without a layout, change notifications are dropped.
            if (this.Layout != null)
            {
                this.Layout.NotifyChange(prop);
            }
        }

        /// <summary>
        /// Run cleanup before destruction
        /// </summary>
        public override void Cleanup(IRootHelper context)
        {
            // The Item null checks keep Cleanup usable for a helper created with no live node.
            if (this.Item != null)
            {
                // This helper's expression subscriptions are removed before its children are
                // cleaned up.
                foreach (var exp in this.Item.Expressions)
                {
                    RootEvaluator.UnsubscribeExpression(context, this, exp);
                }
            }
            if (this.Item != null && this.Item.Children.Any())
            {
                // Child nodes that are not live have no helper, so they are skipped.
                foreach (var item in this.Item.Children.Where(q => q as ITocLive != null).Cast<ITocLive>())
                {
                    item.Link.Cleanup(context);
                }
            }
            // Unlike ClearReferences, this only empties the list. It does not remove Toc links
            // from structures or change their relevance.
            this.structures.Clear();
            this.item?.CleanUp();
            // The base cleanup runs last, after the node and its subtree have been released.
            base.Cleanup(context);
        }

        /// <summary>
        /// Link to a source
        /// </summary>
        /// <param name="source"></param>
        public override void LinkTo(IBaseHelper source)
        {
            // The source is always recorded, even when this helper has no live node.
            this.LinkedCompare = source;
            if (this.Item == null) { return; }
            // When the source is not a Toc helper, every live child with a helper is unlinked
            // recursively by passing null.
            if (!(source is ITocHelper))
            {
                foreach (var item in this.Item.Children.Where(q => (q as ITocLive)?.Link != null).Cast<ITocLive>())
                {
                    item.Link.LinkTo(null);
                }
                return;
            }

            // Children are paired by ID. A source child with no match here is ignored, and each
            // matched pair is linked recursively through their helpers.
            foreach (ITocLive item in (source as ITocHelper).Item.Children)
            {
                if (item == null)
                {
                    continue;
                }
                // The search looks only at direct children of this node.
                var mine = FindItem(q => IDT.Compare(q.ID, item.ID));
                if (mine == null)
                {
                    continue;
                }
                var livemine = mine as ITocLive;
                if (livemine?.Link != null)
                {
                    // The call recurses, so grandchildren are paired by ID in the same way.
                    livemine.Link.LinkTo(item.Link);
                }
            }
        }
    }
}
