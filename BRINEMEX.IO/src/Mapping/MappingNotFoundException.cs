/*
 * MappingNotFoundException reports a lookup for a named mapping action that failed, carrying the
 * key as the message and the original error as the inner exception. It supports binary
 * serialization by writing Key alongside the base exception data.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace BRINEMEX.IO.Mapping
{
    [Serializable]
    public class MappingNotFoundException : Exception
    {
        private MappingNotFoundException() { }
        public MappingNotFoundException(String key) : base(key) { }
        /// <summary>
        /// Used by Mapper.ResolveAction, which passes the missing key and the dictionary's
        /// exception.
        /// </summary>
        public MappingNotFoundException(String key, Exception inner) : base(key, inner) { }
        protected MappingNotFoundException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }

        public String Key { get; set; }
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Key is stored before the base data is written.
            info.AddValue("Key", Key);

            base.GetObjectData(info, context);
        }
    }
}
