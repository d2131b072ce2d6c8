/*
 * An expression part that pairs two child parts, Part1 and Part2, with an ExpressionOperator held
 * in Operation. The Get members return the same values through IExpressionEquality without
 * changing them.
 */
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xExpressionEquality : xExpressionPart, IExpressionEquality
    {
        [DataMember]
        public xExpressionPart Part1 { get; set; }
        /// <summary>
        /// An enum value, so it holds the enum's zero member until it is set.
        /// </summary>
        [DataMember]
        public ExpressionOperator Operation { get; set; }
        [DataMember]
        public xExpressionPart Part2 { get; set; }


        [IgnoreDataMember]
        public IExpressionPart GetPart1 { get { return Part1; } }
        [IgnoreDataMember]
        public ExpressionOperator GetOperation { get { return Operation; } }
        [IgnoreDataMember]
        public IExpressionPart GetPart2 { get { return Part2; } }
    }
}
