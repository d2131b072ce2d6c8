using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Factory;
using BRINEMEX.Utilities;

namespace BRINEMEX.Expression
{
	public class StructureHelper : BaseHelper, IStructureHelper
	{
		#region CTOR

		/// <summary>
		/// Creates a new instance of <see cref="StructureHelper"/>.
		/// </summary>
		/// <param name="parent">The <see cref="IStructureHelper"/> that created this <see cref="StructureHelper"/>.</param>
		/// <param name="link">The <see cref="IStructureLive"/> that is a part of the rendering information.</param>
		/// <param name="layout">The <see cref="IViewHelper"/> that should represent the view data. View data is discernible when changing the language.</param>
		/// <param name="template">The <see cref="IStructureLive"/> that should represent the specified template of the instance.</param>
		public StructureHelper(IStructureHelper parent, IStructureLive link, IViewHelper layout, IStructureLive template = null) : base(parent, layout)
		{
			// setting template if entity id is an instance
			if (link != null && link.ID != null && link.ID.Instance != null)
			{
				// look for template
				if (template == null && parent != null && link.ID.Instance != 0)
				{
					// search parent for template
					template = parent.FindKeyword(q => IDT.CompareTemplate(q.ID, link.ID, true)) as IStructureLive;
				}

				// Instance 0 is the base instance and never gets a template; only numbered
				// instances keep the template found above, so a template is only ever notified by
				// its copies.
				this.template = link.ID.Instance == 0 ? null : template;
			}

			this.link = link;
			// Only the first helper built over a live structure binds itself; a later helper over
			// the same structure leaves the existing back-link in place.
			if (this.link != null && this.link.Link == null)
			{
				this.link.Link = this;
			}

			// set to dirty, build stage
			NotifyTemplate();
		}

		#endregion CTOR

		#region VAR

		private readonly IStructureLive link;
		private readonly IStructureLive template;
		protected bool isDirty;
		private readonly List<DateTime> notesChanged = new List<DateTime>();

		#endregion VAR

		#region PROP

		/// <summary>
		/// Gets the type of this <see cref="IBaseHelper"/>.
		/// </summary>
		public override HelperType Type { get { return HelperType.Structure; } }

		/// <summary>
		/// Gets the <see cref="IStructureLive"/> that contains information about the rendering.
		/// </summary>
		/// <remarks>Changing content should be reflected in the <see cref="IStructureLive"/>.</remarks>
		public IStructureLive Link { get { return link; } }

		/// <summary>
		/// Gets <see cref="IStructureHelper.IsDirty"/>.
		/// </summary>
		public bool IsDirty { get { return isDirty; } }

		#endregion PROP

		#region FUNC

		/// <summary>
		/// Sets this <see cref="IBaseHelper"/> and its parents to be dirty. This forces the <see cref="IRootHelper"/> to create a new version.
		/// </summary>
		public void SetDirty()
		{
			// Dirtiness is pushed all the way up to the root, and each level also notifies its own
			// template.
			isDirty = true;
			if (Parent != null)
			{
				(Parent as IStructureHelper).SetDirty();
			}
			// set template to dirty
			NotifyTemplate();
		}

		/// <summary>
		/// Sets this <see cref="IBaseHelper"/> and its children to be clean.
		/// </summary>
		public virtual void SetClean()
		{
			isDirty = false;
			notesChanged.Clear();
			// Descends only into non-static children that are still dirty, so clean subtrees are
			// not walked again.
			if (Link.Children.Any())
			{
				foreach (IStructureLive list in Link.Children
					.Where(q => !q.Static))
				{
					if (list.Link != null && list.Link.IsDirty)
					{
						list.Link.SetClean();
					}
				}
			}
		}

		/// <summary>
		/// Gets all notes that changed.
		/// </summary>
		public IEnumerable<DateTime> NotesChanged { get { return notesChanged; } }

		/// <summary>
		/// Adds a note to the list of changed notes.
		/// </summary>
		/// <param name="created">The registration of the note.</param>
		public void NoteChanged(DateTime created)
		{
			notesChanged.Add(created);
			SetDirty();
		}

