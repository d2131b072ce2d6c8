/*
 * A key–value pair tagged with a ValType, implementing IGlobalValue.
 */
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xGlobalValue: IGlobalValue
    {
        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public object Value { get; set; }
        [DataMember]
        public ValType Type { get; set; }

        /// <summary>
        /// Builds a value in one call; Type defaults to ValType.None, so Create("rate", 5) yields
        /// Key "rate", Value 5 and Type None.
        /// </summary>
        public static xGlobalValue Create(string key, object value, ValType type = ValType.None)
        {
            return new xGlobalValue
            {
                Key = key,
                Value = value,
                Type = type
            };
        }
    }
}
