/*
 * Represents a section as a contiguous run of the dictionary's keyword sequence, given by start
 * index and count, and re-reads that run on each enumeration.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.KLinq
{
  [DebuggerDisplay( "{_DebuggerDisplay,nq}" )]
  internal class KSection : KDictionaryItem, IKeywordDictionarySection
  {
    internal KSection( IKeywordDictionary keywordDictionary, int sectionID, string text, int startIndex, int count ) : base( keywordDictionary )
    {
      SectionID = sectionID;
      Text = text;
      StartIndex = startIndex;
      CountOfKeywords = count;
    }

    public int SectionID { get; private set; }

    public string Text { get; private set; }

    /// <summary>
    /// Hides grouped keywords other than group headers and subgroup branches, so each group appears
    /// once through its header, while every ungrouped keyword appears.
    /// </summary>
    public IEnumerable<IKeywordDefinition> Keywords { get { return AllKeywords.Where( x => x.Group == null || x.IsSubGroupBranch || x.Group.GroupHeader == x ); } }

    /// <summary>
    /// Skip and Take over dictionary order; a count running past the end simply yields fewer
    /// keywords.
    /// </summary>
    public IEnumerable<IKeywordDefinition> AllKeywords { get { return Dictionary.Keywords.Skip( StartIndex ).Take( CountOfKeywords ); } }

    protected int StartIndex { get; private set; }

    protected int CountOfKeywords { get; private set; }

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    protected string _DebuggerDisplay { get { return string.Format( "Section {0} '{1}'", SectionID, Text ); } }
  }
}
