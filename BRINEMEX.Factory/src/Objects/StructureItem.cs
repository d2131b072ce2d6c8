/*
 * Structure node holding an identifier, an optional occurrence limit, a relevance, child items,
 * value items, expressions and validation rules, each sequence copied into an array at
 * construction. Its flag properties and filtering methods return fixed results whatever the state:
 * Static and Template are true, IsRelevant is false, FilterSelf returns false and FilteredChildren
 * is empty for any context.
 */
using BRINEMEX.Infrastructure.Interfaces;
using System.Collections.Generic;
using System.Diagnostics;
using BRINEMEX.Utilities.Tools;
using System.Linq;
using BRINEMEX.Infrastructure;

namespace BRINEMEX.Factory.Objects
{
    [DebuggerDisplay ("{GetDebuggerDisplay(),nq}")]
    class StructureItem : IStructureItem
    {
        private readonly Identifier id;
        private readonly short? maxOccurs;
        private readonly IRelevance relevance;
        private readonly IStructureItem[] children;
        private readonly IValueItem[] values;
        private readonly IExpression[] expressions;
        private readonly IValidationProperty[] rules;

        /// <summary>
        /// _children must not be null, since ToArray is called on it directly; null values,
        /// expressions and rules become empty arrays and a null relevance becomes
        /// EmptyRLC.Instance.
        /// </summary>
        internal StructureItem(Identifier _id, short? _maxOccurs, IRelevance _relevance, 
            IEnumerable<IStructureItem> _children, IEnumerable<IValueItem> _values = null,
            IEnumerable<IExpression> _expressions = null, IEnumerable<IValidationProperty> _rules = null)
        {
            this.id = _id;
            this.maxOccurs = _maxOccurs;
            this.relevance = _relevance ?? EmptyRLC.Instance;
            // Copying to arrays means later changes to the passed sequences do not affect this
            // item, and lazy sequences are enumerated once, here.
            this.children = _children.ToArray();
            this.values = (_values != null ? _values.ToArray() : new IValueItem[0]);
            this.expressions = (_expressions != null ? _expressions.ToArray() : new IExpression[0]);
            this.rules = (_rules != null ? _rules.ToArray() : new IValidationProperty[0]);
        }

        public bool Static => true;

        public Identifier ID => this.id;

        public bool Template => true;

        public bool IsRelevant => false;

        public short? MaxOccurs => this.maxOccurs;

        public IRelevance Relevance => this.relevance;

        public IEnumerable<IStructureItem> Children => this.children;

        public IEnumerable<IValueItem> Values => this.values;

        public IEnumerable<IExpression> Expressions => this.expressions;

        public IEnumerable<IValidationProperty> Rules => this.rules;

        public bool FilterSelf(IRelevanceContext context)
        {
            return false;
        }

        public IEnumerable<IStructureItem> FilteredChildren(IRelevanceContext context)
        {
            return Enumerable.Empty<IStructureItem>();
        }

        /// <summary>
        /// Debugger label is the identifier as formatted by Print.
        /// </summary>
        private string GetDebuggerDisplay()
        {
            return this.ID.Print();
        }
    }
}