		/// <summary>
		/// Updates the count IDs throughout the <see cref="Link"/>.
		/// </summary>
		/// <param name="id">The ID to update count for.</param>
		/// <remarks>If the ID exists in the <see cref="Link"/> and isn't a template itself, then its count will be placed at all occurances of the <paramref name="id"/>.</remarks>
		public virtual void UpdateCountId(Identifier id)
		{
			int? count = InstancesOf(id);
			foreach (IStructureLive item in FindKeywords(q => IDT.CompareTemplate(q.ID, id)))
			{
				// Every instance matching the template gets the same count, triggered so their
				// subscribers re-evaluate.
				item.Link.SetProperty(ExpressionProperty.Count, count, true);
			}
		}

		/// <summary>
		/// Gets the amount of instances of the specified <see cref="Identifier"/>.
		/// </summary>
		/// <param name="id">The <see cref="Identifier"/> to count.</param>
		/// <returns>The amount of instances with the specified <paramref name="id"/>.</returns>
		public virtual short? InstancesOf(Identifier id)
		{
			// Only relevant children matching the template count, so instances that became
			// irrelevant drop out. Instances 0, 1 and 2 with 1 irrelevant give 2.
			return
				(short)
					Link.Children.Count(
						q => q.IsRelevant && IDT.CompareTemplate(q.ID, id));
		}

		/// <summary>
		/// Gets the nexthighest instance integer of the specified identifier.
		/// </summary>
		/// <param name="id">The unique identifier in question.</param>
		/// <returns>The highest instance plus 1.</returns>
		public virtual short? GetNextInstance(Identifier id)
		{
			// Starts at 0, so with no matching children the result is 1, and a new instance never
			// reuses the base instance number 0.
			short? highest = 0;
			foreach (IStructureLive item in Link.Children
				.Where(q => IDT.CompareTemplate(q.ID, id)))
			{
				short? inst = item.ID.Instance;
				if (inst != null)
				{
					int? number = inst;
					int? max = highest;
					// Compared as int? so a null instance is never taken as the highest. Instances
					// 0, 2 and 5 give 6, so gaps are not refilled.
					if (number > max)
					{
						highest = inst;
					}
				}
			}
			// increase highest
			highest = highest == null ? null : (short?)((int)highest + 1);
			return highest;
		}

		/// <summary>
		/// Duplicates and adds the duplicated keyword.
		/// </summary>
		/// <param name="item">An instance within this <see cref="IStructureHelper"/>.</param>
		/// <param name="id">The identifier of the duplicated keyword.</param>
		/// <returns>Returns the duplicated <see cref="IStructureLive"/>.</returns>
		public IStructureLive DuplicateKeyword(IStructureLive item, Identifier id)
		{
			// no duplication of null keywords
			if (item == null)
			{
				return null;
			}
			// find destination identifier
			if (id == null)
			{
				// Without an explicit identifier, the copy gets the next free instance number of
				// the item's own identifier.
				id = IDT.FromCombineInstance(item.ID, GetNextInstance(item.ID));
			}
			else
			{
				// check for correct instance
				if (id.Instance != null && id.Instance < 0)
				{
					// A negative instance asks for the next free number; zero and positive
					// instances are used as given.
					id = IDT.FromCombineInstance(id, GetNextInstance(id));
				}
			}
			// redirect copy to template
			if (!item.Template)
			{
				// Copies from the matching template when this structure has one, so the new
				// instance starts from template content rather than from the values of the item
				// passed in.
				IStructureLive template = FindKeyword(q => IDT.CompareTemplate(q.ID, id, true)) as IStructureLive;
				if (template != null)
				{
					item = template;
				}
			}
			// copy structure
			IStructureLive inst = StructureFactory.CopyToLive(item, id, true);
			// the new instance is relevant
			inst.IsRelevant = true;
			// set all non-static children as relevant
			foreach (IStructureLive list in inst.Children.Where(q => !q.Static))
			{
				// Only direct non-static children are marked relevant here; deeper levels keep
				// whatever the copy gave them.
				list.IsRelevant = true;
			}
			// bind structure helpers
			new StructureHelper(this, inst, null, item);
			// add instance to this structure helper
			AddKeyword(inst);
			// evaluate for numbering
			RootEvaluator.BindStructure(GetRoot(), this, inst, true);
			// update count values
			UpdateCountId(id);

			return inst;
		}

