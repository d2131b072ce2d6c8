using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {
    /// <summary>
    /// Messages associated with calculations
    /// </summary>
    public interface IMessageDump : IMessageBase {
        /// <summary>
        /// Raw calculation output, kept as a single string.
        /// </summary>
        string Dump { get; }
    }
}
