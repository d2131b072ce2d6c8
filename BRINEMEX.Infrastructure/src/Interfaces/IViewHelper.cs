using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    /// <summary>
    /// These are the methods a view needs to expose and maintain that the scripting engine needs to interact with it
    /// </summary>
    public interface IViewHelper
    {
        /// <summary>
        /// Each expression property can be read, set and signalled separately; the bool from
        /// SetProperty reports whether the value was accepted.
        /// </summary>
        void NotifyChange(ExpressionProperty prop);
        IExpressionValue GetProperty(ExpressionProperty prop);
        bool SetProperty(ExpressionProperty prop, object setter);
    }
}