		/// <summary>
		/// Binds a new <see cref="IStructureHelper"/> with the specified <see cref="IStructureLive"/>, and bind items to parents.
		/// </summary>
		/// <param name="live">A new and unbound <see cref="IStructureLive"/>.</param>
		/// <returns>Returns <b>true</b> when the binding was successful.</returns>
		public bool BindKeyword(IStructureLive live)
		{
			if (live.Link == null)
			{
				// Value helpers are created only when this call creates the structure helper; an
				// already bound structure is added as it is.
				new StructureHelper(this, live, null);
				foreach (IValueLive val in live.Values)
				{
					new ValueHelper(live.Link, val, null);
				}
			}
			// bind to this structure helper
			return AddKeyword(live);
		}

		/// <summary>
		/// Adds the <see cref="IStructureLive"/> into the <see cref="IStructureHelper.Link"/>, if the <see cref="Link"/> isn't null, but the parent is a structure.
		/// </summary>
		/// <param name="live">A <see cref="IStructureLive"/> instance.</param>
		/// <returns>Returns <b>true</b> when no attempt was made to attach to a null <see cref="Link"/>.</returns>
		public bool AddKeyword(IStructureLive live)
		{
			if (Link != null)
			{
				Link.AddChild(live);
				return true;
			}
			// A helper without its own Link hands the child to the nearest ancestor that has one.
			return (Parent as IStructureHelper).AddKeyword(live);
		}

		/// <summary>
		/// Finds the first matching keyword in the <see cref="Link"/> structure <see cref="IStructureItem.Children"/>.
		/// </summary>
		/// <param name="func">The search query.</param>
		/// <returns>Returns the first keyword that matches the specified <paramref name="func"/>.</returns>
		public virtual IStructureItem FindKeyword(Func<IStructureItem, bool> func)
		{
			return Link.Children.FirstOrDefault(func);
		}

		/// <summary>
		/// Finds all keywords that match the specified <paramref name="func"/>.
		/// </summary>
		/// <param name="func">The filter function.</param>
		/// <returns>Returns every <see cref="IStructureItem"/> matching the specified <paramref name="func"/>.</returns>
		public override IEnumerable<IStructureItem> FindKeywords(Func<IStructureItem, bool> func)
		{
			return Link.Children
					.Where(func);
		}

		/// <summary>
		/// Value subscribers of this structure are always triggered; child structures only when
		/// recurse is set.
		/// </summary>
		public override void TriggerSubscribers(IRootHelper context, bool recurse = false)
		{
			base.TriggerSubscribers(context, recurse);
			if (Link != null)
			{
				foreach (IValueLive v in Link.Values.Select(q => q as IValueLive))
				{
					if (v != null)
					{
						v.Link.TriggerSubscribers(context, false);
					}
				}
			}
			if (recurse)
			{
				foreach (IStructureLive v in Link.Children.Select(q => q as IStructureLive))
				{
					if (v != null)
					{
						v.Link.TriggerSubscribers(context, true);
					}
				}
			}
		}

		public override void TriggerSubscribersProperty(IRootHelper context, ExpressionProperty property)
		{
			IEnumerable<IExpressionSubscribe> all = Subscribers.Where(q => q.Property == property);
			if (all.Any())
			{
				foreach (IExpressionSubscribe subscriber in all)
				{
					RootEvaluator.EvaluateExpression(context, subscriber.Helper,
						subscriber.Expression, true);
				}
			}
			// Subscribers of the template are triggered too, evaluated in the parent's root
			// context, so expressions on the template see changes to any of its instances.
			if (template != null && template.Link != null)
			{
				template.Link.TriggerSubscribersProperty(Parent.GetRoot(), property);
			}
		}

