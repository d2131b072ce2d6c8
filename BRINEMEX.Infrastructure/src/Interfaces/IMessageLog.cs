/*
 * Pairs an ActionsEnum action with a MessageDataType.
 */
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    public interface IMessageLog {
        ActionsEnum Action { get; }
        MessageDataType Type { get; }
    }
}
