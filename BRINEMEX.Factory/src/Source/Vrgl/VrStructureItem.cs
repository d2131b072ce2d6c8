using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

using BRINEMEX;
using BRINEMEX.Factory.Source.Shared;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords;
using BRINEMEX.Utilities;

namespace BRINEMEX.Factory.Source.Vrgl
{
	/// <summary>
	/// Contributes to the tree processing of XIGL extensions.
	/// </summary>
	internal abstract class VrStructureItem: IKeywordDictionaryItem, IStructureItem
	{
		/// <summary>
		/// MaxOccurs is exposed as an int here, while the interface member gets its value from
		/// GetMaxOccurs, which can be null.
		/// </summary>
		public abstract int MaxOccurs { get; }

		/// <summary>
		/// uses the contents of thet UnderlyingItem to create the base ID. Allows for simpler ToString overrides
		/// </summary>
		protected abstract void BuildID();

		/// <summary>
		/// Gets the base MaxOccurs is not null unless there is a keyword with a null maxoccurs
		/// </summary>
		/// <returns></returns>
		protected abstract short? GetMaxOccurs();

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly IList<IValueItem> _Values = new List<IValueItem>();
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly IList<IExpression> _Expressions = new List<IExpression>();
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly IList<IValidationProperty> _Rules = new List<IValidationProperty>();
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly List<VrStructureItem> _Items = new List<VrStructureItem>();

		/// <summary>
		/// Creates an instance of VrStructureItem from some suitable definition. The resulting instance
		/// is <i>not</i> ready for use until the <see cref="BuildStructure"/> method is invoked as well.
		/// </summary>
		/// <param name="definition">
		/// The underlying instance that defines the XIGL item.
		/// </param>
		protected VrStructureItem(IKeywordDictionaryItem definition)
		{
			this.UnderlyingItem = definition;
		}

		/// <summary>
		/// Gets the underlying instance that defines the XIGL item.
		/// </summary>
		protected IKeywordDictionaryItem UnderlyingItem { get; private set; }

		/// <summary>
		/// Applies the XiGL extensions with the assumption the an IGroupDefinition or IKeywordDefinition each only have one
		/// iVrGroup or iVrKeyword per item. Object validity should be validated elsewhere.
		/// </summary>
		/// <param name="xmlReader"></param>
		internal virtual void ApplyExtensions(XmlReader xmlReader)
		{
			if (xmlReader != null)
				while (xmlReader.Read())
					if (xmlReader.NodeType == XmlNodeType.Element)
						switch (xmlReader.LocalName)
						{
							case "Group":
								int groupID;
								// The ID attribute is expected to carry a one-character prefix
								// before the number, so "G12" gives group 12; a non-numeric
								// remainder skips the element, and a missing attribute throws.
								if (!Int32.TryParse(xmlReader.GetAttribute("ID").Substring(1), out groupID)) continue;

								// ReadSubtree consumes the whole Group element here, so its
								// descendants are not revisited by the outer Read loop.
								XDocument grpDoc = XDocument.Load(xmlReader.ReadSubtree());

								// Each matching group gets its own reader over the same loaded
								// document, since a reader can be consumed only once.
								foreach (var item in from x in this._Items.OfType<VrBaseGroup>()
								                     where x.GroupID == groupID
								                     select x)
									item.ApplyExtensions(grpDoc.CreateReader());
								break;

							case "Keyword":
								int keywordID;
								if (!Int32.TryParse(xmlReader.GetAttribute("ID").Substring(1), out keywordID)) continue;

								XDocument kwdDoc = XDocument.Load(xmlReader.ReadSubtree());

								// ToArray takes the matches before any extensions are applied, so
								// the lazy search is not enumerated while items change.
								foreach (var item in this._FindKeyword(keywordID).ToArray())
									item.ApplyExtensions(kwdDoc.CreateReader());
								break;
						}
		}

		protected virtual IEnumerable<VrKeyword> _FindKeyword(int keywordID)
		{
			// Searches every child recursively; the base class holds no keywords itself, so a leaf
			// contributes nothing unless it overrides this.
			return this._Items.SelectMany(x => x._FindKeyword(keywordID));
		}

		/// <summary>
		/// Builds upon the base structure. Designed to reduce up-front hydration time
		/// by avoiding having to follow the entire tree unless necessary.
		/// </summary>
		internal void BuildStructure()
		{
			// ID doubles as the "already built" flag: BuildID must set it, or every call rebuilds
			// and children are built again.
			if (this.ID == null)
			{
				// BuildID runs before the children are built, so the ID is set before any
				// recursion back into this item.
				this.BuildID();
				this.BuildChildren();
				this.BuildValues();
				this.BuildExpressions();
			}
		}


		internal virtual IEnumerable<IStructureItem> AllStructure
		{
			get
			{
				yield return this;
			}
		}

		protected virtual void BuildChildren()
		{
			this._Items.ForEach(x =>
			{
				x.BuildStructure();
			});
		}

		protected virtual void BuildValues() { }
		protected virtual void BuildExpressions() { }

		#region IStructureItem Interface Members

		public Identifier ID { get; protected set; }

		public IEnumerable<IStructureItem> Children
		{
			get
			{
				// Reading Children forces the lazy build, so callers never see an unbuilt subtree.
				this.BuildStructure();
				return _Items;
			}
		}

		public IEnumerable<IValueItem> Values { get { return this._Values; } }
		protected void AddValue(IValueItem item) { Add(this._Values, item); }

		public IEnumerable<IExpression> Expressions { get { return this._Expressions; } }
		public IEnumerable<IValidationProperty> Rules { get { return this._Rules; } }
		protected void AddExpression(IExpression expression) { Add(this._Expressions, expression); }

		#endregion

		/// <summary>
		/// Returns True: For VR this determines some future containment behavior.
		/// </summary>
		public bool Template { get { return true; } }

		/// <summary>
		/// Returns False: For VR this determines some future containment behavior.
		/// </summary>
		public bool IsRelevant { get { return false; } }

		short? IStructureItem.MaxOccurs
		{
			get
			{
				return this.GetMaxOccurs();
			}
		}

		public IRelevance Relevance
		{
			get
			{
				return EmptyRLC.Instance;
			}
		}

		public bool Static
		{
			get
			{
				return true;
			}
		}

		public bool FilterSelf(IRelevanceContext context)
		{
			return false;
		}

		public IEnumerable<IStructureItem> FilteredChildren(IRelevanceContext context)
		{
			return Enumerable.Empty<IStructureItem>();
		}

		internal void AddRange(ITaxContext taxContext, IEnumerable<IKeywordDictionaryItem> definitions)
		{
			if (definitions != null)
				foreach (var item in definitions)
					this.Add(taxContext, item);
		}

		protected void Add(ITaxContext taxContext, IKeywordDictionaryItem definition)
		{
			if (definition == null) return;

			// Groups and 'S' items may expand to several structure items and nulls are dropped;
			// any other type code is ignored without error.
			switch (VrStructure.GetTaxItemType(definition))
			{
				case 'G':
				case 'S':
					this._Items.AddRange((from x in VrBaseGroup.Create(taxContext, definition as IGroupDefinition)
					                      where x != null
					                      select x
					                     ));
					return;
				case 'K':
					Add(this._Items, VrKeyword.Create(taxContext, definition as IKeywordDefinition));
					return;
			}
		}

		/// <summary>
		/// Null lists and null items are ignored rather than thrown on, so factory methods may
		/// return null.
		/// </summary>
		protected static void Add<T>(IList<T> list, T item)
		{
			if (list != null && item != null)
				list.Add(item);
		}
	}
}
