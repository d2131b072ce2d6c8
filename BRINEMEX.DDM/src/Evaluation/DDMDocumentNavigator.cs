/*
 * Exposes an IDDMDocument as a read-only XPath tree: a root, one "A" element per applicant with an
 * "id" attribute, nested "S" elements for structure items whose ID parts become attributes, and
 * "V" elements for value items of ID 1 or 2, which are reached through MoveToValue rather than the
 * child axis. The navigator holds only a current INavigatorState. Each move asks that state for a
 * neighbouring state and swaps it in only when the answer is non-null, so a failed move leaves the
 * position unchanged. States keep their parent, their index in the parent and the data they wrap,
 * and build deeper states on demand from the document. Clones copy the state and share the root
 * and name table, so copies move independently.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities;

namespace BRINEMEX.DDM.Evaluation
{
    /// <summary>
    /// Implements an XPath navigator for an <see cref="IDDMDocument" /> being a read-only navigator according to
    /// XML Model.
    /// </summary>
    internal class DDMDocumentNavigator : XPathNavigator, IDDMDocumentNavigator
    {
        /// <summary>
        /// Current position. It is null until first read through State, which fills it; every
        /// successful move replaces it with a new or shared state object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private INavigatorState _State;

        /// <summary>
        /// Root state built once per navigator and shared with every clone. MoveToRoot and MoveToId
        /// start from it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly RootNavigatorState _Root;

        /// <summary>
        /// Clones share this instance, and every name the navigator reports passes through its
        /// GetOrAdd or Empty.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected readonly NavigatorNameTable _NameTable;

        /// <summary>
        /// Building the root reads every applicant and its top-level data at once. _State stays
        /// null, so the first access through State creates the starting position.
        /// </summary>
        internal DDMDocumentNavigator(IDDMDocument document)
        {
            _Root = new RootNavigatorState(document);
            _NameTable = new NavigatorNameTable();
        }

        /// <summary>
        /// Copy constructor used by Clone; it throws ArgumentNullException for a null source.
        /// </summary>
        protected DDMDocumentNavigator(DDMDocumentNavigator other)
        {
            if (other == null)
                throw new ArgumentNullException();

            _Root = other._Root;
            // The state is cloned so moving the copy never moves the source navigator.
            State = other.State.Clone();
            _NameTable = other._NameTable;
        }

        #region IDDMDocumentNavigator
        /// <summary>
        /// This is the document of the shared root. Every state reaches the same document by
        /// walking Parent up to a root.
        /// </summary>
        public IDDMDocument UnderlyingDocument => _Root.Document;

        /// <summary>
        /// The location depends on the node: a fixed "0" at the root, the applicant ID for an
        /// applicant, a built diagnostic location for structure and value items, and the owning
        /// element's location for an attribute.
        /// </summary>
        public ILocation GetCurrentLocation()
        {
            return State.GetLocation();
        }

        /// <summary>
        /// Delegates to the current state. Elements report data found in or below them, and an
        /// attribute counts when its value is non-null.
        /// </summary>
        public bool HasData => State.HasData;

        /// <summary>
        /// Searches depth-first from the current node for the first node of the given type. For
        /// example, MoveToValue(ValType.DATE) from the root tries the applicants in ID order and
        /// stops at the first date value item. With no match, the position stays put and false is
        /// returned.
        /// </summary>
        public bool MoveToValue(ValType type)
        {
            var state = State.MoveToValue(type);
            if (state != null)
                State = state;

            return state != null;
        }

        /// <summary>
        /// These typed getters pass the current state's nullable value through. They give null when
        /// the node has no value of that type, where the XPath ValueAs overrides below throw
        /// instead.
        /// </summary>
        public bool? GetBooleanValue()
        {
            return State.ValueAsBoolean;
        }

        public DateTime? GetDateValue()
        {
            return State.ValueAsDate;
        }

        public decimal? GetCurrencyValue()
        {
            return State.ValueAsCurrency;
        }

        public double? GetFloatValue()
        {
            return State.ValueAsFloat;
        }

        public int? GetIntegerValue()
        {
            return State.ValueAsInteger;
        }

        public ushort? GetEnumValue()
        {
            return State.ValueAsEnum;
        }

        public string GetStringValue()
        {
            return State.ValueAsString;
        }
        #endregion

        #region XPathNavigator
        /// <summary>
        /// Not an XPathNavigator member; it reports whether the current state is a root state.
        /// </summary>
        public bool IsRoot => State.IsRoot;

        /// <summary>
        /// BaseURI, NamespaceURI and Prefix all return the name table's Empty string, because the
        /// tree has no namespaces and no source URI.
        /// </summary>
        public override string BaseURI => _NameTable.Empty;

        /// <summary>
        /// The new navigator starts at the same position but moves independently, through the copy
        /// constructor.
        /// </summary>
        public override XPathNavigator Clone()
        {
            return new DDMDocumentNavigator(this);
        }

        public override bool IsEmptyElement
        {
            get
            {
                var res = false;
                var state = State;
                // Only elements can be empty; an element with no first child counts as empty.
                if (state.NodeType == XPathNodeType.Element)
                    res = state.MoveToChild(0) == null;

                return res;
            }
        }

        /// <summary>
        /// Each state type decides equality. It needs the other state to be of a matching type and
        /// compares the parents recursively up to the root.
        /// </summary>
        public override bool IsSamePosition(XPathNavigator other)
        {
            var res = false;
            // Navigators of other types are never at the same position.
            if (other is DDMDocumentNavigator nav)
            {
                res = State.IsSameState(nav.State);
            }

            return res;
        }

        /// <summary>
        /// Same as Name, since the tree has no prefixes.
        /// </summary>
        public override string LocalName => _NameTable.GetOrAdd(Name);

        /// <summary>
        /// Switches to the shared root rather than to the lazily created one. The two compare
        /// equal, because root equality checks only the document reference.
        /// </summary>
        public override void MoveToRoot()
        {
            State = _Root;
        }

        /// <summary>
        /// Only a DDMDocumentNavigator source is accepted. Its state is taken as a clone, so later
        /// moves of either navigator do not affect the other.
        /// </summary>
        public override bool MoveTo(XPathNavigator other)
        {
            var res = false;
            if (other is DDMDocumentNavigator nav)
            {
                State = nav.State.Clone();
                res = true;
            }

            return res;
        }

        /// <summary>
        /// Index 0 is the "id" attribute on an applicant, the first ID-part attribute on a
        /// structure item, and "id" on a value item. The root and attributes have none.
        /// </summary>
        public override bool MoveToFirstAttribute()
        {
            var state = State.MoveToAttribute(0);
            if (state != null)
                State = state;

            return state != null;
        }

        /// <summary>
        /// Children are the applicants under the root, and structure items under applicants and
        /// structure items. Value items and attributes have no children.
        /// </summary>
        public override bool MoveToFirstChild()
        {
            var state = State.MoveToChild(0);
            if (state != null)
                State = state;

            return state != null;
        }

        public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope)
        {
            // The tree has no namespaces, so namespace axes are always empty.
            return false;
        }

        public override bool MoveToId(string id)
        {
            var res = false;

            // The id is read as a location string and resolved from the root, regardless of the
            // current position.
            var location = IDT.ParseLocation(id);
            // An id that does not parse gives null, and the move fails without changing position.
            if (location != null)
            {
                // Lands on the applicant named by the location, or fails when no applicant has
                // that ID.
                var state = _Root.MoveToLocation(location);
                if (state != null)
                {
                    State = state;
                    res = true;
                }
            }

            return res;
        }

        public override bool MoveToNext()
        {
            var res = false;
            var state = State;
            // Roots and applicants report an index even at the root; the sibling lookup itself
            // returns null where none exists.
            var next = state.IndexInParent + 1;
            // For a structure item at index 2, the parent is asked for child 3. If the parent has
            // only three children the result is null and the position stays.
            if (next >= 0)
            {
                var new_state = state.MoveToSibling(next);
                if (new_state != null)
                {
                    State = new_state;
                    res = true;
                }
            }

            return res;
        }

        public override bool MoveToNextAttribute()
        {
            var res = false;
            var state = State;
            // Only attributes have next attributes; an element must first move with
            // MoveToFirstAttribute.
            if (state.NodeType == XPathNodeType.Attribute)
            {
                // With attributes g, e and i at indexes 0 to 2, the one at index 1 moves to index
                // 2 and the one at index 2 fails, since an attribute's sibling lookup asks its
                // parent for that attribute index.
                var index = state.IndexInParent + 1;
                var new_state = state.MoveToSibling(index);
                if (new_state != null)
                {
                    State = new_state;
                    res = true;
                }
            }

            return res;
        }

        /// <summary>
        /// Like MoveToFirstNamespace, this always reports no namespace.
        /// </summary>
        public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope)
        {
            return false;
        }

        /// <summary>
        /// From an attribute this returns to its owning element. At the root, MoveToParent gives
        /// null and the move fails.
        /// </summary>
        public override bool MoveToParent()
        {
            var state = State.MoveToParent();
            if (state != null)
                State = state;

            return state != null;
        }

        public override bool MoveToPrevious()
        {
            var res = false;
            var state = State;
            // Index 0 has no previous sibling, so the move fails without asking the parent.
            var next = state.IndexInParent - 1;
            if (next >= 0)
            {
                var new_state = state.MoveToSibling(next);
                if (new_state != null)
                {
                    State = new_state;
                    res = true;
                }
            }

            return res;
        }

        public override string Name
        {
            get
            {
                // The raw name comes from the state: empty at the root, "A" for applicants, "S" or
                // "J" for structure items, "V" for value items and the key for attributes.
                return _NameTable.GetOrAdd(State.Name);
            }
        }

        public override XmlNameTable NameTable => _NameTable;

        public override string NamespaceURI => _NameTable.Empty;

        public override XPathNodeType NodeType => State.NodeType;

        public override string Prefix => _NameTable.Empty;

        /// <summary>
        /// For elements this is the concatenation of their structure children's values. Value items
        /// are not in the child list and add nothing, while attributes give their own text.
        /// </summary>
        public override string Value => State.Value;

        /// <summary>
        /// For a structure item this depends on how many value items it holds; value items report
        /// the CLR type of their ValType.
        /// </summary>
        public override Type ValueType => State.ValueType;

        /// <summary>
        /// XPathNavigator's ValueAs properties cannot return null, so a missing value becomes a
        /// FormatException. Only value items, and structure items through their first matching
        /// value item, succeed.
        /// </summary>
        public override bool ValueAsBoolean
        {
            get
            {
                var value = State.ValueAsBoolean;
                if (value.HasValue)
                    return value.Value;
                else
                    throw new FormatException();
            }
        }

        public override DateTime ValueAsDateTime
        {
            get
            {
                var value = State.ValueAsDate;
                if (value.HasValue)
                    return value.Value;
                else
                    throw new FormatException();
            }
        }

        public override double ValueAsDouble
        {
            get
            {
                // The double value is read from the float value, falling back to the decimal
                // (currency) value.
                var value = State.ValueAsFloat ?? (double?)State.ValueAsCurrency;
                // With no float value, a currency value of 12.50m reads as 12.5. Converting from
                // decimal to double can lose precision for values with many digits.
                if (value.HasValue)
                    return value.Value;
                else
                    throw new FormatException();
            }
        }

        public override int ValueAsInt
        {
            get
            {
                // Float and currency values are not converted here; only an integer value
                // succeeds.
                var value = State.ValueAsInteger;
                if (value.HasValue)
                    return value.Value;
                else
                    throw new FormatException();
            }
        }
        #endregion

        #region Helper methods

        [Conditional("DEBUG")]
        private void OnMove()
        {
        }

        [Conditional("DEBUG")]
        private void OnMoved()
        {
        }

        #endregion

        protected INavigatorState State
        {
            get
            {
                // Created on first use so a navigator always has a position; until then it starts
                // at a new root over the same document.
                if (_State == null)
                    Interlocked.Exchange<INavigatorState>(ref _State, RootNavigatorState.Create(UnderlyingDocument));
                return _State;
            }
            set
            {
                // The setter replaces the reference in one atomic write.
                Interlocked.Exchange<INavigatorState>(ref _State, value);
            }
        }

        /// <summary>
        /// Root node. Its applicant states are built once in the constructor and returned as they
        /// are on every move to a child, while deeper levels build new states on each move.
        /// </summary>
        [DebuggerDisplay("{Name}")]
        protected class RootNavigatorState : INavigatorState
        {
            /// <summary>
            /// One state per applicant, in ApplicantID order; position in this array is each
            /// applicant's IndexInParent.
            /// </summary>
            private readonly INavigatorState[] _Applicants;

            /// <summary>
            /// Parsed on first request and cached for this root instance.
            /// </summary>
            private readonly Lazy<ILocation> _Location = new Lazy<ILocation>(() =>
            {
                return IDT.ParseLocation("0");
            });

            internal RootNavigatorState(IDDMDocument document)
            {
                // A null document throws ArgumentNullException.
                if (document == null)
                    throw new ArgumentNullException();

                Document = document;

                // Applicants are ordered by ApplicantID, and each gets its index in that order, so
                // sibling moves follow the ID order.
                _Applicants = (from x in Document.Applicants
                                  orderby x.ApplicantID
                                  select x).Select((x, index) => new ApplicantNavigatorState(this, x) { IndexInParent = index }).ToArray();
            }

            protected RootNavigatorState(RootNavigatorState other)
            {
                if (other == null)
                    throw new ArgumentNullException();

                // The applicant states are shared, so the clone's children still report the source
                // root as their Parent. Since roots compare by document, IsSameState still holds
                // between them.
                Document = other.Document;

                // We could clone the applicants or use the cloned instances, but we will simply reference the same one!
                _Applicants = new INavigatorState[other._Applicants.Length];
                Array.Copy(other._Applicants, _Applicants, _Applicants.Length);
            }

            /// <summary>
            /// Factory the navigator's State getter uses for its first position.
            /// </summary>
            internal static INavigatorState Create(IDDMDocument document)
            {
                return new RootNavigatorState(document);
            }

            #region INavigatorState
            public bool IsRoot => true;

            public bool IsSameState(INavigatorState other)
            {
                var res = false;
                if (other is RootNavigatorState nav)
                {
                    // Two roots are the same position only when they wrap the same document
                    // instance.
                    res = ReferenceEquals(Document, nav.Document);
                }

                return res;
            }

            /// <summary>
            /// The root is the top of the tree and has no parent.
            /// </summary>
            public INavigatorState MoveToParent()
            {
                return null;
            }

            public INavigatorState MoveToChild(int index)
            {
                INavigatorState res = null;

                // An out-of-range index, negative included, gives null. A valid index returns the
                // stored instance, not a copy.
                if (index >= 0 && index < _Applicants.Length)
                    res = _Applicants[index];

                return res;
            }

            /// <summary>
            /// The root has no siblings and no attributes.
            /// </summary>
            public INavigatorState MoveToSibling(int index)
            {
                return null;
            }

            public INavigatorState MoveToAttribute(int index)
            {
                return null;
            }

            public INavigatorState MoveToValue(ValType type)
            {
                INavigatorState res = null;

                // Applicants are searched in ID order and the first matching value in any
                // applicant wins.
                for (var i = 0; i < _Applicants.Length && res == null; i++)
                    res = MoveToChild(i).MoveToValue(type);

                return res;
            }

            public INavigatorState Parent => null;

            /// <summary>
            /// Fixed at 0. MoveToNext then asks for sibling 1 and MoveToPrevious stops at -1, and
            /// both fail.
            /// </summary>
            public int IndexInParent => 0;

            public INavigatorState Clone()
            {
                return new RootNavigatorState(this);
            }

            /// <summary>
            /// An XPath root node has an empty name.
            /// </summary>
            public string Name => string.Empty;

            /// <summary>
            /// The text of the root is the concatenated text of all applicants, in order, as XPath
            /// string-value requires.
            /// </summary>
            public string Value
            {
                get
                {
                    var res = new StringBuilder();

                    var index = 0;
                    // index++ passes the current index and then increments it, so the loop asks
                    // for 0, 1, 2 and so on, and stops at the first null, one past the last
                    // applicant.
                    var navigator = MoveToChild(index++);
                    while (navigator != null)
                    {
                        res.Append(navigator.Value);
                        navigator = MoveToChild(index++);
                    }

                    return res.ToString();
                }
            }

            public Type ValueType => typeof(string);

            /// <summary>
            /// True when any applicant reports data below it; an empty applicant list gives false.
            /// </summary>
            public bool HasData => _Applicants.Any(x => x.HasData);

            /// <summary>
            /// The root holds no typed value, so every typed read gives null.
            /// </summary>
            public bool? ValueAsBoolean => null;

            public DateTime? ValueAsDate => null;

            public decimal? ValueAsCurrency => null;

            public double? ValueAsFloat => null;

            public int? ValueAsInteger => null;

            public ushort? ValueAsEnum => null;

            public string ValueAsString => null;

            public XPathNodeType NodeType => XPathNodeType.Root;

            public ILocation GetLocation()
            {
                return _Location.Value;
            }

            public INavigatorState MoveToLocation(ILocation location)
            {
                INavigatorState res = null;

                if (location != null)
                {
                    // Only the applicant with the location's ApplicantID is asked; a location of
                    // an unknown applicant gives null.
                    for (var i = 0; i < _Applicants.Length && res == null; i++)
                    {
                        // The cast holds because the constructors fill the array only with
                        // applicant states.
                        var nav = (ApplicantNavigatorState)_Applicants[i];
                        if (nav.IsApplicant(location.ApplicantID))
                            res = _Applicants[i].MoveToLocation(location);
                    }
                }

                return res;
            }
            #endregion

            public IDDMDocument Document { get; private set; }
        }

        /// <summary>
        /// "A" element for one applicant. Its only attribute is "id", holding the applicant ID, and
        /// its children are the structure items the document returns for that applicant.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        protected class ApplicantNavigatorState : INavigatorState
        {
            /// <summary>
            /// Top-level structure items of this applicant, read once in the constructor. Child
            /// states are built from them on each move.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly IStructureItem[] _Data;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly KeyValuePair<string, string> _Attribute;

            /// <summary>
            /// Set once by the root through the initializer. It stays null only when a state is
            /// built without it, in which case the getter computes it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private int? _IndexInParent;

            /// <summary>
            /// Always evaluates to the one-letter string "A".
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private static readonly string _Name = 'A'.ToString().Substring(0, 1).ToUpperInvariant();

            /// <summary>
            /// Parsed from the applicant ID on first use and shared with clones.
            /// </summary>
            private readonly Lazy<ILocation> _Location;

            internal ApplicantNavigatorState(INavigatorState parent, IApplicant applicant)
            {
                // Both the parent and the applicant must be non-null, or ArgumentNullException is
                // thrown.
                if (parent == null || applicant == null)
                    throw new ArgumentNullException();

                Parent = parent;
                Applicant = applicant;

                _Location = new Lazy<ILocation>(() =>
                {
                    return IDT.ParseLocation(applicant.ApplicantID.ToString());
                });

                // The value is the ID's string form; ApplicantID 2 gives id='2'.
                _Attribute = new KeyValuePair<string, string>("id", applicant.ApplicantID.ToString());

                // Document reads through Parent, so Parent must already be assigned above this
                // line.
                _Data = Document.GetDataForApplicant(applicant.ApplicantID).ToArray();
            }

            /// <summary>
            /// Copies the data array but shares the items, the location, the attribute and the
            /// parent root.
            /// </summary>
            protected ApplicantNavigatorState(ApplicantNavigatorState other)
            {
                if (other == null)
                    throw new ArgumentNullException();

                // The known index is copied, so the getter does not recompute it.
                IndexInParent = other.IndexInParent;
                Parent = other.Parent;
                Applicant = other.Applicant;
                _Location = other._Location;

                _Attribute = other._Attribute;

                _Data = new IStructureItem[other._Data.Length];
                Array.Copy(other._Data, _Data, _Data.Length);
            }

            public IApplicant Applicant { get; private set; }

            /// <summary>
            /// Used by the root to pick the applicant a location refers to.
            /// </summary>
            public bool IsApplicant(short applicantID)
            {
                return Applicant.ApplicantID == applicantID;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            protected string _DebuggerDisplay => $"{Name}[@{_Attribute.Key}='{_Attribute.Value}']";

            #region INavigatorState
            public IDDMDocument Document => Parent.Document;

            public bool IsRoot => false;

            /// <summary>
            /// The same applicant object under an equal root; the index is not compared.
            /// </summary>
            public bool IsSameState(INavigatorState other)
            {
                var res = false;
                if (other is ApplicantNavigatorState nav)
                {
                    res = ReferenceEquals(Applicant, nav.Applicant) && Parent.IsSameState(nav.Parent);
                }

                return res;
            }

            public INavigatorState MoveToParent()
            {
                return Parent;
            }

            public INavigatorState MoveToChild(int index)
            {
                INavigatorState res = null;

                // Child states are created fresh on each move, so their identity is checked by
                // position in IsSameState.
                if (index >= 0 && index < _Data.Length)
                    res = StructureNavigatorState.Create(this, _Data[index], index);

                return res;
            }

            /// <summary>
            /// Siblings are the root's other applicants, so index N is the Nth applicant in ID
            /// order.
            /// </summary>
            public INavigatorState MoveToSibling(int index)
            {
                return Parent.MoveToChild(index);
            }

            public INavigatorState MoveToAttribute(int index)
            {
                INavigatorState res = null;

                // Only index 0 exists. The new attribute state keeps IndexInParent 0, so
                // MoveToNextAttribute asks for index 1 and fails.
                if (index == 0)
                    res = new AttributeNavigatorState(this, _Attribute.Key, _Attribute.Value);

                return res;
            }

            public INavigatorState MoveToValue(ValType type)
            {
                INavigatorState res = null;

                // Searches the structure items depth-first in order; the first match wins, and
                // none gives null.
                for (var i = 0; i < _Data.Length && res == null; i++)
                    res = MoveToChild(i).MoveToValue(type);

                return res;
            }

            /// <summary>
            /// Enumerates the same single attribute that MoveToAttribute exposes.
            /// </summary>
            protected IEnumerable<KeyValuePair<string, string>> Attributes
            {
                get
                {
                    yield return _Attribute;
                }
            }

            public INavigatorState Parent { get; private set; }

            public int IndexInParent
            {
                get
                {
                    // Requires Parent to be a RootNavigatorState. The fallback takes the position
                    // in Document.Applicants as enumerated, not the ID order the root assigns.
                    if (!_IndexInParent.HasValue)
                        _IndexInParent = (Parent as RootNavigatorState).Document.Applicants.ToList().IndexOf(Applicant);

                    return _IndexInParent.Value;
                }
                // The index can be set once; later assignments are ignored.
                set
                {
                    // The first value wins, whether it came from the initializer or from the
                    // getter's fallback.
                    if (!_IndexInParent.HasValue)
                        _IndexInParent = value;
                }
            }

            public INavigatorState Clone()
            {
                return new ApplicantNavigatorState(this);
            }

            public string Name => _Name;

            public string Value
            {
                get
                {
                    // Concatenates the values of the structure children, in the same way as the
                    // root does for its applicants.
                    var res = new StringBuilder();

                    var index = 0;
                    var navigator = MoveToChild(index++);
                    while (navigator != null)
                    {
                        res.Append(navigator.Value);
                        navigator = MoveToChild(index++);
                    }

                    return res.ToString();
                }
            }

            public Type ValueType => typeof(string);

            /// <summary>
            /// An applicant holds no typed value itself; MoveToValue reaches the values below it.
            /// </summary>
            public bool? ValueAsBoolean => null;

            public DateTime? ValueAsDate => null;

            public decimal? ValueAsCurrency => null;

            public double? ValueAsFloat => null;

            public int? ValueAsInteger => null;

            public ushort? ValueAsEnum => null;

            public string ValueAsString => null;

            public XPathNodeType NodeType => XPathNodeType.Element;

            /// <summary>
            /// True when any top-level item has data, as the HasAnyData extension reports for it.
            /// </summary>
            public bool HasData => _Data.Any(x => x.HasAnyData());

            public ILocation GetLocation()
            {
                return _Location.Value;
            }

            public INavigatorState MoveToLocation(ILocation location)
            {
                INavigatorState res = null;

                // Resolves only to the applicant node itself, whatever deeper part the location
                // names.
                if (location != null && IsApplicant(location.ApplicantID))
                    res = this;

                return res;
            }
            #endregion
        }

        /// <summary>
        /// "S" element for one structure item. Its ID parts become attributes, its enum value comes
        /// from the E part or an ENUM value item, its children are the structure items the document
        /// lists under it, and its value items of ID 1 or 2 back the typed getters and MoveToValue.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        protected class StructureNavigatorState : INavigatorState
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly IStructureItem[] _Data;

            /// <summary>
            /// Filled in constructor order: ID-part attributes first, then a fallback "e", then
            /// "i".
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly KeyValuePair<string, string>[] _Attributes;

            /// <summary>
            /// Lazy, so navigation reads the value items only when a typed read, ValueType or
            /// MoveToValue needs them. Clones share the same Lazy instance.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Lazy<INavigatorState[]> _Values;

            /// <summary>
            /// Set from the first E part or from the fallback ENUM value item; null when neither
            /// exists.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly ushort? _ValueAsEnum;

            private readonly Lazy<ILocation> _Location;

            /// <summary>
            /// Returns null instead of throwing when parent or item is null, so callers can treat
            /// that like a failed move.
            /// </summary>
            internal static INavigatorState Create(INavigatorState parent, IStructureItem item, int indexInParent)
            {
                INavigatorState res = null;

                if (parent != null && item != null)
                {
                    res = new StructureNavigatorState(parent, item) { IndexInParent = indexInParent };
                }

                return res;
            }

            protected StructureNavigatorState(INavigatorState parent, IStructureItem item)
            {
                // Parent must be non-null too, because the constructor reads Document through it.
                if (item == null)
                    throw new ArgumentNullException();

                Parent = parent;
                Item = item;

                // Built on first request from the item and cached per state.
                _Location = new Lazy<ILocation>(() =>
                {
                    return Evaluation.Diagnostics.DiagnosticLocationBuilder.Builder.SetStructureItem(item).BuildLocation();
                });

                // Records which part keys have already produced an attribute; it also keeps the
                // instance number from being added twice below.
                var parts = new HashSet<PartKey>();
                var attributes = new List<KeyValuePair<string, string>>();
                foreach (var part in item.ID.GetParts)
                {
                    // Duplicate part keys are dropped: only the first part with a given key sets
                    // the enum value or adds an attribute.
                    if (parts.Add(part.Key))
                    {
                        // The enum value is taken from the E part's value.
                        if (part.Key == PartKey.E)
                            _ValueAsEnum = Conversion.ConvertToUShort(part.Val);

                        // Parts G and E give a "g" and then an "e" attribute, each holding the
                        // part value's string form.
                        attributes.Add(new KeyValuePair<string, string>(_GetAttributeName(part.Key), Conversion.ConvertToString(part.Val)));
                    }
                }

                // If still no enum value, look for any enum items
                if (!_ValueAsEnum.HasValue)
                {
                    // Falls back to the first ENUM value item with ID 1 or 2 when the ID parts
                    // carry no E part, and records it as an "e" attribute so XPath can match it
                    // like an ID-derived one.
                    var enumValue = Document.GetValues(item).FirstOrDefault(x => x.Type == ValType.ENUM && (x.ID == 1 || x.ID == 2));
                    if (enumValue != null)
                    {
                        // The attribute text is the item's ObjectString, while the enum value
                        // comes from converting its Object.
                        _ValueAsEnum = Conversion.ConvertToUShort(enumValue.Object);
                        parts.Add(PartKey.E);
                        attributes.Add(new KeyValuePair<string, string>(_GetAttributeName(PartKey.E), enumValue.ObjectString));
                    }
                }

                if (item.ID.Instance.HasValue && parts.Add(PartKey.I))
                {
                    attributes.Add(new KeyValuePair<string, string>(_GetAttributeName(PartKey.I), Conversion.ConvertToString(item.ID.Instance.Value)));
                }

                // Value items are built lazily, and only those with ID 1 or 2. Their index
                // continues after the structure children: with 3 children, value ID 1 gets index 3
                // and ID 2 gets index 4. These indexes are never reached through MoveToChild,
                // which covers only the structure children.
                _Values = new Lazy<INavigatorState[]>(() =>
                {
                    // The lambda reads _Data when it runs, which is after the constructor has
                    // finished, so the index offset uses the filled child array. A value of a type
                    // Create does not accept makes this evaluation throw.
                    return (from x in Document.GetValues(item)
                            where x.ID == 1 || x.ID == 2
                            select ValueItemNavigatorState.Create(this, x, x.ID - 1 + _Data.Length)).ToArray();
                });

                _Attributes = attributes.ToArray();
                // Children are read eagerly, so each MoveToChild on the parent also reads this
                // item's own child list from the document.
                _Data = Document.GetChildren(item).ToArray();
            }

            /// <summary>
            /// The lazy values are shared, so a clone reuses value states that are already built,
            /// and their Parent remains the source state.
            /// </summary>
            protected StructureNavigatorState(StructureNavigatorState other)
            {
                if (other == null)
                    throw new ArgumentNullException();

                IndexInParent = other.IndexInParent;
                Parent = other.Parent;
                Item = other.Item;
                _Location = other._Location;

                _Attributes = other._Attributes;

                // The child array is copied, but the items themselves are shared.
                _Data = new IStructureItem[other._Data.Length];
                Array.Copy(other._Data, _Data, _Data.Length);

                _Values = other._Values;
                _ValueAsEnum = other._ValueAsEnum;
            }

            public IStructureItem Item { get; private set; }

            /// <summary>
            /// Maps part keys to lower-case attribute names; any other key falls back to its enum
            /// name.
            /// </summary>
            private static string _GetAttributeName(PartKey part)
            {
                switch (part)
                {
                    case PartKey.E:
                        return "e";
                    case PartKey.G:
                        return "g";
                    case PartKey.ID:
                        return "id";
                    case PartKey.K:
                        return "k";
                    case PartKey.I: //Instance number
                        return "i";
                    case PartKey.T:
                        return "t";
                    default:
                        return part.ToString();
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            protected virtual string _DebuggerDisplay
            {
                get
                {
                    // Shows, for example, S[@g='3',@e='7'] in the debugger.
                    var res = new StringBuilder();
                    res.Append(Name);
                    if (Attributes.Any())
                        res.AppendFormat("[{0}]", String.Join(",", Attributes.Select(x => $"@{x.Key}='{x.Value}'").ToArray()));

                    return res.ToString();
                }
            }

            #region INavigatorState
            public IDDMDocument Document => Parent.Document;

            public bool IsRoot => false;

            public virtual bool IsSameState(INavigatorState other)
            {
                var res = false;
                if (other is StructureNavigatorState nav)
                {
                    // Structure states are rebuilt on every move, so reference equality alone
                    // would fail; the same index under the same parent counts as the same
                    // position.
                    res = ReferenceEquals(this, nav) || (IndexInParent == nav.IndexInParent && Parent.IsSameState(nav.Parent));
                }

                return res;
            }

            public INavigatorState MoveToParent()
            {
                return Parent;
            }

            public virtual INavigatorState MoveToChild(int index)
            {
                INavigatorState res = null;

                // Each call builds a new child state, which in turn reads that child's ID parts
                // and its children.
                if (index >= 0 && index < _Data.Length)
                    res = Create(this, _Data[index], index);

                return res;
            }

            /// <summary>
            /// Siblings are the parent's structure children at the given index.
            /// </summary>
            public INavigatorState MoveToSibling(int index)
            {
                return Parent.MoveToChild(index);
            }

            public INavigatorState MoveToAttribute(int index)
            {
                INavigatorState res = null;

                if (index >= 0 && index < _Attributes.Length)
                {
                    var attr = _Attributes[index];
                    // IndexInParent is set, so MoveToNextAttribute can step to index plus one.
                    res = new AttributeNavigatorState(this, attr.Key, attr.Value)
                    {
                        IndexInParent = index
                    };

                }

                return res;
            }

            public INavigatorState MoveToValue(ValType type)
            {
                INavigatorState res = null;

                // Search order is this item's own value items first, then the item's own enum
                // value for ENUM, then a depth-first walk of the structure children; the first
                // match wins.
                for (var i = 0; i < _Values.Value.Length && res == null; i++)
                    res = _Values.Value[i].MoveToValue(type);

                // An item with an enum value but no ENUM value item still answers an ENUM search
                // with itself.
                if (res == null && type == ValType.ENUM)
                {
                    // The ENUM fallback returns this structure state itself, so ValueAsEnum on it
                    // gives the value taken from the ID part or value item.
                    if (ValueAsEnum.HasValue)
                        res = this;
                }

                for (var i = 0; i < _Data.Length && res == null; i++)
                    res = MoveToChild(i).MoveToValue(type);

                return res;
            }

            protected virtual IEnumerable<KeyValuePair<string, string>> Attributes => _Attributes ?? Enumerable.Empty<KeyValuePair<string, string>>();

            public INavigatorState Parent { get; private set; }

            /// <summary>
            /// Set by Create from the child's position in the parent's _Data.
            /// </summary>
            public int IndexInParent { get; set; }

            /// <summary>
            /// Virtual, so AltJNavigatorState clones keep their own type.
            /// </summary>
            public virtual INavigatorState Clone()
            {
                return new StructureNavigatorState(this);
            }

            public virtual string Name => "S";

            public string Value
            {
                get
                {
                    var res = new StringBuilder();

                    var index = 0;
                    // As with the root and applicants, the loop stops at the first child index
                    // that gives null.
                    var navigator = MoveToChild(index++);
                    while (navigator != null)
                    {
                        res.Append(navigator.Value);
                        navigator = MoveToChild(index++);
                    }

                    return res.ToString();
                }
            }

            public virtual Type ValueType
            {
                get
                {
                    var values = _Values.Value;
                    // A single value item gives its own type; with none or several the type is
                    // reported as a node iterator.
                    return values.Length == 1 ? values[0].ValueType : typeof(System.Xml.XPath.XPathNodeIterator);
                }
            }

            /// <summary>
            /// Delegates to the HasAnyData extension on the item.
            /// </summary>
            public virtual bool HasData => Item.HasAnyData();

            public virtual bool? ValueAsBoolean
            {
                get
                {
                    // These typed getters return the first value item that has a value of that
                    // type, or null when none has.
                    return _Values.Value.Select(x => new { x, x.ValueAsBoolean }).Where(a => a.ValueAsBoolean.HasValue).Select(a => a.ValueAsBoolean).FirstOrDefault();
                }
            }

            public virtual DateTime? ValueAsDate
            {
                get
                {
                    return _Values.Value.Select(x => new { x, x.ValueAsDate }).Where(a => a.ValueAsDate.HasValue).Select(a => a.ValueAsDate).FirstOrDefault();
                }
            }

            public virtual decimal? ValueAsCurrency
            {
                get
                {
                    return _Values.Value.Select(x => new { x, x.ValueAsCurrency }).Where(a => a.ValueAsCurrency.HasValue).Select(a => a.ValueAsCurrency).FirstOrDefault();
                }
            }

            /// <summary>
            /// ValueAsFloat, ValueAsInteger and ValueAsString are not virtual, unlike the getters
            /// above, so subclasses cannot replace them.
            /// </summary>
            public double? ValueAsFloat
            {
                get
                {
                    return _Values.Value.Select(x => new { x, x.ValueAsFloat }).Where(a => a.ValueAsFloat.HasValue).Select(a => a.ValueAsFloat).FirstOrDefault();
                }
            }

            public int? ValueAsInteger
            {
                get
                {
                    return _Values.Value.Select(x => new { x, x.ValueAsInteger }).Where(a => a.ValueAsInteger.HasValue).Select(a => a.ValueAsInteger).FirstOrDefault();
                }
            }

            /// <summary>
            /// Comes from the ID part or ENUM value item chosen in the constructor, not from
            /// _Values.
            /// </summary>
            public ushort? ValueAsEnum => _ValueAsEnum;

            public string ValueAsString
            {
                get
                {
                    return _Values.Value.Select(x => new { x, x.ValueAsString }).Where(a => a.ValueAsString != null).Select(a => a.ValueAsString).FirstOrDefault();
                }
            }

            public XPathNodeType NodeType => XPathNodeType.Element;

            public ILocation GetLocation()
            {
                return _Location.Value;
            }

            public INavigatorState MoveToLocation(ILocation location)
            {
                // Locations are resolved only down to applicant level.
                throw new NotSupportedException();
            }
            #endregion
        }

        /// <summary>
        /// Structure state named "J" that compares equal by item reference and parent, rather than
        /// by index.
        /// </summary>
        protected class AltJNavigatorState : StructureNavigatorState
        {
            /// <summary>
            /// Chains to the full constructor, so a clone re-reads the ID parts and children from
            /// the document rather than sharing the source's arrays.
            /// </summary>
            protected AltJNavigatorState(AltJNavigatorState other) : this(other.Parent, other.Item)
            {
                // The index is copied after the chained constructor, which leaves it at 0.
                IndexInParent = other.IndexInParent;
            }

            internal AltJNavigatorState(INavigatorState parent, IStructureItem item) : base(parent, item)
            {
            }

            #region INavigatorState
            public override bool IsSameState(INavigatorState other)
            {
                var res = false;
                if (other is AltJNavigatorState nav)
                {
                    // Compared by item reference and parent, not by index, unlike the base class.
                    res = Parent.IsSameState(other.Parent) && ReferenceEquals(Item, nav.Item);
                }

                return res;
            }

            public override INavigatorState Clone()
            {
                return new AltJNavigatorState(this);
            }

            /// <summary>
            /// Replaces the base name "S" with "J".
            /// </summary>
            public override string Name => _Name;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private static readonly string _Name = 'J'.ToString().Substring(0, 1).ToUpperInvariant();
            #endregion
        }

        /// <summary>
        /// "V" element for one value item, with "id", "type" and "input" attributes. Concrete
        /// subclasses expose the typed value that matches the item's ValType.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        protected abstract class ValueItemNavigatorState : INavigatorState
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly KeyValuePair<string, string>[] _Attributes;

            private readonly Lazy<ILocation> _Location;

            internal ValueItemNavigatorState(INavigatorState parent, IValueItem item)
            {
                // A null parent or item throws ArgumentNullException.
                if (parent == null || item == null)
                    throw new ArgumentNullException();

                Parent = parent;
                Item = item;

                _Location = new Lazy<ILocation>(() =>
                {
                    return Evaluation.Diagnostics.DiagnosticLocationBuilder.Builder.SetValueItem(item).BuildLocation();
                });

                // Attribute texts are the ToString forms of ID, Type and Input, so type holds the
                // ValType name, such as DATE.
                _Attributes = new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("id", item.ID.ToString()),
                    new KeyValuePair<string, string>("type", item.Type.ToString()),
                    new KeyValuePair<string, string>("input", item.Input.ToString())
                };
            }

            /// <summary>
            /// Chains to the full constructor, which rebuilds the attributes; the copy below then
            /// replaces them with the source's entries.
            /// </summary>
            protected ValueItemNavigatorState(ValueItemNavigatorState other) : this(other.Parent, other.Item)
            {
                // The index is copied here, because the chained constructor leaves it at 0.
                IndexInParent = other.IndexInParent;
                _Attributes = new KeyValuePair<string, string>[other._Attributes.Length];
                Array.Copy(other._Attributes, _Attributes, _Attributes.Length);
            }

            /// <summary>
            /// Throws for UNDEFINED or any unlisted type rather than returning null, so a document
            /// value of such a type stops the lazy value list from building.
            /// </summary>
            public static INavigatorState Create(INavigatorState parent, IValueItem item, int indexInParent)
            {
                INavigatorState res = null;

                if (parent != null && item != null)
                {
                    // The subclass follows the item's declared Type. For example, a DATE item gets
                    // a DateValueItemNavigatorState, whose ValueAsDate casts the item to
                    // IValueDate.
                    switch (item.Type)
                    {
                        case ValType.BOOL:
                            res = new BooleanValueItemNavigatorState(parent, item) { IndexInParent = indexInParent };
                            break;

                        case ValType.DATE:
                            res = new DateValueItemNavigatorState(parent, item) { IndexInParent = indexInParent };
                            break;

                        case ValType.DECIMAL:
                            res = new CurrencyValueItemNavigatorState(parent, item) { IndexInParent = indexInParent };
                            break;

                        case ValType.FLOAT:
                            res = new FloatValueItemNavigatorState(parent, item) { IndexInParent = indexInParent };
                            break;

                        case ValType.INTEGER:
                            res = new IntegerValueItemNavigatorState(parent, item) { IndexInParent = indexInParent };
                            break;

                        case ValType.ENUM:
                            res = new EnumValueItemNavigatorState(parent, item) { IndexInParent = indexInParent };
                            break;

                        case ValType.STRING:
                            res = new StringValueItemNavigatorState(parent, item) { IndexInParent = indexInParent };
                            break;

                        case ValType.UNDEFINED:
                        default:
                            throw new InvalidOperationException();
                    }
                }

                return res;
            }

            #region INavigatorState
            public INavigatorState Parent { get; private set; }

            /// <summary>
            /// Set by Create from the ID-based offset after the parent's structure children.
            /// </summary>
            public int IndexInParent { get; set; }

            public IValueItem Item { get; private set; }

            public abstract INavigatorState Clone();

            public IDDMDocument Document => Parent.Document;

            public bool IsRoot => false;

            /// <summary>
            /// The same value item object under an equal parent.
            /// </summary>
            public bool IsSameState(INavigatorState other)
            {
                var res = false;
                if (other is ValueItemNavigatorState nav)
                {
                    res = Parent.IsSameState(nav.Parent) && ReferenceEquals(Item, nav.Item);
                }

                return res;
            }

            public INavigatorState MoveToParent()
            {
                return Parent;
            }

            /// <summary>
            /// Value items are leaves and have no children.
            /// </summary>
            public INavigatorState MoveToChild(int index)
            {
                return null;
            }

            public INavigatorState MoveToSibling(int index)
            {
                // Asks the parent's child list, which holds only structure items, using this
                // node's index.
                return Parent.MoveToChild(index);
            }

            public INavigatorState MoveToAttribute(int index)
            {
                INavigatorState res = null;

                // Indexes 0 to 2 give id, type and input; any other index gives null.
                if (index >= 0 && index < _Attributes.Length)
                {
                    var attr = _Attributes[index];
                    res = new AttributeNavigatorState(this, attr.Key, attr.Value)
                    {
                        IndexInParent = index
                    };
                }

                return res;
            }

            public INavigatorState MoveToValue(ValType type)
            {
                // A value node matches only its own type; it has no children to search.
                return type == Item.Type ? this : null;
            }

            protected IEnumerable<KeyValuePair<string, string>> Attributes => _Attributes ?? Enumerable.Empty<KeyValuePair<string, string>>();

            /// <summary>
            /// Every value item has the same name; its type shows in the "type" attribute.
            /// </summary>
            public string Name => "V";

            /// <summary>
            /// Null when the item holds no object; otherwise its ToString form, so formatting
            /// follows the stored type.
            /// </summary>
            public string Value => Item.Object != null ? Item.Object.ToString() : null;

            public abstract Type ValueType { get; }

            /// <summary>
            /// Maps a ValType to its CLR type, with string for UNDEFINED and any other unlisted
            /// type. The mapped types match the ValueType overrides of the subclasses.
            /// </summary>
            internal static Type ItemValTypeToType(ValType valtype)
            {
                switch (valtype)
                {
                    case ValType.BOOL:
                        return typeof(bool);
                    case ValType.DATE:
                        return typeof(DateTime);
                    case ValType.DECIMAL:
                        return typeof(decimal);
                    case ValType.FLOAT:
                        return typeof(double);
                    case ValType.INTEGER:
                        return typeof(int);
                    case ValType.ENUM:
                        return typeof(ushort);
                    default:
                        return typeof(string);
                }
            }

            /// <summary>
            /// Delegates to the HasAnyData extension on the value item.
            /// </summary>
            public virtual bool HasData => Item.HasAnyData();

            /// <summary>
            /// Each subclass overrides only the getter for its own type; the others stay null.
            /// </summary>
            public virtual bool? ValueAsBoolean => null;

            public virtual DateTime? ValueAsDate => null;

            public virtual decimal? ValueAsCurrency => null;

            public virtual double? ValueAsFloat => null;

            public virtual int? ValueAsInteger => null;

            public virtual ushort? ValueAsEnum => null;

            public virtual string ValueAsString => null;

            /// <summary>
            /// Value items are reported as elements, not as text nodes.
            /// </summary>
            public XPathNodeType NodeType => XPathNodeType.Element;

            public ILocation GetLocation()
            {
                return _Location.Value;
            }

            public INavigatorState MoveToLocation(ILocation location)
            {
                // Locations are resolved only through the root and applicants.
                throw new NotSupportedException();
            }
            #endregion

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            protected virtual string _DebuggerDisplay
            {
                get
                {
                    // Shows, for example, V[@id='1',@type='DATE',@input='...'] in the debugger.
                    var res = new StringBuilder();
                    res.Append(Name);
                    if (Attributes.Any())
                        res.AppendFormat("[{0}]", String.Join(",", Attributes.Select(x => $"@{x.Key}='{x.Value}'").ToArray()));

                    return res.ToString();
                }
            }
        }

        /// <summary>
        /// State for BOOL items, built by ValueItemNavigatorState.Create.
        /// </summary>
        protected class BooleanValueItemNavigatorState : ValueItemNavigatorState
        {
            internal BooleanValueItemNavigatorState(INavigatorState parent, IValueItem item) : base(parent, item)
            {
            }

            protected BooleanValueItemNavigatorState(BooleanValueItemNavigatorState other) : base(other)
            {
            }

            #region INavigatorState
            public override INavigatorState Clone()
            {
                return new BooleanValueItemNavigatorState(this);
            }

            public override Type ValueType => typeof(bool);

            /// <summary>
            /// The as-cast gives null for an item of another runtime type, so the getter returns
            /// null rather than throwing.
            /// </summary>
            public override bool? ValueAsBoolean => (Item as IValueBoolean)?.Value;
            #endregion
        }

        /// <summary>
        /// State for DATE items; it backs the navigator's ValueAsDateTime.
        /// </summary>
        protected class DateValueItemNavigatorState : ValueItemNavigatorState
        {
            internal DateValueItemNavigatorState(INavigatorState parent, IValueItem item) : base(parent, item)
            {
            }

            protected DateValueItemNavigatorState(DateValueItemNavigatorState other) : base(other)
            {
            }

            #region INavigatorState
            public override INavigatorState Clone()
            {
                return new DateValueItemNavigatorState(this);
            }

            public override Type ValueType => typeof(DateTime);

            public override DateTime? ValueAsDate => (Item as IValueDate)?.Value;
            #endregion
        }

        /// <summary>
        /// State for DECIMAL items, exposed as currency.
        /// </summary>
        protected class CurrencyValueItemNavigatorState : ValueItemNavigatorState
        {
            internal CurrencyValueItemNavigatorState(INavigatorState parent, IValueItem item) : base(parent, item)
            {
            }

            protected CurrencyValueItemNavigatorState(CurrencyValueItemNavigatorState other) : base(other)
            {
            }

            #region INavigatorState
            public override INavigatorState Clone()
            {
                return new CurrencyValueItemNavigatorState(this);
            }

            public override Type ValueType => typeof(decimal);

            /// <summary>
            /// The navigator's ValueAsDouble falls back to this value when no float value exists.
            /// </summary>
            public override decimal? ValueAsCurrency => (Item as IValueDecimal)?.Value;
            #endregion
        }

        /// <summary>
        /// State for FLOAT items.
        /// </summary>
        protected class FloatValueItemNavigatorState : ValueItemNavigatorState
        {
            internal FloatValueItemNavigatorState(INavigatorState parent, IValueItem item) : base(parent, item)
            {
            }

            protected FloatValueItemNavigatorState(FloatValueItemNavigatorState other) : base(other)
            {
            }

            #region INavigatorState
            public override INavigatorState Clone()
            {
                return new FloatValueItemNavigatorState(this);
            }

            public override Type ValueType => typeof(double);

            /// <summary>
            /// The navigator's ValueAsDouble reads this first.
            /// </summary>
            public override double? ValueAsFloat => (Item as IValueFloat)?.Value;
            #endregion
        }

        /// <summary>
        /// State for INTEGER items; the navigator's ValueAsInt reads only this.
        /// </summary>
        protected class IntegerValueItemNavigatorState : ValueItemNavigatorState
        {
            internal IntegerValueItemNavigatorState(INavigatorState parent, IValueItem item) : base(parent, item)
            {
            }

            protected IntegerValueItemNavigatorState(IntegerValueItemNavigatorState other) : base(other)
            {
            }

            #region INavigatorState
            public override INavigatorState Clone()
            {
                return new IntegerValueItemNavigatorState(this);
            }

            public override Type ValueType => typeof(int);

            public override int? ValueAsInteger => (Item as IValueInteger)?.Value;
            #endregion
        }

        /// <summary>
        /// State for ENUM items.
        /// </summary>
        protected class EnumValueItemNavigatorState : ValueItemNavigatorState
        {
            internal EnumValueItemNavigatorState(INavigatorState parent, IValueItem item) : base(parent, item)
            {
            }

            protected EnumValueItemNavigatorState(EnumValueItemNavigatorState other) : base(other)
            {
            }

            #region INavigatorState
            public override INavigatorState Clone()
            {
                return new EnumValueItemNavigatorState(this);
            }

            public override Type ValueType => typeof(ushort);

            /// <summary>
            /// Gives null when the item is not an IValueEnum.
            /// </summary>
            public override ushort? ValueAsEnum => (Item as IValueEnum)?.Value;
            #endregion
        }

        /// <summary>
        /// State for STRING items.
        /// </summary>
        protected class StringValueItemNavigatorState : ValueItemNavigatorState
        {
            internal StringValueItemNavigatorState(INavigatorState parent, IValueItem item) : base(parent, item)
            {
            }

            protected StringValueItemNavigatorState(StringValueItemNavigatorState other) : base(other)
            {
            }

            #region INavigatorState
            public override INavigatorState Clone()
            {
                return new StringValueItemNavigatorState(this);
            }

            public override Type ValueType => typeof(string);

            /// <summary>
            /// Gives null when the item is not an IValueString.
            /// </summary>
            public override string ValueAsString => (Item as IValueString)?.Value;
            #endregion
        }

        /// <summary>
        /// Attribute node built on demand from a name and value pair of its owning element. It has
        /// no children, attributes or values of its own.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        protected class AttributeNavigatorState : INavigatorState
        {
            internal AttributeNavigatorState(INavigatorState parent, string name, string value)
            {
                // Attribute names must be non-blank; a value may be null, in which case HasData is
                // false.
                if (parent == null || String.IsNullOrWhiteSpace(name))
                    throw new ArgumentNullException();

                Parent = parent;
                Name = name;
                Value = value;
            }

            /// <summary>
            /// Chains to the checking constructor, so a clone rechecks the parent and name before
            /// the index is copied.
            /// </summary>
            protected AttributeNavigatorState(AttributeNavigatorState other) : this(other.Parent, other.Name, other.Value)
            {
                IndexInParent = other.IndexInParent;
            }

            #region INavigatorState
            public IDDMDocument Document => Parent.Document;

            public bool IsRoot => false;

            public bool IsSameState(INavigatorState other)
            {
                var res = false;
                if (other is AttributeNavigatorState nav)
                {
                    // Attributes carry no identity of their own, so name and value under the same
                    // parent decide equality.
                    res = Parent.IsSameState(nav.Parent) && String.Equals(Name, nav.Name) && Value == nav.Value;
                }

                return res;
            }

            public INavigatorState MoveToParent()
            {
                return Parent;
            }

            /// <summary>
            /// Attributes have no children.
            /// </summary>
            public INavigatorState MoveToChild(int index)
            {
                return null;
            }

            /// <summary>
            /// Siblings of an attribute are the parent's other attributes, which gives
            /// MoveToNextAttribute its index-based walk.
            /// </summary>
            public INavigatorState MoveToSibling(int index)
            {
                return Parent.MoveToAttribute(index);
            }

            /// <summary>
            /// Attributes carry no attributes of their own.
            /// </summary>
            public INavigatorState MoveToAttribute(int index)
            {
                return null;
            }

            /// <summary>
            /// Value searches never stop on an attribute.
            /// </summary>
            public INavigatorState MoveToValue(ValType type)
            {
                return null;
            }

            public INavigatorState Parent { get; private set; }

            /// <summary>
            /// Set by the owning element when the element tracks attribute positions; otherwise it
            /// stays 0.
            /// </summary>
            public int IndexInParent { get; set; }

            public INavigatorState Clone()
            {
                return new AttributeNavigatorState(this);
            }

            /// <summary>
            /// The attribute name, as given by the owning element; for example "id" or "e".
            /// </summary>
            public string Name { get; private set; }

            public string Value { get; private set; }

            public Type ValueType => typeof(string);

            /// <summary>
            /// An empty string still counts as data; only null does not.
            /// </summary>
            public bool HasData => Value != null;

            public bool? ValueAsBoolean => null;

            public DateTime? ValueAsDate => null;

            public decimal? ValueAsCurrency => null;

            public double? ValueAsFloat => null;

            public int? ValueAsInteger => null;

            public ushort? ValueAsEnum => null;

            /// <summary>
            /// The attribute text is available only through Value; ValueAsString stays null.
            /// </summary>
            public string ValueAsString => null;

            public XPathNodeType NodeType => XPathNodeType.Attribute;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string _DebuggerDisplay => $"Attribute: Name = '{Name}', Value = '{Value}'";

            public ILocation GetLocation()
            {
                // Attributes report the location of the element they belong to.
                return Parent.GetLocation();
            }

            public INavigatorState MoveToLocation(ILocation location)
            {
                // Attributes do not resolve locations.
                return null;
            }
            #endregion
        }

        /// <summary>
        /// Contract that every node type implements. Move methods return the target state, or null
        /// when there is none, and the navigator swaps in only a non-null result. Typed getters
        /// return null when the node has no value of that type.
        /// </summary>
        protected interface INavigatorState
        {
            IDDMDocument Document { get; }

            bool IsRoot { get; }

            /// <summary>
            /// Implementations compare with states of a matching type and check parents
            /// recursively.
            /// </summary>
            bool IsSameState(INavigatorState other);

            INavigatorState MoveToParent();

            INavigatorState MoveToChild(int index);

            /// <summary>
            /// The index is into the parent's children, or into the parent's attributes when the
            /// receiver is an attribute.
            /// </summary>
            INavigatorState MoveToSibling(int index);

            INavigatorState MoveToAttribute(int index);

            INavigatorState MoveToValue(ValType type);

            INavigatorState Parent { get; }

            /// <summary>
            /// Position within the parent; it drives MoveToNext, MoveToPrevious and
            /// MoveToNextAttribute.
            /// </summary>
            int IndexInParent { get; }

            /// <summary>
            /// Returns a state at the same position that can be held independently of the source.
            /// </summary>
            INavigatorState Clone();

            string Name { get; }

            XPathNodeType NodeType { get; }

            string Value { get; }

            Type ValueType { get; }

            bool HasData { get; }

            bool? ValueAsBoolean { get; }

            DateTime? ValueAsDate { get; }

            decimal? ValueAsCurrency { get; }

            double? ValueAsFloat { get; }

            int? ValueAsInteger { get; }

            ushort? ValueAsEnum { get; }
            string ValueAsString { get; }

            /// <summary>
            /// Location used to report where the current node sits in the document.
            /// </summary>
            ILocation GetLocation();
            /// <summary>
            /// Only the root and applicants resolve locations. Structure and value items throw
            /// NotSupportedException, and attributes return null.
            /// </summary>
            INavigatorState MoveToLocation(ILocation location);
        }
    }
}
