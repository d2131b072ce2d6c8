/*
 * Wraps an Identifier as a tree node holding the wrapped identifier, its child nodes, target paths
 * and a relevance. It also implements Identifier itself by forwarding Type, GetParts and Instance
 * to the wrapped value, so a node can stand wherever an identifier is expected.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure;

namespace BRINEMEX.Factory.Objects
{
    internal class IdentNode : IdentifierNode, Identifier
    {
        private readonly Identifier id;
        private readonly IEnumerable<IdentifierNode> items;
        private readonly IEnumerable<IdentifierPath> targets;
        private readonly IRelevance relevance;

        /// <summary>
        /// Null items and targets become empty sequences and a null rel becomes EmptyRLC.Instance,
        /// so those getters never return null; id is not checked, and the forwarding properties
        /// dereference it.
        /// </summary>
        public IdentNode(Identifier id, IEnumerable<IdentifierNode> items, IRelevance rel = null, IEnumerable<IdentifierPath> targets = null)
        {
            this.id = id;
            this.items = items ?? Enumerable.Empty<IdentifierNode>();
            this.targets = targets ?? Enumerable.Empty<IdentifierPath>();
            this.relevance = rel ?? EmptyRLC.Instance;
        }

        public Identifier GetID => this.id;

        public IEnumerable<IdentifierNode> GetItems => this.items;

        public IEnumerable<IdentifierPath> GetTargets => this.targets;

        public IdentifierType Type => this.GetID.Type;

        public IEnumerable<IdentifierPart> GetParts => this.GetID.GetParts;

        public short? Instance => this.GetID.Instance;

        public IRelevance GetRelevance => this.relevance;
    }
}
