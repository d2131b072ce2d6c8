/*
 * Holds a helper, an optional expression and the property it is tied to. BaseHelper keeps lists of
 * these and, when triggered, re-evaluates each entry's expression against its helper, filtering by
 * property for property-specific triggers.
 */
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Expression
{
    /// <summary>
    /// A subscriber of either an Expression or Property value from a helper.
    /// </summary>
    public class ExpressionSubscribe : IExpressionSubscribe
    {
        #region Variables

        private ExpressionProperty property;
        private IBaseHelper helper;
        private IExpression expression;

        /// <summary>
        /// Expression may be null; BaseHelper.UnSubscribeNotify removes entries by that null and by
        /// the helper's layout.
        /// </summary>
        public ExpressionSubscribe(IBaseHelper helper, IExpression expression, ExpressionProperty property)
        {
            this.helper = helper;
            this.expression = expression;
            this.property = property;
        }

        public ExpressionProperty Property
        {
            get
            {
                return this.property;
            }
        }

        public IBaseHelper Helper
        {
            get
            {
                return this.helper;
            }
        }

        public IExpression Expression
        {
            get
            {
                return this.expression;
            }
        }

        #endregion
    }
}
