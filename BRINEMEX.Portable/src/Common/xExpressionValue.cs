/*
 * An expression part holding a literal as an untyped Value, together with a ValType tag; the Get
 * members return both without change.
 */
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xExpressionValue : xExpressionPart, IExpressionValue
    {
        [DataMember]
        public ValType ValueType { get; set; }
        [DataMember]
        public object Value { get; set; }


        [IgnoreDataMember]
        public ValType GetValueType { get { return ValueType; } }
        [IgnoreDataMember]
        public object GetValue { get { return Value; } }
    }
}
