using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.Interfaces {
    /// <summary>
    /// The variable helper holds the computed debounced version of each GlobalLive object
    /// They are only evaluated once, because the R value is locked
    /// To it once the values are shared
    /// </summary>
    public interface IGlobalHelper : IBaseHelper {
        /// <summary>
        /// The global live value this helper evaluates; IGlobalLive.Link points back to this
        /// helper.
        /// </summary>
        IGlobalLive Link { get; }

        /// <summary>
        /// Setting a value needs the root context so that subscribers can be triggered.
        /// </summary>
        bool SetValue(object value, IRootHelper context);

        IExpressionValue GetValue();
    }
}
