/*
 * An expression part with three child parts named Predicate, Then and Else, each of which may be
 * any xExpressionPart subclass, so blocks can nest; the Get members return the same objects
 * through IExpressionBlock.
 */
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xExpressionBlock : xExpressionPart, IExpressionBlock
    {
        [DataMember]
        public xExpressionPart Predicate { get; set; }
        [DataMember]
        public xExpressionPart Then { get; set; }
        [DataMember]
        public xExpressionPart Else { get; set; }


        [IgnoreDataMember]
        public IExpressionPart GetPredicate { get { return Predicate; } }
        [IgnoreDataMember]
        public IExpressionPart GetThen { get { return Then; } }
        [IgnoreDataMember]
        public IExpressionPart GetElse { get { return Else; } }
    }
}
