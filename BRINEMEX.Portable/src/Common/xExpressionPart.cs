/*
 * Abstract base of the eight expression part classes. Its Type tag records the kind of part, and
 * GetString produces text by passing the part to ExpressionPort.
 */
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    /// <summary>
    /// Each subclass is listed as a known type so a data contract serializer can read it wherever a
    /// member is declared as xExpressionPart, such as xExpressionBlock.Then.
    /// </summary>
    [DataContract]
    [KnownType(typeof(xExpressionBlock))]
    [KnownType(typeof(xExpressionContainer))]
    [KnownType(typeof(xExpressionEquality))]
    [KnownType(typeof(xExpressionFunction))]
    [KnownType(typeof(xExpressionMethod))]
    [KnownType(typeof(xExpressionObject))]
    [KnownType(typeof(xExpressionPredicate))]
    [KnownType(typeof(xExpressionValue))]
    public abstract class xExpressionPart : IExpressionPart
    {
        [DataMember]
        public ExpressionPartType Type { get; set; }


        #region IExpressionPart implementation

        [IgnoreDataMember]
        public ExpressionPartType GetType { get { return Type; } }

        public string GetString()
        {
            return ExpressionPort.GetString(this);
        }

        #endregion
    }
}
