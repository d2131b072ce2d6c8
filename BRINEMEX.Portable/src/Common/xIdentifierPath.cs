/*
 * A path of identifiers taken in list order from an ExpressionStart; GetPath returns the same list
 * typed as an IEnumerable of Identifier.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xIdentifierPath : IdentifierPath
    {
        [DataMember]
        public ExpressionStart Start { get; set; }
        [DataMember]
        public List<xIdentifier> Path { get; set; }


        [IgnoreDataMember]
        public IEnumerable<Identifier> GetPath { get { return Path; } }
    }
}
