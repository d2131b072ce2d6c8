/*
 * An expression part that holds a list of child parts and a separate list of ExpressionDelimiter
 * values; the Get members return both lists themselves through IExpressionPredicate.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xExpressionPredicate : xExpressionPart, IExpressionPredicate
    {
        [DataMember]
        public List<xExpressionPart> Parts { get; set; }
        [DataMember]
        public List<ExpressionDelimiter> Delimiters { get; set; }


        [IgnoreDataMember]
        public IEnumerable<IExpressionPart> GetParts { get { return Parts; } }
        [IgnoreDataMember]
        public IEnumerable<ExpressionDelimiter> GetDelimiters { get { return Delimiters; } }
    }
}
