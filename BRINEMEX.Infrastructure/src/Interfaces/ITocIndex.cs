/*
 * ITocIndex is a read view of a toc index entry: its id, per-language labels and tooltips,
 * identifier nodes and linked pages. ITocIndexBuilder has the same shape, plus methods that fill
 * it.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface ITocIndex
    {
        string ID { get; }
        IDictionary<LanguageEnum, string> Labels { get; }
        IDictionary<LanguageEnum, string> Tooltips { get; }
        IEnumerable<IdentifierNode> Identifiers { get; }
        IEnumerable<IPageLink> Pages { get; }
    }
    public interface ITocIndexBuilder
    {
        string ID { get; }
        IdentifierPath AppendValue { set; get; }
        IDictionary<LanguageEnum, string> Labels { get; }
        /// <summary>
        /// AddLabel, AddTooltip and the other Add and Associate methods return a bool that reports
        /// whether the entry was accepted.
        /// </summary>
        bool AddLabel(LanguageEnum type, string str);
        IDictionary<LanguageEnum, string> Tooltips { get; }
        bool AddTooltip(LanguageEnum type, string str);
        IEnumerable<IdentifierNode> Identifiers { get; }
        IEnumerable<IPageLink> Pages { get; }
        bool AssociatePage(IPageLink page, IEnumerable<IdentifierNode> identifiers);
        /// <summary>
        /// AddIdentifierFor and AddPageFor tie an identifier or a page to one ApplicantType.
        /// </summary>
        bool AddIdentifierFor(ApplicantType type, IdentifierNode id);
        void SetIdentifiers(List<IdentifierNode> value);
        bool AddPage(IPageLink page);
        bool AddPageFor(ApplicantType type, IPageLink page);
    }
}
