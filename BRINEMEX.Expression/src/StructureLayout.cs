using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Expression
{
    /// <summary>
    /// Represents a layout
    /// </summary>
    public class StructureLayout : StructureHelper
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent of the layout</param>
        /// <param name="layout">View helper of the layout</param>
        public StructureLayout(IStructureHelper parent, IViewHelper layout) : base(parent, parent.Link, null, null)
        {
            // A layout has no item of its own; the base gets the parent's link and no item, so
            // keyword and count queries below are answered by the parent.
            this.Layout = layout;
        }

        /// <summary>
        /// Set clean
        /// </summary>
        public override void SetClean()
        {
            (this.Parent as IStructureHelper).SetClean();
        }

        /// <summary>
        /// Instances of keyword, returns count of a keyword within an element
        /// </summary>
        /// <param name="id">Keyword identifier</param>
        /// <returns></returns>
        public override short? InstancesOf(Identifier id)
        {
            // Counting is delegated so that instances are counted against the enclosing element,
            // not the layout.
            return (this.Parent as IStructureHelper).InstancesOf(id);
        }

        /// <summary>
        /// Get next instance number for keyword within element
        /// </summary>
        /// <param name="id">Keyword identifier</param>
        /// <returns></returns>
        public override short? GetNextInstance(Identifier id)
        {
            // Instance numbers come from the parent, which keeps numbering shared with siblings
            // outside this layout.
            return (this.Parent as IStructureHelper).GetNextInstance(id);
        }

        /// <summary>
        /// Finds the condition on keyword within layout
        /// </summary>
        /// <param name="func">Function to compare to</param>
        /// <returns></returns>
        public override IStructureItem FindKeyword(System.Func<IStructureItem, bool> func)
        {
            return (this.Parent as IStructureHelper).FindKeyword(func);
        }

        /// <summary>
        /// Finds all keywords 
        /// </summary>
        /// <param name="func">Function to compare with</param>
        /// <returns></returns>
        public override System.Collections.Generic.IEnumerable<IStructureItem> FindKeywords(System.Func<IStructureItem, bool> func)
        {
            return (this.Parent as IStructureHelper).FindKeywords(func);
        }

        /// <summary>
        /// Gets the value of a property.
        /// </summary>
        /// <param name="prop">Property identifier.</param>
        /// <returns></returns>
        public override IExpressionValue GetProperty(ExpressionProperty prop)
        {
            // Without a view helper the layout has no properties, so reads yield null rather than
            // failing.
            if (Layout == null) { return null; }
            return Layout.GetProperty(prop);
        }

        /// <summary>
        /// Sets the value of a property.
        /// </summary>
        /// <param name="prop">Property identifier.</param>
        /// <param name="setter">Setter.</param>
        /// <param name="triggered"></param>
        public override bool SetProperty(ExpressionProperty prop, object setter, bool triggered)
        {
            if (Layout == null) { return false; }
            // The change is announced only when the view helper accepted it; a rejected set leaves
            // the view untouched and returns false.
            bool result = Layout.SetProperty(prop, setter);
            if (result)
            {
                Layout.NotifyChange(prop);
            }
            return result;
        }
    }
}
