/*
 * Builds a tree of structure items from a keyword dictionary and adjusts it from an XML extensions
 * document. VrStructure.Load walks every section and hands the top-level items to a VrRoot: each
 * ungrouped keyword, the group of each group header, and each subgroup branch's subgroup.
 * ApplyExtensions checks tax mode, year and version on each VRExtensions element before the root
 * reads on from the same reader. Each VrKeyword wraps a keyword definition and holds up to three
 * typed fields, which BuildValues later emits in ID order. Reading AllStructure rebuilds the
 * structure first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.KLinq;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Factory.Source.Vrgl
{
	[DebuggerDisplay("K{KeywordID,nq}")]
	internal class VrKeyword : VrStructureItem, IKeywordDefinition, IKeywordDictionaryItem
	{
		#region Fields

		/// <summary>
		/// Slots indexed by field ID: 1 and 2 hold the fields for TypeField1 and TypeField2, and 0
		/// holds the other-text string field.
		/// </summary>
		private readonly VrField[] _Fields = new VrField[3];

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _MaxOccurs = 1;

		/// <summary>
		/// Starts empty and gains applicant types from A elements found by ApplyExtensions.
		/// </summary>
		private IRelevance _Relevance = EmptyRLC.Instance;

		#endregion

		#region Constructor

		public VrKeyword(ITaxContext taxContext, IKeywordDefinition definition) : base(definition)
		{
			if(definition == null) { throw new ArgumentNullException(); }

			// A keyword counts as a group header when its group's header has the same KeywordID.
			this.IsGroupHeader = definition.Group != null && definition.Group.GroupHeader != null && definition.Group.GroupHeader.KeywordID == definition.KeywordID;
			this.IsSubGroupBranch = definition.IsSubGroupBranch;
			this.MaxChars = definition.MaxChars;
			_MaxOccurs = definition.MaxOccurs;

			// CreateField throws if a slot is already filled, so each slot is created once here; a
			// null TypeField2 leaves slot 2 empty.
			CreateField(taxContext, 1, this.TypeField1);
			CreateField(taxContext, 2, this.TypeField2);
			// Slot 0 exists only when the definition has an OtherTextEnum.
			if(this.OtherTextEnum != null) { CreateField(taxContext, 0, KeywordDataType.String); }

			if(definition is KKeyword keyword)
			{
				if(keyword.Rule != null)
				{
					switch(keyword.Rule)
					{
						case 44:
						{
							// Replaces the first Integer-typed field in slot 1 or 2 with a new
							// VrIntegerField that has only its ID set, so the Input, limits and
							// rule set by CreateField are not carried over.
							if(_GetFieldByType(ValType.Integer) is VrField field)
							{
								VrField fix = new VrIntegerField(field.ID);
								_Fields[field.ID] = fix;
							}

							break;
						}
					}
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns null instead of throwing when either argument is null, and hides the base
		/// Create.
		/// </summary>
		new internal static VrStructureItem Create(ITaxContext taxContext, IKeywordDefinition definition)
		{
			VrKeyword element = null;
			if(taxContext != null && definition != null) 
			{
				element = new VrKeyword(taxContext, definition);
			}
			return element;
		}

		protected override IEnumerable<VrKeyword> _FindKeyword(int keywordID)
		{
			// A keyword has no children, so the search yields only itself, and only when the IDs
			// match.
			if(keywordID == KeywordID) { yield return this; }
		}

		protected override short? GetMaxOccurs()
		{   
			// A keyword is repeatable only when MaxOccurs exceeds 1 and it is neither a group
			// header nor a subgroup branch. For example, MaxOccurs 5 gives 5 for a plain keyword
			// but null for a header. Convert.ToInt16 throws OverflowException above 32767.
			if(_MaxOccurs > 1 && IsGroupHeader == false && IsSubGroupBranch == false)
			{
				return Convert.ToInt16(_MaxOccurs);
			}
			return null;
		}

		/// <summary>
		/// The constructor calls this without kwRule, so ApplyKeywordRule receives null from those
		/// calls.
		/// </summary>
		void CreateField(ITaxContext taxContext, byte index, KeywordDataType? type, int? kwRule = null)
		{
			if(type != null)
			{
				if(_Fields[index] != null) { throw new InvalidOperationException(); }

				VrField field = null;
				decimal? LowLimit = null;
				decimal? HighLimit = null;

				// Limits are read only when the underlying definition is a KKeyword; otherwise
				// they stay null, meaning no bound.
				if(UnderlyingItem is KKeyword keyword)
				{
					LowLimit = keyword.LowLimit;
					HighLimit = keyword.HighLimit;
				}

				switch(type)
				{
					case KeywordDataType.String: { field = new VrStringField(index) { Input = InputType.Character, MaxLength = this.MaxChars }; break; }
					case KeywordDataType.Num: { field = new VrCurrencyField(index) { Input = InputType.Currency, MinValue = LowLimit, MaxValue = HighLimit }; break; }
					case KeywordDataType.Date: { field = new VrDateField(index) { Input = InputType.Day }; break; }
					case KeywordDataType.RLC: { field = new VrStringField(index) { Input = InputType.Character }; break; }
					case KeywordDataType.RLD: { field = new VrDateField(index) { Input = InputType.Day }; break; }
					case KeywordDataType.RLN: { field = new VrCurrencyField(index) { Input = InputType.Currency }; break; }
					case KeywordDataType.E: { field = new VrEnumField(index) { Input = InputType.MenuList }; break; }
					// The L and Masked types take their limits as doubles, while N takes them as
					// ints through _ConvertToInt.
					case KeywordDataType.L: { field = new VrFloatField(index) { Input = InputType.Float, MinValue= _ConvertToDouble(LowLimit), MaxValue = _ConvertToDouble(HighLimit) }; break; }
					case KeywordDataType.N: { field = new VrIntegerField(index) { Input = InputType.Integer, MinValue = _ConvertToInt(LowLimit), MaxValue = _ConvertToInt(HighLimit) }; break; }
					case KeywordDataType.Rec: { field = new VrCurrencyField(index) { Input = InputType.Currency, MinValue = LowLimit, MaxValue = HighLimit }; break; }
					case KeywordDataType.R: { field = new VrEnumField(index) { Input = InputType.MenuList }; break; }
					case KeywordDataType.Msg: { field = new VrStringField(index) { Input = InputType.TextBox, MaxLength = this.MaxChars }; break; }
					case KeywordDataType.Alias: { field = new VrStringField(index) { Input = InputType.Character, MaxLength = this.MaxChars }; break; }
					case KeywordDataType.Masked: { field = new VrFloatField(index) { Input = InputType.MaskedNumber, MinValue = _ConvertToDouble(LowLimit), MaxValue = _ConvertToDouble(HighLimit) }; break; }
					case KeywordDataType.ECN: { field = new VrStringField(index) { Input = InputType.ECN }; break; }
					case KeywordDataType.ECNX: { field = new VrStringField(index) { Input = InputType.ECNX }; break; }
					case KeywordDataType.RLCR: { field = new VrStringField(index) { Input = InputType.RLCR }; break; }
					// Any data type not listed above throws NotSupportedException, which aborts
					// construction of the keyword.
					default:
					{
						throw new NotSupportedException();
					}
				}       

				if(field != null)
				{
					field.ApplyKeywordRule(taxContext, kwRule);
					_Fields[index] = field;
				}
			}
		}

		private static double? _ConvertToDouble(decimal? limit)
		{
			double? result = null;
			if(limit != null) { result = Convert.ToDouble(limit.Value); }
			return result;
		}

		private static int? _ConvertToInt(decimal? limit)
		{
			int? result = null;
			// A limit not strictly between int.MinValue and int.MaxValue becomes null rather than
			// overflowing, so 3000000000 gives no bound. Convert.ToInt32 rounds fractions to even,
			// so 2.5 becomes 2.
			if(limit != null && limit.Value < int.MaxValue && limit.Value > int.MinValue) { result = Convert.ToInt32(limit.Value); }
			return result;
		}

		VrField _GetFieldByType(ValType type)
		{
			// Only slots 1 and 2 are searched, so the other-text field in slot 0 is never picked.
			return _Fields.Where(x => x != null).Where(x => x.ID == 1 || x.ID == 2).Where(x => x.Type == type).FirstOrDefault();
		}

		protected override void BuildValues()
		{
			// Ordering by ID emits slot 0 first, then 1 and 2, skipping empty slots.
			foreach(VrField field in _Fields.Where(x=> x != null).OrderBy(x=>x.ID))
			{
				AddValue(field);
			}
		}

		internal override void ApplyExtensions(XmlReader xmlReader)
		{
			if(xmlReader == null) { return; }

			// Reads to the end of the reader, acting on Keyword, A and Field elements at any
			// depth.
			while(xmlReader.Read()) 
			{ 
				if(xmlReader.NodeType == XmlNodeType.Element) 
				{
					switch(xmlReader.LocalName)
					{
						case VrStructure.Name.Keyword when xmlReader.HasAttributes:
						{
							for(int i = 0; i < xmlReader.AttributeCount; i++) 
							{ 
								xmlReader.MoveToAttribute(i);
								switch(xmlReader.LocalName)
								{
									/*		ID="K0000095" MaxOccurs="1"		*/
									case VrStructure.Name.ID: 
									{
										// The ID has the form K0000095: the first character is
										// dropped and the rest parsed, and 95 must equal KeywordID
										// or the reader is rejected.
										if(int.Parse(xmlReader.Value.Substring(1)) != this.KeywordID) {  throw new InvalidOperationException(); } 
										break;
									}
									case VrStructure.Name.MaxOccurs: 
									{
										// Overrides the definition's MaxOccurs, which changes
										// GetMaxOccurs and the instance part added in BuildID.
										_MaxOccurs = xmlReader.ReadContentAsInt(); 
										break;
									}
								}
							}

							// Returns the reader from the last attribute to the element so the
							// next Read continues from there.
							xmlReader.MoveToElement();
							break;
						}
						case VrStructure.Name.A: 
						{
							ApplyApplicantRelevance(xmlReader.ReadSubtree());
							break;
						}
						case VrStructure.Name.Field: 
						{
							// A Field without an ID targets slot 1. An ID outside 0 to 2 throws
							// IndexOutOfRangeException, and an ID naming an empty slot is ignored.
							int index = 1;
							if(xmlReader.MoveToAttribute(VrStructure.Name.ID))
							{
								index = int.Parse(xmlReader.Value);
								xmlReader.MoveToElement();
							}

							if(this._Fields[index] is VrField field)
							{
								/*		<Field ID="0"> ... </Field>		*/
								field.ApplyExtension(xmlReader.ReadSubtree());
							}

							break;
						}    
					}
				}
			}  
		}

		public override int GetHashCode()
		{
			// Hashing and equality use KeywordID alone, so two wrappers of the same keyword are
			// equal.
			return this.KeywordID;
		}

		public override bool Equals(Object obj)
		{
			return (obj is VrKeyword element) && element.KeywordID == this.KeywordID;
		}

		void ApplyApplicantRelevance(string source)
		{
			// Only three-character strings are used. A '1' at position i adds applicant type i+1,
			// so "101" adds types 1 and 3. Any other length is ignored.
			if(string.IsNullOrEmpty(source) == false && source.Length == 3)
			{
				var applicants = source.ToCharArray().Select((x, index) => x == '1' ? (ApplicantType?)(byte)(index + 1) : null).Where(x => x != null).Select(x => x.Value);
				this._Relevance = RelevanceBuilder.AddApplicants(_Relevance, applicants);
			}
		}

		void ApplyApplicantRelevance(XmlReader xmlReader)
		{
			#region Applying 

			// Only text directly inside an A element is applied; any end element clears the flag.
			bool inAElement = false;
			if(xmlReader != null)
			{
				while(xmlReader.Read())
				{
					switch(xmlReader.NodeType)
					{
						case XmlNodeType.Element:  { inAElement = xmlReader.LocalName == VrStructure.Name.A; break; }
						case XmlNodeType.EndElement: { inAElement = false; break; }
						case XmlNodeType.Text: { if(inAElement == true) { ApplyApplicantRelevance(xmlReader.Value); } break; }
					}
				}
			}

			#endregion
		}

		#endregion

		#region Properties

		/// <summary>
		/// These properties read through to the wrapped definition and throw if UnderlyingItem is
		/// not an IKeywordDefinition.
		/// </summary>
		public int KeywordID => ((IKeywordDefinition)this.UnderlyingItem).KeywordID;

		public string Name => ((IKeywordDefinition)this.UnderlyingItem).Name;

		public IGroupDefinition Group { get; private set; }

		public KeywordDataType TypeField1 => ((IKeywordDefinition)this.UnderlyingItem).TypeField1;

		public KeywordDataType? TypeField2 => ((IKeywordDefinition)this.UnderlyingItem).TypeField2;

		public IEnumSetDefinition EnumSet => ((IKeywordDefinition)this.UnderlyingItem).EnumSet;

		public int? OtherTextEnum => ((IKeywordDefinition)this.UnderlyingItem).OtherTextEnum;

		public KeywordPersistence Persistence => ((IKeywordDefinition)this.UnderlyingItem).Persistence;

		public bool IsGroupHeader { get; private set; }

		public bool IsSubGroupBranch { get; private set; }

		public ISubGroupDefinition SubGroup => null;

		public int? MaxChars { get; private set; }

		public IKeywordHelpDefinition Help => null;

		/// <summary>
		/// Returns the raw value even where GetMaxOccurs treats the keyword as not repeatable.
		/// </summary>
		public override int MaxOccurs
		{
		get
		{
			return _MaxOccurs;
		}
		}

		public int JurMask { get; }


		protected override void BuildID()
		{
			IdentBuilder builder = new IdentBuilder(IdentifierType.Field);
			builder.AddPart(PartKey.Keyword, KeywordID);
			// Adds instance 0 only for repeatable keywords, matching GetMaxOccurs.
			if(GetMaxOccurs() != null) { builder.AddInstance((short)0); }
			this.ID = builder.Complete();
		}

		#endregion
	}

	public class VrStructure : ITaxContext
	{
		#region Fields

		internal readonly VrRoot _Root = new VrRoot();
		/// <summary>
		/// Oldest extensions version accepted; "1.2" passes while "0.9" is rejected.
		/// </summary>
		static readonly Version _CurrentVersion = Version.Parse("1.0");

		#endregion

		#region Constructor

		protected VrStructure(ITaxContext taxContext)
		{
			if(taxContext == null) { throw new ArgumentNullException(); }

			this.TaxMode = taxContext.TaxMode;
			this.Year = taxContext.Year;
		}

		/// <summary>
		/// The dictionary must also implement ITaxContext, or the cast throws InvalidCastException;
		/// a null dictionary reaches the ArgumentNullException check.
		/// </summary>
		protected VrStructure(IKeywordDictionary dictionary) : this((ITaxContext) dictionary)
		{
			this._Root.AddRange(this, GetDictionaryItems(dictionary));
		}

		#endregion

		#region Methods

		public static VrStructure Load(IKeywordDictionary dictionary)
		{
			return new VrStructure(dictionary);
		}

		public void ApplyExtensions(XmlReader xmlReader)
		{
			string attributeName = null;
			if(xmlReader != null)
			{
				while(xmlReader.Read())
				{
					if(xmlReader.NodeType == XmlNodeType.Element)
					{
						// Each VRExtensions element must match this structure's tax mode and year
						// and carry a version of at least 1.0. Otherwise it throws with the
						// offending attribute value as the message.
						if(xmlReader.LocalName == Name.VRExtensions)
						{
							attributeName = xmlReader.GetAttribute(Name.taxMode);
							if(Enum.TryParse(attributeName, out TaxTypeEnum taxMode) == false) { throw new InvalidOperationException(attributeName); }
							if(this.TaxMode != taxMode) { throw new InvalidOperationException(attributeName); }
							attributeName = xmlReader.GetAttribute(Name.taxYear);
							if(TaxYear.TryParse(attributeName, out TaxYear taxYear) == false) { throw new InvalidOperationException(attributeName); }
							if((short)taxYear != (short)this.Year) { throw new InvalidOperationException(attributeName); }
							attributeName = xmlReader.GetAttribute(Name.version);
							if(Version.TryParse(attributeName, out Version version) == false) { throw new InvalidOperationException(attributeName); }
							if(version.CompareTo(_CurrentVersion) < 0) { throw new InvalidOperationException(attributeName); }

							// The root continues reading from the same reader, so what it consumes
							// is not seen by this loop.
							this._Root.ApplyExtensions(xmlReader);
						}
					}
				}    
			}
		}

		#endregion

		#region Methods

		public void BuildStructure()
		{
			this._Root.BuildStructure();
		}

		#endregion

		#region Properties

		public IEnumerable<IStructureItem> AllStructure => this._Root.AllStructure;

		#endregion

		#region HelperMethods

		static IEnumerable<IKeywordDictionaryItem> GetDictionaryItems(IKeywordDictionary dictionary)
		{
			// A null dictionary contributes no items.
			if(dictionary == null) { return Enumerable.Empty<IKeywordDictionaryItem>(); }
			return dictionary.Sections.SelectMany(x => GetDictionaryItems(x.Keywords));
		}

		static IEnumerable<IKeywordDictionaryItem> GetDictionaryItems(IEnumerable<IKeywordDefinition> keywords)
		{
			if(keywords != null)
			{
				foreach(var definition in keywords)
				{
					// Subgroup branches yield their subgroup, ungrouped keywords yield themselves,
					// and group headers (matched by reference) yield their group. Other group
					// members are skipped.
					if(definition.IsSubGroupBranch == true)
					{
						yield return definition.SubGroup;
					}
					else if(definition.Group == null)
					{
						yield return definition;
					}
					else if(definition.Group.GroupHeader == definition)
					{
						yield return definition.Group;
					}
				}
			}
		}

		internal static char GetTaxItemType(IKeywordDictionaryItem item)
		{
			if(item != null)
			{
				// Groups are checked first and report their own GroupType, keyword definitions
				// give 'K', and anything else, including null, gives 'X'.
				if(item is IGroupDefinition group) { return group.GroupType; }
				if(item is IKeywordDefinition) { return 'K'; }
			}
			return 'X';
		}

		#endregion

		#region ITaxContext

		public TaxTypeEnum TaxMode { get; private set; }

		public TaxYear Year { get; private set; }

		public LanguageEnum Language => LanguageEnum.English;

		#endregion

		/// <summary>
		/// Element and attribute names read by the extension readers.
		/// </summary>
		internal static class Name
		{
			public const string A = "A";
			public const string DefaultValue = "DefaultValue";
			public const string DiagID = "DiagID";
			public const string Field = "Field";
			public const string Group = "Group";
			public const string HeaderEnum = "HeaderEnum";
			public const string HeaderID = "HeaderID";
			public const string ID = "ID";
			public const string IsRequired = "IsRequired";
			public const string IsVisible = "IsVisible";
			public const string Keyword = "Keyword";
			public const string MaxOccurs = "MaxOccurs";
			public const string taxMode = "taxMode";
			public const string taxYear = "taxYear";
			public const string Value = "Value";
			public const string version = "version";
			public const string VRExtensions = "VRExtensions";
		}
	}

	/// <summary>
	/// Property bag implementing IValidationProperty; every member except Type can be set from
	/// outside.
	/// </summary>
	class KeywordValidation : IValidationProperty
	{
		#region IValidationProperty

		public ValueValidationType Type { get; private set; }

		public object Value { get; set; }

		public string Param { get; set; }

		public string DescriptorID { get; set; }

		public IRelevance Relevance { get; set; }

		#endregion
	}

	class VrRoot : VrStructureItem, IKeywordDictionaryItem
	{
		#region Constructor

		/// <summary>
		/// The root has no underlying item and serves only as the parent of the top-level items.
		/// </summary>
		internal VrRoot() : base(null) { }

		#endregion

		#region VrStructureItem

		internal override IEnumerable<IStructureItem> AllStructure
		{
			get
			{
				// Rebuilds on every read before returning the children.
				this.BuildStructure();
				return this.Children;
			}
		}

		public override int MaxOccurs => 1;

		/// <summary>
		/// The root takes no identifier.
		/// </summary>
		protected override void BuildID() { }

		protected override short? GetMaxOccurs() => null;

		#endregion
	}
}
