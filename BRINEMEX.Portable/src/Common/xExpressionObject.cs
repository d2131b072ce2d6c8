/*
 * An expression part that refers to an object through an identifier path, tagged by ObjectType. It
 * also carries an optional input identifier, an ExpressionProperty and a filter identifier.
 */
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    public class xExpressionObject : xExpressionPart, IExpressionObject
    {
        [DataMember]
        public ExpressionObjectType ObjectType { get; set; }
        [DataMember]
        public xIdentifierPath Path { get; set; }
        [DataMember]
        public xIdentifier Input { get; set; }
        [DataMember]
        public ExpressionProperty Property { get; set; }
        [DataMember]
        public xIdentifier Filter { get; set; }


        /// <summary>
        /// These return the concretely typed fields as the IdentifierPath and Identifier
        /// interfaces, so callers can work with the interfaces instead of the x-classes.
        /// </summary>
        [IgnoreDataMember]
        public ExpressionObjectType GetObjectType { get { return ObjectType; } }
        [IgnoreDataMember]
        public IdentifierPath GetPath { get { return Path; } }
        [IgnoreDataMember]
        public Identifier GetInput { get { return Input; } }
        [IgnoreDataMember]
        public ExpressionProperty GetProperty { get { return Property; } }
        [IgnoreDataMember]
        public Identifier GetFilter { get { return Filter; } }
    }
}
