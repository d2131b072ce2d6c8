/*
 * Identifier pieces shared by the toc and structure trees. An Identifier has a type, parts and an
 * optional instance. IdentifierNode adds child nodes, target paths and relevance. IdentifierPart
 * is a typed key with a value, and IdentifierPath is a start point followed by a sequence of
 * identifiers.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface Identifier
    {
        IdentifierType Type { get; }
        IEnumerable<IdentifierPart> GetParts { get; }
        short? Instance { get; }
    }
    public interface IdentifierNode : Identifier
    {
        new Identifier GetID { get; }
        IEnumerable<IdentifierNode> GetItems { get; }
        IEnumerable<IdentifierPath> GetTargets { get; }
        IRelevance GetRelevance { get; }
    }
    public interface IdentifierPart
    {
        PartType Type { get; }
        PartKey Key { get; }
        object Val { get; }
    }
    public interface IdentifierPath
    {
        ExpressionStart Start { get; }
        IEnumerable<Identifier> GetPath { get; }
    }
}
