/*
 * A subgroup shares its parent group's GroupID and is told apart by its branch keyword, fetched
 * from the dictionary on demand. Equality against another KSubGroup compares hashes built from
 * group id and branch id, while equality against any IGroupDefinition compares GroupID alone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.KLinq
{
  [DebuggerDisplay( "{_DebuggerDisplay,nq}" )]
  public class KSubGroup : KGroup, ISubGroupDefinition, IEquatable<KSubGroup>, IEquatable<IGroupDefinition>
  {
    private readonly int _BranchKeywordId;

    internal KSubGroup( IKeywordDictionary dictionary, IGroupDefinition group, int branchKeywordId ) : base( dictionary, group.GroupID )
    {
      // Branch ids of zero or less throw, with the id as the message.
      if ( branchKeywordId <= 0 )
        throw new ArgumentException( branchKeywordId.ToString() );

      _BranchKeywordId = branchKeywordId;
    }

    internal static KSubGroup Create( IKeywordDictionary dictionary, IGroupDefinition group, int branchKeywordId )
    {
      if ( group == null )
        throw new ArgumentNullException( "group" );

      return new KSubGroup( dictionary, group, branchKeywordId );
    }

    public IKeywordDefinition BranchKeyword { get { return Dictionary.GetKeyword( _BranchKeywordId ); } }

    public override char GroupType { get { return 'S'; } }

    /// <summary>
    /// x.Group is an IGroupDefinition, so this calls the GroupID-only Equals: every keyword whose
    /// group has the same GroupID is included, whatever its branch.
    /// </summary>
    public override IEnumerable<IKeywordDefinition> Keywords { get { return Dictionary.Keywords.Where( x => Equals( x.Group ) ); } }

    public override IEnumerable<IKeywordDictionaryItem> Items { get { return this.Keywords; } }
 
    /// <summary>
    /// Two subgroups are equal when their string-based hashes match.
    /// </summary>
    public bool Equals( KSubGroup other )
    {
      return other != null && other.GetHashCode() == GetHashCode();
    }

    public bool Equals( IGroupDefinition other )
    {
      return other != null && other.GroupID == GroupID;
    }

    public override bool Equals( object obj )
    {
      return Equals( obj as KSubGroup );
    }

    /// <summary>
    /// Builds a string such as "B7..K120" from the group id and branch keyword id and hashes it;
    /// each call looks the branch keyword up in the dictionary again.
    /// </summary>
    public override int GetHashCode()
    {
      return string.Format( "B{0}..K{1}", GroupID, BranchKeyword.KeywordID ).GetHashCode();
    }

    private string _DebuggerDisplay { get { return string.Format( "B{0}", GroupID ); } }
  }
}
