/*
 * Lets a hand-built set of LINQ to XML nodes be handed to code that expects an XPathNodeIterator.
 * Nodes are added first and turned into navigators, and MoveNext then steps through the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BRINEMEX.IO.Tools
{
    public class XFragmentIterator : XPathNodeIterator
    {
        public List<XPathNavigator> Nodes { get; } = new List<XPathNavigator>();
        /// <summary>
        /// Starting at -1 makes the first MoveNext land on index 0 and keeps Add allowed until
        /// then.
        /// </summary>
        private int _Position = -1;

        public XFragmentIterator() { }
        /// <summary>
        /// Each navigator is cloned and the position is copied, so the copy continues from the same
        /// point on its own.
        /// </summary>
        public XFragmentIterator(XFragmentIterator other) { Nodes.AddRange(other.Nodes.Select(n => n.Clone())); _Position = other._Position; }

        /// <summary>
        /// Null nodes are skipped, and adding after MoveNext has been called throws.
        /// </summary>
        public void Add(XNode node) { if (IterationStarted) { throw new InvalidOperationException(nameof(IterationStarted)); }; var navigator = node?.CreateNavigator(); if (navigator != null) { Nodes.Add(navigator); } }

        public bool IterationStarted => _Position > -1;

        public override XPathNavigator Current
        {
            get
            {
                // Before the first MoveNext or past the end, Current is null. Otherwise a fresh
                // clone is returned, so callers cannot move the stored navigator.
                if (_Position < 0 || _Position >= Count) { return default; }
                return Nodes[_Position]?.Clone();
            }
        }

        public override int CurrentPosition => _Position;

        public override XPathNodeIterator Clone() { return new XFragmentIterator(this); }
        public override bool MoveNext() { return ++_Position < Nodes.Count; }

        public override int Count => Nodes.Count;
    }
}
