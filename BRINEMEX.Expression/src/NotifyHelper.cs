using System;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Expression
{
    /// <summary>
    /// The Notify Helper is a simple Helper that points to a Layout ViewHelper.
    /// </summary>
    public class NotifyHelper : BaseHelper, INotifyHelper
    {

        #region Public

        /// <summary>
        /// Carries no state of its own; it exists only so a view can sit in the subscriber list as
        /// a helper, with its layout set to that view.
        /// </summary>
        public override HelperType Type
        {
            get { return HelperType.Notify; }
        }

        public NotifyHelper(IBaseHelper parent, IViewHelper layout) : base(parent,layout)
        {
           
        }
        
        public override void Cleanup(IRootHelper context)
        {
            base.Cleanup(context);
        }

        #endregion
    }
}