		/// <summary>
		/// Gets the specified <see cref="ExpressionProperty"/> value.
		/// </summary>
		/// <param name="prop">The property as specified in <see cref="ExpressionProperty"/>.</param>
		/// <returns>The <see cref="IExpressionValue"/> representation of the value.</returns>
		/// <remarks>This <see cref="IBaseHelper"/> usually answers the <see cref="ExpressionProperty.Visible"/> and <see cref="ExpressionProperty.Relevant"/> properties.</remarks>
		public override IExpressionValue GetProperty(ExpressionProperty prop)
		{
			IExpressionValue result = null;
			switch (prop)
			{
				// Every structure helper reports itself as an instance; SetProperty refuses to
				// change this.
				case ExpressionProperty.Instance:
					result = ExpressionFactory.CreateValue(ValType.Boolean, true);
					break;
				case ExpressionProperty.MaxOccurs:
					result = ExpressionFactory.CreateValue(ValType.Integer, Link.MaxOccurs);
					break;
				case ExpressionProperty.Removed:
					result = ExpressionFactory.CreateValue(ValType.Boolean, Link.IsRemoved);
					break;
				case ExpressionProperty.Relevant:
					result = ExpressionFactory.CreateValue(ValType.Boolean, Link.IsRelevant);
					break;
				case ExpressionProperty.Visible:
					result = ExpressionFactory.CreateValue(ValType.Boolean, Link.IsVisible);
					break;
			}
			// Properties not answered by the structure itself are taken from the layout, if there
			// is one.
			if (result == null && Layout != null)
			{
				result = Layout.GetProperty(prop);
			}
			return result;
		}

		/// <summary>
		/// Sets the specified property, and overwrites the previous value.
		/// </summary>
		/// <param name="prop">The property depicted in <see cref="ExpressionProperty"/>.</param>
		/// <param name="setter">The new value of the property.</param>
		/// <param name="triggered">A value indicating whether to trigger descendingly.</param>
		/// <returns>Returns <b>true</b> when the property was changed.</returns>
		public override bool SetProperty(ExpressionProperty prop, object setter, bool triggered)
		{
			bool retVal = false;
			switch (prop)
			{
				// non settable
				case ExpressionProperty.Instance:
					return false;
				// max occurs
				case ExpressionProperty.MaxOccurs:
					try
					{
						Link.MaxOccurs = Conversion.ConvertToShort(setter);
						retVal = true;
					}
					catch
					{
						return false;
					}
					break;
				// removed
				case ExpressionProperty.Removed:
					// Any setter converting to true removes; anything else restores. The node is
					// marked dirty either way.
					if (Conversion.ConvertToBoolean(setter))
					{
						Remove();
					}
					else
					{
						UnRemove();
					}
					SetDirty();
					retVal = true;
					break;
				case ExpressionProperty.Relevant:
					Link.IsRelevant = Conversion.ConvertToBoolean(setter);
					// Relevance is pushed down to every non-template child, so templates keep
					// their own state.
					foreach (IStructureLive child in Link.Children.Where(q => !q.Template))
					{
						if (child.Link != null)
						{
							child.Link.SetProperty(prop, setter, triggered);
						}
					}
					(Parent as IStructureHelper).UpdateCountId(Link.ID);
					retVal = true;
					break;
				case ExpressionProperty.Visible:
					try
					{
						Link.IsVisible = Conversion.ConvertToBoolean(setter);
						retVal = true;
					}
					catch
					{
						return false;
					}
					break;
			}
			// A property handled here is also reported to the layout; a property not handled here
			// goes to the layout instead, and only a layout that accepts it counts as changed.
			if (retVal && Layout != null)
			{
				Layout.NotifyChange(prop);
			}
			if (!retVal && Layout != null)
			{
				retVal = Layout.SetProperty(prop, setter);
			}
			// Only a change that took effect reaches subscribers of this property.
			if (retVal)
			{
				NotifyChange(prop);
				TriggerSubscribersProperty(GetRoot(), prop);
			}
			return retVal;
		}

