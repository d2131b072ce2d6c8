using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueHelper : IBaseHelper
    {
        /// <summary>
        /// Typed as the live value so scripts can reach it without casting.
        /// </summary>
        new IValueLive Link { get; } //to increase visibility but not allow casting
        object Value { get; set; }
        /// <summary>
        /// Reports a change to one expression property so dependents can react.
        /// </summary>
        void NotifyChange(ExpressionProperty property);
    }
}
