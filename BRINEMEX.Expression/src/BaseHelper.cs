using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Expression
{
    /// <summary>
    /// Base object for content helpers.
    /// </summary>
    public class BaseHelper : IBaseHelper
    {
        #region Variables

        /// <summary>
        /// Helpers form a tree through their parent; the root is found by walking up it.
        /// </summary>
        private IBaseHelper parent;
        private IViewHelper layout;
        private readonly List<IExpressionSubscribe> subscribers = new List<IExpressionSubscribe>();

        #endregion

        #region Public

        public virtual HelperType Type
        {
            get
            {
                return HelperType.Base;
            }
        }

        /// <summary>
        /// Parent of this helper.
        /// </summary>
        public IBaseHelper Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        /// <summary>
        /// Every helper has a reference to a layout that subscribes to expression changes.
        /// </summary>
        public IViewHelper Layout
        {
            get
            {
                return this.layout;
            }
            set
            {
                this.layout = value;
            }
        }

        public List<IExpressionSubscribe> Subscribers
        {
            get
            {
                return this.subscribers;
            }
        }

        public IBaseHelper LinkedCompare { get; protected set; }


        /// <summary>
        /// Constructor for the Base helper.
        /// </summary>
        /// <param name="parent">Parent of this helper.</param>
        /// <param name="layout">Layout parent of this helper.  Notifies of changes.</param>
        public BaseHelper(IBaseHelper parent,IViewHelper layout)
        {
            this.parent = parent;
            this.layout = layout;
        }

        /// <summary>
        /// Removing the existing subscription first means a view is never registered twice.
        /// </summary>
        public void SubscribeNotify(IViewHelper view)
        {
            this.UnSubscribeNotify(view);
            // A null expression marks this entry as a plain notification to the view rather than
            // an expression to evaluate.
            this.Subscribers.Add(new ExpressionSubscribe( new NotifyHelper(this,view), null, ExpressionProperty.Value));
        }

        public void UnSubscribeNotify(IViewHelper view)
        {
            // Only notification entries for this view are removed; expression subscribers are
            // kept.
            this.Subscribers.RemoveAll(q => q.Expression == null && q.Helper.Layout == view);
        }

        /// <summary>
        /// Re-evaluates every subscriber. The recurse flag is not used here.
        /// </summary>
        public virtual void TriggerSubscribers(IRootHelper context, bool recurse=false)
        {
            if (this.subscribers.Any())
            {
                // The loop runs over the live list, so anything that adds or removes a subscriber
                // during evaluation will throw.
                foreach (var subscriber in this.subscribers)
                {
                    RootEvaluator.EvaluateExpression(context, subscriber.Helper, subscriber.Expression, true);
                }
            }
        }

        public virtual void TriggerSubscribersProperty(IRootHelper context, ExpressionProperty property)
        {
            // Only subscribers registered for the given property are evaluated.
            var subscribers = this.Subscribers.Where(q => q.Property == property);
            if (subscribers.Any())
            {
                foreach (var subscriber in subscribers)
                {
                    RootEvaluator.EvaluateExpression(context, subscriber.Helper, subscriber.Expression, true);
                }
            }
        }

        /// <summary>
        /// Function is overriden if there is a way to GET properties on the helper.
        /// </summary>
        /// <param name="prop"></param>
        /// <returns>Value pair, with value being one of the existing types from the expression evaluator.</returns>
        public virtual BRINEMEX.Infrastructure.Interfaces.IExpressionValue GetProperty(ExpressionProperty prop)
        {
            return null;
        }

        /// <summary>
        /// Simplified function to GET the value of a value pair.
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        public object GetPropertyValue(ExpressionProperty prop)
        {
            var propped = this.GetProperty(prop);

            // Returns null when the helper exposes no such property.
            return propped?.GetValue;
        }

        /// <summary>
        /// Function is overriden when a SET function exists for the base helper.
        /// </summary>
        /// <param name="prop">The <see cref="ExpressionProperty"/> to SET.</param>
        /// <param name="set">The value to symbolically SET.</param>
        /// <returns></returns>
        public virtual bool SetProperty(ExpressionProperty prop, object set, bool triggered)
        {
            return false;
        }


        public virtual IRootHelper GetRoot()
        {
            // The base walks up to its parent; a helper with no parent returns null.
            return this.Parent?.GetRoot();
        }

        public virtual IEnumerable<IStructureItem> FindKeywords(System.Func<IStructureItem,bool> func)
        {
            return null;
        }

        /// <summary>
        /// Function is overriden when context objects need to unsubscribe from expressions.
        /// </summary>
        /// <param name="context">Context is needed to unsubscribe to expressions.</param>
        public virtual void CleanSubscribers(IRootHelper context)
        {
        }

        /// <summary>
        /// Detaches the parent, the layout and all subscribers, so the helper no longer reacts to
        /// anything.
        /// </summary>
        public virtual void Cleanup(IRootHelper context)
        {
            this.parent = null;
            this.layout = null;
            this.Subscribers.Clear();
        }

        /// <summary>
        /// Function is overriden when it is necessary to link a helper with its corresponding source.
        /// </summary>
        /// <param name="source"></param>
        public virtual void LinkTo(IBaseHelper source)
        {

        }

        #endregion

    }
}
