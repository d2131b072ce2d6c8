/*
 * An expression part that names an ExpressionFunctions value and holds its parameter parts in
 * order; GetParameters returns the Parameters list itself, so changes to the list show through the
 * interface.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xExpressionFunction : xExpressionPart, IExpressionFunction
    {
        [DataMember]
        public ExpressionFunctions Function { get; set; }
        [DataMember]
        public List<xExpressionPart> Parameters { get; set; }


        [IgnoreDataMember]
        public ExpressionFunctions GetFunction { get { return Function; } }
        [IgnoreDataMember]
        public IEnumerable<IExpressionPart> GetParameters { get { return Parameters; } }
    }
}
