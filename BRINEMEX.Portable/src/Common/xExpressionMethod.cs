/*
 * An expression part that names an ExpressionMethods value and holds an ordered list of parameter
 * parts, laid out like xExpressionFunction; GetParameters returns the same list instance, or null
 * if it is unset.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xExpressionMethod : xExpressionPart, IExpressionMethod
    {
        [DataMember]
        public ExpressionMethods Method { get; set; }
        [DataMember]
        public List<xExpressionPart> Parameters { get; set; }


        [IgnoreDataMember]
        public ExpressionMethods GetMethod { get { return Method; } }
        [IgnoreDataMember]
        public IEnumerable<IExpressionPart> GetParameters { get { return Parameters; } }
    }
}
