/*
 * A tree node that is also an Identifier. It wraps an xIdentifier in ID, holds child nodes, target
 * paths and relevance entries, and answers the Identifier members by reading through ID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Common
{
    [DataContract]
    [Serializable]
    public class xIdentifierNode : IdentifierNode, Identifier
    {
        [DataMember]
        public xIdentifier ID { get; set; } 
        /// <summary>
        /// The children are nodes of the same type, so the tree can nest to any depth.
        /// </summary>
        [DataMember]
        public List<xIdentifierNode> Items { get; set; }

        [DataMember]
        public List<xIdentifierPath> Targets { get; set; }
        [DataMember]
        public List<xRelevance> Relevance { get; set; }


        [IgnoreDataMember]
        public Identifier GetID { get { return ID; } }
        [IgnoreDataMember]
        public IEnumerable<IdentifierNode> GetItems { get { return Items; } }

        [IgnoreDataMember]
        public IEnumerable<IdentifierPath> GetTargets { get { return Targets; } }
        [IgnoreDataMember]
        public IRelevance GetRelevance { get { return null; } }
        /// <summary>
        /// These three read from ID, so ID must be set first; otherwise reading them throws a
        /// NullReferenceException.
        /// </summary>
        [IgnoreDataMember]
        public IdentifierType Type { get { return ID.Type; } }
        [IgnoreDataMember]
        public IEnumerable<IdentifierPart> GetParts { get { return ID.GetParts; } }
        [IgnoreDataMember]
        public short? Instance { get { return ID.Instance; } }
    }
}