		/// <summary>
		/// Gets the <see cref="IdentifierPath"/> of this structure.
		/// </summary>
		/// <returns>The path from absolute to this structure.</returns>
		public IdentifierPath GetStructurePath()
		{
			IdentifierPath result = null;

			// create a builder
			IdentPathBuilder builder = new IdentPathBuilder(ExpressionStart.Absolute);

			// construct id
			if (Parent != null)
			{
				// Built recursively from the root down, so the path lists ancestor identifiers
				// first and this structure's identifier last; a helper without Link adds nothing
				// of its own.
				IdentifierPath parent = (Parent as IStructureHelper).GetStructurePath();
				if (parent != null)
				{
					// append previous path
					foreach (Identifier id in parent.GetPath)
					{
						builder.Append(id);
					}
				}
			}

			// append this id
			if (Link != null)
		  {
				builder.Append(Link.ID);
		  }
			// create result
			result = builder.Complete();
			// cleanup path builder
			builder.Cleanup();

			return result;
		}

		public ITocHelper GetTocPage()
		{
			if (Link != null && Link.TocLinks.Any())
			{
				return Link.TocLinks.First();
			}
			// Walks up until an ancestor has a TOC link.
			return (Parent as IStructureHelper).GetTocPage();
		}

		private void NotifyTemplate()
		{
			if (template != null && template.Link != null)
			  {
				template.Link.TriggerSubscribers(GetRoot(), false);
			  }
		}

		private void Remove()
		{
			// don't remove the base instance
			if (Link.ID.Instance == 0)
			{
				return;
			}
			// set relevant to false, this will trigger the removal of all children
			SetProperty(ExpressionProperty.Relevant, false, true);

			// see if this instance is not allowed to exist
			if (Link.MaxOccurs == null)
			{
				// no instance may exist, clear the values
				DataUtility.ClearValues(Link);
				// notify change of property
				NotifyValuesChanged(ExpressionProperty.Label);
			}
			else
			{
				///////////////////////////
				// 
				// if at least one instance can exist
				// 
				///////////////////////////
				Link.IsRemoved = true;
				// pop expressions
				if (Link.Expressions.Any())
				{
					foreach (IExpression exp in Link.Expressions)
					{
						// A removed node's expressions stop being evaluated; UnRemove subscribes
						// them again.
						RootEvaluator.UnsubscribeExpression(GetRoot(), this, exp);
					}
				}
				// process non-template children
				if (Link.Children.Any())
				{
					// trigger remove on every non-template child
					foreach (IStructureLive child in Link.Children.Where(q => !q.Template))
					{
						// only remove if child has any subchildren, or contains a value
						if (child.Children.Count() > 0 || child.Values.Any(q => q.Object != null))
						{
							child.Link.SetProperty(ExpressionProperty.Removed, true, true);
						}
					}
				}
				// set template to dirty to make sure it gets trigger
				NotifyTemplate();
			}
		}

		private void UnRemove()
		{
			// Relevance is restored first, which also restores children and updates the parent's
			// count.
			if (!Link.IsRelevant)
			{
				SetProperty(ExpressionProperty.Relevant, true, true);
			}

			// see if this instance is allowed to exist
			if (Link.MaxOccurs != null)
			{
				///////////////////////////
				// 
				// if at least one instance can exist
				// 
				///////////////////////////
				Link.IsRemoved = false;
				// push expressions
				if (Link.Expressions.Any())
				{
					foreach (IExpression exp in Link.Expressions)
					{
						RootEvaluator.SubscribeExpression(GetRoot(), this, exp);
					}
				}
				// process non-template children
				if (Link.Children.Any())
				{
					// trigger unremove on every non-template child
					foreach (IStructureLive child in Link.Children.Where(q => !q.Template))
					{
						// Unlike Remove, every non-template child is restored, whether or not it
						// holds content.
						child.Link.SetProperty(ExpressionProperty.Removed, false, true);
					}
				}
				// set template to dirty to make sure it gets trigger
				NotifyTemplate();
			}
		}

