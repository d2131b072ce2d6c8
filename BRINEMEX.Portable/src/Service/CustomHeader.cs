/*
 * Serializable header carrying a required web session ID, an optional web user ID, the request
 * language and a context string.
 */
using System;
using System.Runtime.Serialization;

namespace BRINEMEX.Portable.Service
{
    [DataContract]
    public class CustomHeader
    {
        [DataMember]
        public Guid WebSessionID { get; set; }

        [DataMember]
        public Guid? WebUserID { get; set; }

        [DataMember]
        public String RequestLang { get; set; }

        [DataMember]
        public String Context { get; set; }
    }
}
