/*
 * Implements the nodes of a keyword trie whose keys are compared case-insensitively and whose
 * tokens are sorted by their first character into applicant, keyword, enum, instance and
 * jurisdiction terms. Building goes through AddChild, which tokenizes a key and, for each token,
 * reuses or creates a child via AddTokenizedChild, TermToType, the subclass's IsValidChild and
 * CreateChildNode. Searching goes through LookupTerm, which tries the node itself, then an exact
 * child, then a type-specific walk that subclasses override. Each node keeps its children twice,
 * in an ordered list and in a key dictionary, and AddTokenizedChild fills both together so they
 * stay in step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BRINEMEX.Infrastructure.Extensions;

namespace BRINEMEX.Keywords.Trie
{
    /// <summary>
    /// Abstract base of the node kinds; values attached to a node are kept in insertion order, with
    /// duplicates and nulls allowed.
    /// </summary>
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public abstract class BaseTrieNode<TValue> where TValue : class
    {
        /// <summary>
        /// A null parent marks the top of the tree: Ancestors stops there, and FullPath leaves that
        /// topmost node out.
        /// </summary>
        protected BaseTrieNode(BaseTrieNode<TValue> parent, string key)
        {
            Parent = parent;
            Key = key;
        }

        /// <summary>
        /// Counts the ancestors of the deepest leaf below this node, measured from the top of the
        /// tree and not from this node. Example: for root→foo→bar, bar has the ancestors foo and
        /// root, so root.Depth and foo.Depth are both 2; a leaf has no descendants and returns 0.
        /// </summary>
        public int Depth
        {
            get
            {
                // Recomputed on every call by walking the whole subtree.
                var leaves = this.Descendants.Where(x => x.IsLeaf);
                if (!leaves.Any())
                {
                    return 0;
                }
                else
                {
                    return leaves.Select(x => x.Ancestors.Count()).Max();
                }
            }
        }

        /// <summary>
        /// Yields the path from just below the topmost node down to this node, e.g. foo, bar for
        /// the node bar under root→foo. The root has no ancestors to skip, so its path is the root
        /// alone.
        /// </summary>
        public IEnumerable<BaseTrieNode<TValue>> FullPath
        {
            get
            {
                foreach (var ancestor in this.Ancestors.Reverse().Skip(1))
                {
                    yield return ancestor;
                }
                yield return this;
            }
        }

        /// <summary>
        /// Resolves one token relative to this node, in priority order. First comes the node itself
        /// if it matches, so a repeated token keeps the search in place. Next comes a child with
        /// the same key, compared case-insensitively. Last comes a search chosen by the token's
        /// type. KeywordTrie.Lookup calls this once per token for each node in its current set, and
        /// an empty result ends that branch.
        /// </summary>
        public virtual IEnumerable<BaseTrieNode<TValue>> LookupTerm(string term)
        {
            BaseTrieNode<TValue> child = null;
            var l = new List<BaseTrieNode<TValue>>();
            if (this.Matches(term))
            {
                l.Add(this);
            }
            else if (_ChildrenLookup.TryGetValue(term, out child))
            {
                l.Add(child);
            }
            else
            {
                // Root-typed terms, which are null or empty, fall through the switch and produce
                // nothing.
                switch (BaseTrieNode<TValue>.TermToType(term))
                {
                    case TrieNodeTermType.Applicant:
                        l.AddRange(LookupApplicantTerm(term));
                        break;
                    case TrieNodeTermType.Keyword:
                        l.AddRange(LookupKeywordTerm(term));
                        break;
                    case TrieNodeTermType.KeywordEnum:
                        l.AddRange(LookupEnumTerm(term));
                        break;
                    case TrieNodeTermType.Instance:
                        l.AddRange(LookupInstanceTerm(term));
                        break;
                    case TrieNodeTermType.Jurisdiction:
                        l.AddRange(LookupJurisdictionTerm(term));
                        break;
                }
            }
            return l;
        }

        /// <summary>
        /// Applicant terms are passed up the parent chain to RootTrieNode, whose override tests its
        /// applicant children, so an applicant token resolves against the root from any depth.
        /// </summary>
        protected virtual IEnumerable<BaseTrieNode<TValue>> LookupApplicantTerm(string term)
        {
            return this.Parent.LookupApplicantTerm(term);
        }

        /// <summary>
        /// Searches this subtree depth-first for nodes whose key equals the term, and stops
        /// descending at a match, so a keyword token can skip any number of levels. Example: with
        /// root→a→x→bar stored, Lookup of bar finds bar without naming a or x.
        /// </summary>
        protected virtual IEnumerable<BaseTrieNode<TValue>> LookupKeywordTerm(string term)
        {
            if (BaseTrieNode<TValue>._KeyComparer.Equals(term, Key))
            {
                yield return this;
            }
            else
            {
                foreach (var node in _Children)
                {
                    foreach (var terminal in node.LookupKeywordTerm(term))
                    {
                        yield return terminal;
                    }
                }
            }
        }

        /// <summary>
        /// Looks only one level down: each KeywordEnum child decides for itself, and EnumTrieNode's
        /// override yields the child when it matches, including through the E0 default.
        /// </summary>
        protected virtual IEnumerable<BaseTrieNode<TValue>> LookupEnumTerm(string term)
        {
            return _Children
                .Where(x => x.TermType == TrieNodeTermType.KeywordEnum)
                .SelectMany(x => x.LookupEnumTerm(term))
                ;
        }

        /// <summary>
        /// Passes the term to children whose TermType value is greater than this node's; the base
        /// version adds no node of its own, so results come only from subclass overrides further
        /// down.
        /// </summary>
        protected virtual IEnumerable<BaseTrieNode<TValue>> LookupInstanceTerm(string term)
        {
            return _Children
                .Where(x => x.TermType > this.TermType)
                .SelectMany(x => x.LookupInstanceTerm(term))
                ;
        }

        /// <summary>
        /// Follows the same walk as LookupInstanceTerm, for jurisdiction tokens.
        /// </summary>
        protected virtual IEnumerable<BaseTrieNode<TValue>> LookupJurisdictionTerm(string term)
        {
            return _Children
                .Where(x => x.TermType > this.TermType)
                .SelectMany(x => x.LookupJurisdictionTerm(term))
                ;
        }

        /// <summary>
        /// Gives the key to use when copying this node for the term: the node's own key if the term
        /// is this type's default key, otherwise the term. Example: an enum node E5 matched by E0
        /// gives E5, and a node E0 matched by E7 gives E7.
        /// </summary>
        public virtual bool TryMatch(string term, out string key)
        {
            key = null;
            if (this.Matches(term))
            {
                key = this.IsDefaultKey(term) ? this.Key : term;
            }
            return key != null;
        }

        /// <summary>
        /// Creates or reuses one node per token and returns the deepest node reached, or this node
        /// when the key has no tokens. If the current node cannot take a token, the walk ends and
        /// the rest is dropped: foo..J1..bar from the root stops at J1, because jurisdiction nodes
        /// accept no children.
        /// </summary>
        public virtual BaseTrieNode<TValue> AddChild(string key)
        {
            BaseTrieNode<TValue> node = this;
            foreach (var token in KeywordTrie.Tokenize(key))
            {
                var child = node.AddTokenizedChild(token);
                if (child == null)
                {
                    break;
                }
                node = child;
            }
            return node;
        }

        /// <summary>
        /// Returns this node for a token equal to its own key, so foo..foo yields a single foo
        /// node. Otherwise it returns the existing child, or a new one when the type is allowed. It
        /// returns null when the type is rejected or no node is created, which makes AddChild stop.
        /// </summary>
        protected BaseTrieNode<TValue> AddTokenizedChild(string key)
        {
            BaseTrieNode<TValue> node = null;
            if (_KeyComparer.Equals(key, this.Key))
            {
                node = this;
            }
            else if (!_ChildrenLookup.TryGetValue(key, out node))
            {
                var type = BaseTrieNode<TValue>.TermToType(key);
                if (IsValidChild(type))
                {
                    node = CreateChildNode(key, type);
                    if (node != null)
                    {
                        _ChildrenLookup.Add(key, node);
                        _Children.Add(node);
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// Maps a term type to its node class; Root-typed tokens produce null, and enum tokens go
        /// through EnumTrieNode.Create.
        /// </summary>
        protected BaseTrieNode<TValue> CreateChildNode(string key, TrieNodeTermType type)
        {
            BaseTrieNode<TValue> node = null;
            switch (type)
            {
                case TrieNodeTermType.Applicant:
                    node = new ApplicantTrieNode<TValue>(this, key);
                    break;
                case TrieNodeTermType.Keyword:
                    node = new KeywordTrieNode<TValue>(this, key);
                    break;
                case TrieNodeTermType.KeywordEnum:
                    node = EnumTrieNode<TValue>.Create(this, key);
                    break;
                case TrieNodeTermType.Instance:
                    node = new InstanceTrieNode<TValue>(this, key);
                    break;
                case TrieNodeTermType.Jurisdiction:
                    node = new JurisdictionTrieNode<TValue>(this, key);
                    break;
            }
            return node;
        }

        public IEnumerable<BaseTrieNode<TValue>> Children
        {
            get { return _Children; }
        }

        /// <summary>
        /// Matches on an exact key, or on the same term type with a default key on either side.
        /// Keyword nodes have no default key, so for them this reduces to case-insensitive key
        /// equality.
        /// </summary>
        internal virtual bool Matches(string term)
        {
            return _KeyComparer.Equals(term, Key)
                || (BaseTrieNode<TValue>.TermToType(term) == this.TermType && this.MatchesDefault(term))
                ;
        }

        /// <summary>
        /// Enum, instance and jurisdiction nodes override this with E0, I0 and J0.
        /// </summary>
        protected virtual bool IsDefaultKey(string term)
        {
            return false;
        }

        protected virtual bool MatchesDefault(string term)
        {
            return this.IsDefaultKey(Key) || this.IsDefaultKey(term);
        }

        /// <summary>
        /// Lists in pre-order, each child followed by its own descendants, and is recomputed on
        /// every enumeration.
        /// </summary>
        public IEnumerable<BaseTrieNode<TValue>> Descendants
        {
            get
            {
                return Children.SelectMany(x => x.AsEnumerable().Concat(x.Descendants));
            }
        }

        public IEnumerable<BaseTrieNode<TValue>> Ancestors
        {
            get
            {
                BaseTrieNode<TValue> ancestor = this.Parent;
                while (ancestor != null)
                {
                    yield return ancestor;
                    ancestor = ancestor.Parent;
                }
            }
        }

        public BaseTrieNode<TValue> Parent { get; private set; }

        public string Key { get; private set; }

        public abstract TrieNodeTermType TermType { get; }

        public bool IsLeaf
        {
            get { return this._Children.Count == 0; }
        }

        /// <summary>
        /// When this is false, AddValue discards values silently; the root uses this.
        /// </summary>
        public virtual bool AcceptsValues
        {
            get { return true; }
        }

        public abstract bool IsValidChild(TrieNodeTermType termType);

        public void AddValue(TValue value)
        {
            if (this.AcceptsValues)
            {
                this._Values.Add(value);
            }
        }

        public IEnumerable<TValue> Values
        {
            get { return _Values; }
        }

        protected static TrieNodeTermType TermToType(string term)
        {
            var type = TrieNodeTermType.Root;
            if (!string.IsNullOrEmpty(term))
            {
                type = TrieNodeTermType.Keyword;
                var t = term.Substring(1);
                if (t.Span(c => Char.IsDigit(c)) == t.Length || t.Length == 0)
                {
                    switch (term[0])
                    {
                        case 'A':
                        case ApplicantTrieNode.Prefix:
                            type = TrieNodeTermType.Applicant;
                            break;
                        case EnumTrieNode.Prefix:
                            type = TrieNodeTermType.KeywordEnum;
                            break;
                        case InstanceTrieNode.Prefix:
                            type = TrieNodeTermType.Instance;
                            break;
                        case JurisdictionTrieNode.Prefix:
                            type = TrieNodeTermType.Jurisdiction;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    if (term == AnyEnumTrieNode.ANY_ENUM)
                    {
                        type = TrieNodeTermType.KeywordEnum;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Shows the type, the key and, for inner nodes, the subtree size; the count walks the full
        /// subtree on each display.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected virtual string _DebuggerDisplay
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("{0} {1}", TermType, Key);
                if (Children.Any())
                {
                    sb.AppendFormat(", {0} nodes", Descendants.Count());
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Case-insensitive ordinal index of direct children, so Foo and foo share one child.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected readonly IDictionary<string, BaseTrieNode<TValue>> _ChildrenLookup = new Dictionary<string, BaseTrieNode<TValue>>(_KeyComparer);

        /// <summary>
        /// Insertion-ordered children, which fix the order of Descendants, keyword searches and
        /// both writers' output.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IList<BaseTrieNode<TValue>> _Children = new List<BaseTrieNode<TValue>>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<TValue> _Values = new List<TValue>();

        /// <summary>
        /// Comparer used for key equality, default-key tests and the child index.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static readonly StringComparer _KeyComparer = StringComparer.OrdinalIgnoreCase;

        protected static StringComparer KeyComparer = StringComparer.InvariantCultureIgnoreCase;
        protected static Regex _RgxSeparator = new Regex(Regex.Escape(".."));
    }

    /// <summary>
    /// Non-generic base of the static helper classes, such as EnumTrieNode, that hold a node kind's
    /// prefix, default key and MakeKey.
    /// </summary>
    internal abstract class BaseTrieNode
    {
    }
}