		protected void NotifyValuesChanged(ExpressionProperty prop)
		{
			if (Layout != null)
			{
				foreach (IValueLive val in Link.Values.Select(q => q as IValueLive))
				{
					if (val != null && val.Link != null)
					{
						val.Link.NotifyChange(prop);
					}
				}
			}
		}

		protected void NotifyChange(ExpressionProperty prop)
		{
			if (Layout != null)
			{
				Layout.NotifyChange(prop);
			}
		}

		public bool HasActualValue()
		{
			if (Link == null)
			{
				return false;
			}
			// value that isn't auto or default
			IValueItem val = Link.Values.FirstOrDefault(q => q.ID < 100 && q.ID != 0 && q.Type != ValType.Default);
			val = val ?? Link.Values.FirstOrDefault(q => q.ID < 100 && q.ID != 0);
			if (val == null)
			{
				return false;
			}
			return val.Object != null;
		}

		/// <summary>
		/// Removes all subscribers of this <see cref="IBaseHelper"/> and children.
		/// </summary>
		public override void CleanSubscribers(IRootHelper context)
		{
			if (Link != null)
			{
				foreach (IExpression exp in Link.Expressions)
				{
					RootEvaluator.UnsubscribeExpression(GetRoot(), this, exp);
				}
				foreach (IStructureLive list in Link.Children.Where(q => !q.Static))
				{
					if (list.Link != null)
					{
						list.Link.CleanSubscribers(context);
					}
				}
			}
			base.CleanSubscribers(context);
		}

		/// <summary>
		/// Removes all references from this <see cref="IBaseHelper"/> and children in the context of the <see cref="IRootHelper"/>.
		/// </summary>
		/// <param name="context">The <see cref="IRootHelper"/> that is the current context. This should be the only instance of a root helper within the entire structure and values it depends on.</param>
		public override void Cleanup(IRootHelper context)
		{
			if (Link != null)
			{
				foreach (IStructureLive list in Link.Children.Where(q => !q.Static))
				{
					if (list.Link != null)
					{
						list.Link.Cleanup(context);
					}
				}
				// Value helpers of templates are not cleaned up here; only non-template structures
				// clean up their values.
				if (!Link.Template)
				{
					foreach (IValueLive val in Link.Values)
					{
						val.Link.Cleanup(context);
					}
				}
				Link.CleanUp();
			}
			base.Cleanup(context);
		}

		/// <summary>
		/// Links the <see cref="IStructureItem"/> with the specified item - even unbound items.
		/// </summary>
		/// <param name="source">The helper to link with.</param>
		public override void LinkTo(IBaseHelper source)
		{
			// The comparison link is stored even when there is no Link to descend into.
			LinkedCompare = source;
			if (Link == null) return;
			// A source that is not a structure clears the comparison links of all bound children
			// and values.
			if (!(source is IStructureHelper))
			{
				foreach (IStructureLive str in Link.Children.Where(q => !q.Static && (q as IStructureLive)?.Link != null))
				{
					str.Link.LinkTo(null);
				}
				foreach (IValueLive val in Link.Values.Where(q => (q as IValueLive)?.Link != null))
				{
					val.Link.LinkTo(null);
				}
				return;
			}
			foreach (IStructureLive structure in (source as IStructureHelper).Link.Children.Where(q => !q.Static))
			{
				if (structure != null)
				{
					// Children are paired by identical identifier; source children with no
					// counterpart here are ignored.
					IStructureLive child = FindKeyword(q => IDT.Compare(q.ID, structure.ID)) as IStructureLive;
					if (child != null && child.Link != null)
					{
						child.Link.LinkTo(structure.Link);
					}
				}
			}
			foreach (IValueItem vsrc in (source as IStructureHelper).Link.Values)
			{
				if (vsrc != null)
				{
					IValueLive va = Link.GetVal(vsrc.ID);
					if (va != null && va.Link != null)
					{
						// A source value without a helper links the matching value to null.
						va.Link.LinkTo((vsrc as IValueLive)?.Link);
					}
				}
			}
		}

		#endregion FUNC
	}
}
