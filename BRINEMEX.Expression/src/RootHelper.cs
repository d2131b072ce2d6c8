using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Expression
{
    /// <summary>
    /// Root of the live tree of one applicant's plan: the structure helper of a container that holds
    /// the plan's top structures, the toc helper of the toc root, and the owner of the plan's
    /// globals. Expressions that start at the root ("~") are resolved against it.
    /// </summary>
    public class RootHelper : StructureHelper, IRootHelper
    {
        #region CTOR

        /// <summary>
        /// Creates an empty root; LiveSession fills it with AddGlobals, AddStructures and AddItems.
        /// </summary>
        public RootHelper(short app, short plan, bool primary)
            : base(null, StructureFactory.CreateRaw((Identifier)null), null)
        {
            ApplicantID = app;
            PlanID = plan;
            Primary = primary;
            toc = new TocHelper(this, TocFactory.Root());
        }

        #endregion CTOR

        #region VAR

        private readonly TocHelper toc;
        private readonly List<IGlobalLive> globals = new List<IGlobalLive>();

        #endregion VAR

        #region PROP

        public override HelperType Type { get { return HelperType.Root; } }

        /// <summary>
        /// Raised when data anywhere under the root is marked dirty.
        /// </summary>
        public event EventHandler DataChanged;

        public short ApplicantID { get; }

        public short PlanID { get; }

        /// <summary>
        /// Set by the "SET(~.Triggered, true)" subscriptions when a global changes; LiveSession
        /// reads and resets it.
        /// </summary>
        public bool Triggered { get; set; }

        public bool Primary { get; set; }

        public IEnumerable<IGlobalLive> Globals { get { return globals; } }

        public IEnumerable<ITocLive> Toc { get { return toc.Item.Children.OfType<ITocLive>(); } }

        /// <summary>
        /// The plan's top structures.
        /// </summary>
        public IEnumerable<IStructureItem> Structures { get { return Link.Children; } }

        /// <summary>
        /// The toc root; its children are the top pages.
        /// </summary>
        public ITocLive Item { get { return toc.Item; } }

        #endregion PROP

        #region FUNC

        public void AddGlobals(IEnumerable<IGlobalLive> items)
        {
            globals.AddRange(items);
        }

        public void AddStructures(IEnumerable<IStructureItem> items)
        {
            foreach (var item in items)
            {
                Link.AddChild(item);
            }
        }

        /// <summary>
        /// The toc is built whole (at start and by LiveSession.Regenerate), so the items replace
        /// the pages there were; the old pages' helpers are cleaned up.
        /// </summary>
        public void AddItems(IEnumerable<ITocLive> items)
        {
            foreach (var old in Toc.ToList())
            {
                old.Link?.Cleanup(this);
                toc.Item.RemoveChild(old.ID);
            }
            foreach (var item in items)
            {
                toc.Item.AddChild(item);
            }
        }

        public IGlobalLive GetGlobal(string key)
        {
            return globals.FirstOrDefault(q => q.Key == key);
        }

        /// <summary>
        /// Follows the path from the top pages down; null when a step is not found.
        /// </summary>
        public ITocItem GetTocItem(IdentifierPath path)
        {
            ITocHelper current = this;
            ITocItem found = null;
            foreach (var id in path.GetPath)
            {
                found = current?.FindItem(q => IDT.Compare(q.ID, id));
                if (found == null) return null;
                current = (found as ITocLive)?.Link;
            }
            return found;
        }

        /// <summary>
        /// Follows the path from the top structures down; null when a step is not found.
        /// </summary>
        public IStructureLive GetStructureItem(IdentifierPath path)
        {
            IStructureHelper current = this;
            IStructureLive found = null;
            foreach (var id in path.GetPath)
            {
                found = current?.FindKeyword(q => IDT.Compare(q.ID, id)) as IStructureLive;
                if (found == null) return null;
                current = found.Link;
            }
            return found;
        }

        /// <summary>
        /// The helper that holds the data of the page at the path: inside a form set that is the
        /// set's first structure with children (as LiveSession.AddPage finds it), else the root.
        /// </summary>
        public IStructureHelper LoadPageData(IdentifierPath tocPath)
        {
            IStructureHelper data = this;
            ITocHelper current = this;
            foreach (var id in tocPath.GetPath)
            {
                var page = current?.FindItem(q => IDT.Compare(q.ID, id)) as ITocLive;
                if (page?.Link == null) break;
                current = page.Link;
                if (page.Type == TocType.FormSet)
                {
                    data = (current.Structures.FirstOrDefault(q => q.Children.Any()) as IStructureLive)?.Link ?? data;
                }
            }
            return data;
        }

        /// <summary>
        /// Children report changes up the parent chain through IStructureHelper.SetDirty.
        /// </summary>
        void IStructureHelper.SetDirty()
        {
            SetDirty();
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public override IExpressionValue GetProperty(ExpressionProperty prop)
        {
            if (prop == ExpressionProperty.Triggered)
            {
                return ExpressionFactory.CreateValue(ValType.Boolean, Triggered);
            }
            return base.GetProperty(prop);
        }

        public override bool SetProperty(ExpressionProperty prop, object setter, bool triggered)
        {
            if (prop == ExpressionProperty.Triggered)
            {
                Triggered = Conversion.ConvertToBoolean(setter);
                return true;
            }
            return base.SetProperty(prop, setter, triggered);
        }

        public override IRootHelper GetRoot()
        {
            return this;
        }

        public override void Cleanup(IRootHelper context)
        {
            toc.Cleanup(context);
            foreach (var global in globals)
            {
                global.Link?.Cleanup(context);
            }
            globals.Clear();
            base.Cleanup(context);
        }

        #endregion FUNC

        #region ITocHelper

        public ITocItem FindItem(Func<ITocItem, bool> func)
        {
            return toc.FindItem(func);
        }

        public IEnumerable<ITocItem> FindItems(Func<ITocItem, bool> func)
        {
            return toc.FindItems(func);
        }

        /// <summary>
        /// A new top page belongs to the root, like the pages bound by RootEvaluator.BindItems.
        /// </summary>
        public ITocLive DuplicateChild(ITocItem item, Identifier id)
        {
            var copy = toc.DuplicateChild(item, id);
            copy.Link.Parent = this;
            return copy;
        }

        public void AddReference(IStructureLive item)
        {
            toc.AddReference(item);
        }

        public void ClearReferences()
        {
            toc.ClearReferences();
        }

        /// <summary>
        /// The root adds nothing to a toc path.
        /// </summary>
        public IdentifierPath GetTocPath()
        {
            return null;
        }

        /// <summary>
        /// No set above the top pages.
        /// </summary>
        public ITocHelper GetTocSet()
        {
            return null;
        }

        short? ITocHelper.InstancesOf(Identifier id)
        {
            return toc.InstancesOf(id);
        }

        short? ITocHelper.GetNextInstance(Identifier id)
        {
            return toc.GetNextInstance(id);
        }

        #endregion ITocHelper
    }
}
