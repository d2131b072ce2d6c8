/*
 * Builds the message kinds from plain parameters, each stamped with the given time and a level
 * that defaults to 1. Every method returns its object as IMessageBase, so callers cast to the
 * specific message type to read its other fields.
 */
using System;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Helpers
{
    public static class MessageFactory
    {
        public static IMessageBase LogFromParams(ActionsEnum action, MessageDataType type, DateTime stamp, byte level = 1)
        {
            return new MessageLog()
            {
                Action = action,
                Type = type,
                TimeStamp = stamp,
                Level = level
            };
        }

        public static IMessageBase ActionFromParams(ActionsEnum action, MessageViewType view, string message, string description, string apendix, DateTime stamp, byte level = 1)
        {
            return new MessageAction()
            {
                Action = action,
                View = view,
                TimeStamp = stamp,
                Level = level
            };
        }


        /// <summary>
        /// The three text fields are stored as given, null or empty strings included.
        /// </summary>
        public static IMessageBase DescriptionFromParams(string message, string description, string apendix, DateTime stamp, byte level = 1)
        {
            return new MessageDescription()
            {
                Message = message,
                Description = description,
                Appendix = apendix,
                TimeStamp = stamp,
                Level = level
            };
        }
    }
}
