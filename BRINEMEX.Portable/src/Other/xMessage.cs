/*
 * Message record exposed through IMessageBase: a timestamp, a byte level, the message text, a
 * description and an appendix.
 */
using System;
using BRINEMEX.Infrastructure.Interfaces;


namespace BRINEMEX.Portable.Other
{
    public class xMessage : IMessageBase
    {
        public DateTime TimeStamp { get; set; }

        public byte Level { get; set; }

        public string Message { get; set; }

        public string Description { get; set; }

        public string Appendix { get; set; }
    }
}
