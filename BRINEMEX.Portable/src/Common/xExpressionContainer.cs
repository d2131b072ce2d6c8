/*
 * An expression part holding an ordered list of child parts; GetParts returns that same list, or
 * null if Parts was never set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xExpressionContainer : xExpressionPart, IExpressionContainer
    {
        [DataMember]
        public List<xExpressionPart> Parts { get; set; }


        [IgnoreDataMember]
        public IEnumerable<IExpressionPart> GetParts { get { return Parts; } }
    }
}
