/*
 * Names an expression and holds the root of its part tree, along with a Subscribe flag; GetPart
 * hands back that same root typed as IExpressionPart.
 */
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xExpression : IExpression
    {
        [DataMember]
        public string ID { get; set; }
        [DataMember]
        public xExpressionPart Part { get; set; }
        [DataMember]
        public bool Subscribe { get; set; }


        [IgnoreDataMember]
        public IExpressionPart GetPart { get { return Part; } }
    }
}
