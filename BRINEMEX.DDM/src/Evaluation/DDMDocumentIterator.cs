/*
 * Iterates a fixed array of navigators, each cloned on construction so that later moves of the
 * caller's navigators do not shift this iterator. Clone builds a new iterator from the same array,
 * cloning each navigator again. The copy starts before the first node and does not keep the
 * current position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Evaluation
{
    internal class DDMDocumentIterator : XPathNodeIterator
    {
        #region Constructor

        internal DDMDocumentIterator() : base()
        {
            _Nodes = new XPathNavigator[0];
        }


        protected DDMDocumentIterator(DDMDocumentIterator other) : this(other._Nodes)
        {

        }

        protected DDMDocumentIterator(IEnumerable<XPathNavigator> nodes) : base()
        {
            _Nodes = nodes.Select(x => x.Clone()).ToArray();
        }


        /// <summary>
        /// Navigators that are not XPathNavigator instances are silently dropped by OfType.
        /// </summary>
        internal DDMDocumentIterator(IEnumerable<IDDMDocumentNavigator> navigators)
            : this(navigators.OfType<XPathNavigator>())
        {
        }

        #endregion

        #region XPathNodeIterator

        public override XPathNodeIterator Clone()
        {
            return new DDMDocumentIterator(this);
        }

        public override XPathNavigator Current
        {
            get
            {
                // This returns null before the first MoveNext, when the index is -1, and after the
                // end.
                return _Current >= 0 && _Current < _Nodes.Length ? _Nodes[_Current] : null;
            }
        }

        /// <summary>
        /// Before any MoveNext the index is -1, so the position is 0.
        /// </summary>
        public override int CurrentPosition { get { return _Current < _Nodes.Length ? _Current + 1 : _Nodes.Length; } }

        public override bool MoveNext()
        {
            // Stops advancing at Length, so after the end CurrentPosition equals Count and Current
            // returns null. Position 1 is the first node.
            return _Current < _Nodes.Length && (++_Current) < _Nodes.Length;
        }

        public override int Count { get { return this._Nodes.Length; } }
        #endregion


        private readonly XPathNavigator[] _Nodes;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _Current = -1;
    }
}
