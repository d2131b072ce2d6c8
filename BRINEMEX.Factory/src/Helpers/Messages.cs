namespace BRINEMEX.Factory.Helpers
{
    using System;
    using BRINEMEX.Infrastructure.Enums;
	using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>
    /// This presents a base class for all <see cref="MessageLog/Action/Description"/>.
    /// </summary>
    public abstract class MessageBase : IMessageBase
    {
        /// <summary>
        /// The internal constructor keeps message creation inside this assembly, through the
        /// factory.
        /// </summary>
        internal MessageBase()
        {
        }

        /// <summary>
        /// Set by every factory method from its stamp argument.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Defaults to 1 when built through the factory.
        /// </summary>
        public Byte Level { get; set; }
    }

    public class MessageLog : MessageBase, IMessageLog
    {
        internal MessageLog()
        {
        }

        public ActionsEnum Action { get; set; }

        public MessageDataType Type { get; set; }
    }

    /// <summary>
    /// A message implementation to make it easier to convert this to other platforms.
    /// </summary>
    public class MessageAction : MessageBase, IMessageAction
    {
        internal MessageAction()
        {
        }

        public ActionsEnum Action { get; set; }

        public MessageViewType View { get; set; }
    }

    public class MessageDescription : MessageBase, IMessageDescription
    {
        internal MessageDescription()
        {
        }

		public String Message { get; set; }

		public String Description { get; set; }

		public String Appendix { get; set; }
	}

    /// <summary>
    /// A message implementation to make it easier to convert this to other platforms.
    /// </summary>
    public class MessageDump : MessageBase, IMessageDump
    {
        internal MessageDump()
        {
        }

        public String Dump { get; set; }
    }
}
