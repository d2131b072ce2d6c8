using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// An Action that can be peformed by the Client
    /// </summary>
    public interface IMessageAction : IMessageBase {
        /// <summary>
        /// The action the client should perform, and how the message is shown.
        /// </summary>
        ActionsEnum Action { get; }
        MessageViewType View { get; }
    }
}
