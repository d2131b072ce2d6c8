/*
 * ITocItem is the read-only toc node, with its type, identifier, children, expressions, template
 * flag, index and occurrence limit. ITocLive redeclares these members and makes Index and
 * MaxOccurs settable. It adds page, value, relevance, visibility, enabled, label and tooltip
 * state, a helper link, and child edits.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface ITocItem
    {
        Identifier ID { get; }
        TocType Type { get; }
        IEnumerable<ITocItem> Children { get; }
        IEnumerable<IExpression> Expressions { get; }
        bool Template { get; }
        short Index { get; }
        short? MaxOccurs { get; }
    }
    public interface ITocLive : ITocItem
    {
        new TocType Type { get; }
        new Identifier ID { get; }
        new IEnumerable<ITocItem> Children { get; }
        new IEnumerable<IExpression> Expressions { get; }
        new bool Template { get; }
        new short Index { get; set; }
        new short? MaxOccurs { get; set; }
        string Page { get; set; }
        string Value { get; set; }
        bool IsRelevant { get; set; }
        bool IsVisible { get; set; }
        bool IsEnabled { get; set; } //dynamic
        string Label { get; set; } //dynamic
        string Tooltip { get; set; } //dynamic
        ITocHelper Link { get; set; } //helper
        void AddChild(ITocItem item);
        /// <summary>
        /// Children are removed by Identifier, whereas AddChild takes a whole ITocItem.
        /// </summary>
        void RemoveChild(Identifier id);
        void CleanUp();
    }
}
