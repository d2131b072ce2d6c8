using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation
{
    /// <summary>
    /// Empty node set class that returns an empty node set
    /// </summary>
    internal class EmptyNodeIterator : XPathNodeIterator
    {
        /// <summary>
        /// A new instance each call, so callers never share iterator state.
        /// </summary>
        static internal EmptyNodeIterator GetEmpty()
        {
            return new EmptyNodeIterator();
        }

        public override XPathNodeIterator Clone()
        {
            return GetEmpty();
        }

        public override bool MoveNext()
        { return false; }   // We are empty, never having anything...

        /// <summary>
        /// Current is always null because MoveNext never succeeds.
        /// </summary>
        public override XPathNavigator Current => null;

        public override int CurrentPosition => 0;

        public EmptyNodeIterator() { }
    }
}
