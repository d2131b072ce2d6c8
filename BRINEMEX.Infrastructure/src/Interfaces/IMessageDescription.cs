using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {
    /// <summary>
    /// A Message that contains a small title and a larger description.
    /// </summary>
    public interface IMessageDescription : IMessageBase {
        /// <summary>
        /// A short title, a longer description and optional extra text.
        /// </summary>
        string Message { get; }

        string Description { get; }

        string Appendix { get; }
    }
}
