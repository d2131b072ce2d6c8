/*
 * Serializable reply from a named service, exposed through IServiceResponse. It holds the transmit
 * time, a success flag and the response body as a raw string.
 */
namespace BRINEMEX.Portable.Online
{
    using System;
    using System.Runtime.Serialization;
    using Infrastructure.Interfaces;

    [DataContract]
    public class xServiceResponse : IServiceResponse
    {
        [DataMember]
        public String ServiceName { get; set; }

        [DataMember]
        public DateTime Transmitted { get; set; }

        [DataMember]
        public Boolean Success { get; set; }

        [DataMember]
        public String Response { get; set; }
    }
}
