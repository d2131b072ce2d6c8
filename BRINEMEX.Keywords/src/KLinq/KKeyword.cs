/*
 * Builds keyword definitions from raw dictionary records by unpacking bit fields into group, rule,
 * type, persistence and flag properties, and resolves group and subgroup links lazily through the
 * owning dictionary. Keyword identity is the numeric id alone: equality and hashing use only
 * KeywordID. Limits are assigned after construction and kept only for keywords with a numeric
 * field. A second class maps jurisdiction codes to TaxJurisdiction values and back, choosing one
 * of two byte tables by the context's tax mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.KLinq.Internals;

namespace BRINEMEX.Keywords.KLinq
{
  [DebuggerDisplay( "{_DebuggerDisplay,nq}" )]
  public class KKeyword : KDictionaryItem, IKeywordDefinition, IKeywordDictionaryItem, IEquatable<KKeyword>, IKeywordHelpDefinition
  {
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private int? _MaxOccurs;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private IGroupDefinition _Group;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private readonly short _GroupId;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private ISubGroupDefinition _SubGroup;

    /// <summary>
    /// Null means no rule; the setter never stores zero.
    /// </summary>
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private ushort? _Rule;

    private int _JurMask;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private decimal? _LowLimit;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private decimal? _HighLimit;

    /// <summary>
    /// Unpacks the packed fields of a raw record. Example: D1TypenFlags 0x0345 gives Rule 5 from
    /// the low six bits, persistence 1 from bits 6-7 and type 3 from bits 8-12; D2TypenFlags gives
    /// the second type from its low five bits and flags from bits 5, 8 and 9.
    /// </summary>
    internal KKeyword( KDictionary dictionary, KWDICT_raw rawKw, string name ) : base( dictionary )
    {
      // A zero id or a blank name throws.
      if ( rawKw.data_id == 0 || string.IsNullOrWhiteSpace( name ) )
        throw new ArgumentException();

      KeywordID = rawKw.data_id;
      _GroupId = rawKw.group;

      // When the group field is zero, the group id comes from the bits above the low six of the
      // compulsory field: 0x0141 gives group 5.
      if ( _GroupId == 0 )
        _GroupId = ( short ) ( rawKw.nCompulsorynSparegroup >> 6 );

      // Only a low two-bit value of exactly 1 marks the keyword compulsory; 0x0141 gives 1, while
      // 2 or 3 would not.
      IsCompulsory = ( rawKw.nCompulsorynSparegroup & 3 ) == 1;

      Rule = ( ushort ) ( rawKw.D1TypenFlags & 0x3F );
      ushort persistence = ( ushort ) ( ( rawKw.D1TypenFlags & 0xC0 ) >> 6 );
      ushort typeField1 = ( ushort ) ( ( rawKw.D1TypenFlags & 0x1F00 ) >> 8 );
      ushort typeField2 = ( ushort ) ( ( rawKw.D2TypenFlags & 0x1F ) );

      IsRepeatableInGroup = ( ( rawKw.D2TypenFlags & 0x20 ) >> 5 ) == 1;
      IsNoneTax = ( ( rawKw.D2TypenFlags & 0x0100 ) >> 8 ) == 1;
      IsSubGroupBranch = ( ( rawKw.D2TypenFlags & 0x0200 ) >> 9 ) == 1;

      // An undefined type code leaves TypeField1 at the enum's default value.
      if ( Enum.IsDefined( typeof( KeywordDataType ), ( int ) typeField1 ) )
        TypeField1 = ( KeywordDataType ) typeField1;

      // Zero means no second field, so TypeField2 stays null.
      if ( typeField2 > 0 && Enum.IsDefined( typeof( KeywordDataType ), ( int ) typeField2 ) )
        TypeField2 = ( KeywordDataType ) typeField2;

      // Codes not defined in the enum are stored as -1 rather than rejected.
      if ( Enum.IsDefined( typeof( KeywordPersistence ), ( int ) persistence ) )
        Persistence = ( KeywordPersistence ) persistence;
      else
        Persistence = ( KeywordPersistence ) ( -1 );

      Name = name;
    }

    public int KeywordID {get; private set;} 

    public KeywordDataType TypeField1 {get; private set;} 

    public KeywordDataType? TypeField2 {get; private set;} 

    /// <summary>
    /// Null when no enum set is attached.
    /// </summary>
    public int? OtherTextEnum
    {
      get
      {
        if ( EnumSet == null )
          return null;
        return EnumSet.OtherTextOption;
      }
    }

    public KeywordPersistence Persistence { get; private set; }

    public IEnumSetDefinition EnumSet {get; internal set;} 

    public int? MaxChars {get; internal set;} 

    public IKeywordHelpDefinition Help { get { return this; } }

    /// <summary>
    /// A keyword with no stored maximum is treated as occurring once.
    /// </summary>
    public int MaxOccurs
    {
      get
      {
        if ( !_MaxOccurs.HasValue )
          return 1;
        return _MaxOccurs.Value;
      }
      internal set { _MaxOccurs = value; }
    }
    
    public bool IsCompulsory { get; private set; }
    
    public bool IsNoneTax {get; private set;}
    
    public bool IsRepeatableInGroup {get; private set;}

    /// <summary>
    /// True only when this keyword's id matches its group header's id; false with no group or a
    /// group without a header.
    /// </summary>
    public bool IsGroupHeader { get { return Group?.GroupHeader != null && Group.GroupHeader.KeywordID == KeywordID; } }

    public bool IsSubGroupBranch {get; private set;}

    public string Name {get; private set;}

    /// <summary>
    /// Looked up on first access and cached; ids of zero or less mean no group. A null lookup
    /// result is not cached, so the lookup repeats on the next access.
    /// </summary>
    public IGroupDefinition Group
    {
      get
      {
        if ( _Group == null && _GroupId > 0 )
          _Group = Dictionary.GetGroup( _GroupId );
        return _Group;
      }
    }

    /// <summary>
    /// Only branch keywords resolve a subgroup, looked up by this keyword's id and cached once
    /// found.
    /// </summary>
    public ISubGroupDefinition SubGroup
    {
      get
      {
        if ( _SubGroup == null && IsSubGroupBranch )
          _SubGroup = ( Dictionary as KDictionary ).GetSubGroup( KeywordID );

        return _SubGroup;
      }
    }

    public ushort? Rule
    {
      get { return _Rule; }
      private set { if ( value > 0 ) _Rule = value; }
    }

    /// <summary>
    /// Compares hash codes, which are keyword ids, so two instances with the same id are equal
    /// whatever their other fields or dictionary.
    /// </summary>
    public bool Equals( KKeyword other )
    {
      return other != null && other.GetHashCode() == GetHashCode();
    }

    public IKeywordDefinition Keyword { get { return this; } }

    public string Summary {get; internal set;}

    public string Manual {get; internal set;}

    /// <summary>
    /// Only values more than one above KDictionary.DefaultLowLimit are stored, and only for
    /// keywords with a numeric field: default + 1 is dropped, default + 2 kept, and null is
    /// ignored, leaving the previous value.
    /// </summary>
    public decimal? LowLimit
    {
      get { return _LowLimit; }
      internal set
      {
        const decimal oneValue = 1.0M;

        if ( value > KDictionary.DefaultLowLimit && HasNumericField && ( value - KDictionary.DefaultLowLimit ) > oneValue )
          _LowLimit = value;
      }
    }

    public int JurMask
    {
      get { return _JurMask; }
      internal set { _JurMask = value; }
    }

    /// <summary>
    /// Stored only when below KDictionary.DefaultHighLimit and the keyword has a numeric field;
    /// null or values at or above the default leave the previous value.
    /// </summary>
    public decimal? HighLimit
    {
      get { return _HighLimit; }
      internal set
      {
        if ( value < KDictionary.DefaultHighLimit && HasNumericField )
          _HighLimit = value;
      }
    }

    public override bool Equals( object obj )
    {
      return Equals( obj as KKeyword );
    }

    public override int GetHashCode()
    {
      return KeywordID;
    }

    /// <summary>
    /// True when either type field is numeric; a null second field counts as not numeric.
    /// </summary>
    private bool HasNumericField
    {
      get { return IsNumericType( TypeField1 ) || IsNumericType( TypeField2 ); }
    }

    /// <summary>
    /// ENUM and DATE count as numeric here alongside INTEGER, FLOAT and CURRENCY, so those keywords
    /// accept limits too.
    /// </summary>
    private static bool IsNumericType( KeywordDataType? type )
    {
      if ( type.HasValue )
      {
        switch ( type.Value )
        {
          case KeywordDataType.ENUM:
          case KeywordDataType.INTEGER:
          case KeywordDataType.FLOAT:
          case KeywordDataType.CURRENCY:
          case KeywordDataType.DATE:
            return true;
          default:
            break;
        }
      }
      return false;
    }

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private string _DebuggerDisplay { get { return string.Format( "K{0} {1}", KeywordID, Name ); } }
  }

  /// <summary>
  /// Translates between jurisdiction codes and TaxJurisdiction values; the table used depends on
  /// the context's TaxMode, so code 0x01 means AB under Gst but XX under Vat.
  /// </summary>
  public sealed class KLinqTaxJurisdiction
  {
    private static readonly IDictionary<byte, TaxJurisdiction> T1Jurs = new Dictionary<byte, TaxJurisdiction>
                                                                        {
                                                                          {0x01, TaxJurisdiction.AB},
                                                                          {0x02, TaxJurisdiction.BC},
                                                                          {0x03, TaxJurisdiction.MB},
                                                                          {0x04, TaxJurisdiction.NB},
                                                                          {0x05, TaxJurisdiction.NF},
                                                                          {0x06, TaxJurisdiction.NT},
                                                                          {0x07, TaxJurisdiction.NS},
                                                                          {0x08, TaxJurisdiction.NU},
                                                                          {0x09, TaxJurisdiction.ON},
                                                                          {0x0A, TaxJurisdiction.PE},
                                                                          {0x0B, TaxJurisdiction.PQ},
                                                                          {0x0C, TaxJurisdiction.SK},
                                                                          {0x0D, TaxJurisdiction.YT},
                                                                          {0x0F, TaxJurisdiction.XX}, // International
                                                                          {0x12, TaxJurisdiction.QC},
                                                                        };

    private static readonly IDictionary<byte, TaxJurisdiction> T2Jurs = new Dictionary<byte, TaxJurisdiction>
                                                                        {
                                                                          {0x01, TaxJurisdiction.XX}, // International
                                                                          {0x02, TaxJurisdiction.AB},
                                                                          {0x03, TaxJurisdiction.BC},
                                                                          {0x04, TaxJurisdiction.BC},
                                                                          {0x05, TaxJurisdiction.MB},
                                                                          {0x06, TaxJurisdiction.NB},
                                                                          {0x07, TaxJurisdiction.NB},
                                                                          {0x08, TaxJurisdiction.NF},
                                                                          {0x09, TaxJurisdiction.NT},
                                                                          {0x0A, TaxJurisdiction.NS},
                                                                          {0x0B, TaxJurisdiction.NU},
                                                                          {0x0C, TaxJurisdiction.ON},
                                                                          {0x0D, TaxJurisdiction.PE},
                                                                          {0x0E, TaxJurisdiction.PQ},
                                                                          {0x0F, TaxJurisdiction.SK},
                                                                          {0x10, TaxJurisdiction.QC}
                                                                        };

    /// <summary>
    /// Only Gst and Vat have tables; any other tax mode makes the lookups below fail or throw.
    /// </summary>
    private static readonly IDictionary<TaxTypeEnum, IDictionary<byte, TaxJurisdiction>> JurMap = new Dictionary<TaxTypeEnum, IDictionary<byte, TaxJurisdiction>>
                                                                                                   {
                                                                                                     {TaxTypeEnum.Gst, T1Jurs},
                                                                                                     {TaxTypeEnum.Vat, T2Jurs}
                                                                                                   };

    private const string QC = "QC";
    private const string ON = "ON";
    private const string AB = "AB";
    private const string AL = "AL";
    private const string BC = "BC";

    /// <summary>
    /// Matches the province text against each jurisdiction's enum name, case-sensitively, with AL
    /// treated as AB. An unknown mode or name leaves the id at zero and returns false, since
    /// FirstOrDefault then yields a pair with key 0. Where a jurisdiction sits under more than one
    /// code, which code is returned depends on the dictionary's enumeration order.
    /// </summary>
    public static bool TryProvinceToId( ITaxContext taxContext, string province, out int provinceId )
    {
      if ( taxContext == null )
        throw new ArgumentNullException();

      provinceId = 0;

      if ( province == AL )
        province = AB;

      var jurMap = JurMap;
      IDictionary<byte, TaxJurisdiction> jurs;
      if ( jurMap.TryGetValue( taxContext.TaxMode, out jurs ) )
        provinceId = jurs
                       .FirstOrDefault( x => string.Format( "{0}", x.Value ) == province )
                       .Key;

      return provinceId != 0;
    }

    /// <summary>
    /// Returns zero when no code matches.
    /// </summary>
    public static int ProvinceToId( ITaxContext taxContext, string province )
    {
      int provinceId;
      return TryProvinceToId( taxContext, province, out provinceId ) ? provinceId : 0;
    }

    /// <summary>
    /// Returns the jurisdiction's enum name, or null for an unknown mode or code. The id is cast to
    /// byte, so only its low eight bits are looked up: 0x10C finds 0x0C.
    /// </summary>
    public static string IdToAltJProvinceCode( ITaxContext context, int jurisdictionID )
    {
      if ( context == null )
        throw new ArgumentNullException();

      string jurCode = null;
      IDictionary<byte, TaxJurisdiction> jurs;
      TaxJurisdiction jur;
      if ( JurMap.TryGetValue( context.TaxMode, out jurs ) && jurs.TryGetValue( ( byte ) jurisdictionID, out jur ) )
      {
        jurCode = string.Format( "{0}", jur );
      }

      return jurCode;
    }

    /// <summary>
    /// Values strictly between JURISDICTION_START and JURISDICTION_END are rebased to table codes,
    /// so START + 3 becomes 3; other values are looked up as given. Zero or negative values throw
    /// ArgumentException, and a code missing from the table throws NotImplementedException.
    /// </summary>
    [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>" )]
    internal static TaxJurisdiction TaxJurisdictionFromEnum( ITaxContext taxContext, int enumValue )
    {
      if ( taxContext == null )
        throw new ArgumentNullException();
      if ( enumValue <= 0 )
        throw new ArgumentException();

      if ( enumValue > ReservedKeywordID.JURISDICTION_START && enumValue < ReservedKeywordID.JURISDICTION_END )
        enumValue -= ReservedKeywordID.JURISDICTION_START;

      IDictionary<byte, TaxJurisdiction> jurs;
      TaxJurisdiction jur;
      if ( JurMap.TryGetValue( taxContext.TaxMode, out jurs ) && jurs.TryGetValue( ( byte ) enumValue, out jur ) )
      {
        return jur;
      }

      throw new NotImplementedException();
    }

    /// <summary>
    /// Reverse lookup by value: a jurisdiction missing from the table yields 0, while an unmapped
    /// tax mode throws with the mode's name as message.
    /// </summary>
    internal static int EnumFromTaxJurisdiction( ITaxContext taxContext, TaxJurisdiction jur )
    {

      IDictionary<byte, TaxJurisdiction> jurs;
      if ( JurMap.TryGetValue( taxContext.TaxMode, out jurs ) )
      {
        var jurKvp = jurs.FirstOrDefault( pair => pair.Value == jur );

        return jurKvp.Key;
      }

      throw new NotImplementedException( string.Format( "{0}", taxContext.TaxMode ) );
    }
  }
}
