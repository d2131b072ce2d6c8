namespace BRINEMEX.Infrastructure.Interfaces {

    using System;

    /// <summary>
    /// A message to be displayed to the user
    /// </summary>
    public interface IMessageBase {
        /// <summary>
        /// The timestamp the message was created
        /// </summary>
        /// <value>The get timestamp.</value>
        DateTime TimeStamp { get; }

        /// <summary>
        /// Each message has a severiity of level
        /// no level is an absolute malfunction
        /// Error      = 1
        /// Warning    = 2
        /// Confirm    = 3
        /// Information= 4
        /// Debug      = 5
        /// </summary>
        /// <value>The level.</value>
        byte Level { get; }
    }
}
