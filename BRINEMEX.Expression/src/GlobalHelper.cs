/*
 * Wraps a live global so expressions can read it as a typed value and be re-evaluated when it
 * changes. The constructor links the global back to this helper. SetValue stores a string form and
 * triggers Value subscribers only on change. GetValue converts the stored string by the global's
 * type, and Cleanup unsubscribes the global's expression before releasing the base state.
 */
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Expression
{
    public class GlobalHelper : BaseHelper, IGlobalHelper
    {
        #region Variables

        private readonly IGlobalLive link;

        #endregion

        #region Public

        public override HelperType Type
        {
            get { return HelperType.Global; }
        }

        /// <summary>
        /// The root is passed as parent with no layout, so GetRoot resolves through the root.
        /// </summary>
        public GlobalHelper(IRootHelper root, IGlobalLive input) : base(root, null)
        {
            this.link = input;
            input.Link = this;
        }

        public IGlobalLive Link
        {
            get
            {
                return this.link;
            }
        }

        public bool SetValue(object value, IRootHelper context)
        {
            // Values are kept as strings via ToString; setting 5 when Val is already "5" returns
            // true without triggering any subscriber.
            string init = value == null ? null : value.ToString();
            if(this.Link.Val == init)
                return true;

            this.Link.Val = init;
            // When no context is given, the root found through the parent is used.
            this.TriggerSubscribersProperty(context??this.GetRoot(),  ExpressionProperty.Value);

            return true;
        }

        /// <summary>
        /// The stored string is converted to match the global's type; any type not listed throws.
        /// </summary>
        public IExpressionValue GetValue()
        {
            switch(this.Link.Type)
            {
                case ValType.Boolean:
                    return ExpressionFactory.CreateValue(Link.Type,  Conversion.ConvertToBooleanNull(this.Link.Val));
                case ValType.Date:
                    return ExpressionFactory.CreateValue(Link.Type,  Conversion.ConvertToDateNull(this.Link.Val));
                case ValType.Decimal:
                    return ExpressionFactory.CreateValue(Link.Type,  Conversion.ConvertToDecimal(this.Link.Val));
                case ValType.Float:
                    return ExpressionFactory.CreateValue(Link.Type,  Conversion.ConvertToFloat(this.Link.Val));
                case ValType.Integer:
                    return ExpressionFactory.CreateValue(Link.Type,  Conversion.ConvertToInteger(this.Link.Val));
                case ValType.SmallInt:
                    return ExpressionFactory.CreateValue(Link.Type,  Conversion.ConvertToUShort(this.Link.Val));
                case ValType.String:
                    return ExpressionFactory.CreateValue(Link.Type, this.Link.Val);
                default:
                    throw new System.Exception("Unkwon value type.");
            }
        }

        public override void Cleanup(IRootHelper context)
        {
            // Runs before base.Cleanup, which clears the parent and subscribers.
            RootEvaluator.UnsubscribeExpression(context,this,link.Expression);
            this.link.CleanUp();
            base.Cleanup(context);
        }

        public override void LinkTo(IBaseHelper source)
        {
            // Only records the source as LinkedCompare.
            this.LinkedCompare = source;
        }



        #endregion
    }
}
