/*
 * Collects diagnostics in an append-only list: Add drops nulls, and Clear and Remove always throw,
 * so entries only build up. AddRange and the static Append snapshot the source with ToList before
 * adding, so passing a bag's own contents into it does not break enumeration. IsReadOnly is a
 * plain settable flag that Add does not check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BRINEMEX.Infrastructure.DDM
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class SimpleDiagnosticBag : IDiagnosticBag
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<IDiagnostic> _Bag = new List<IDiagnostic>();

        public void Add(IDiagnostic item)
        {
            if (item == null) return;
            _Bag.Add(item);
        }

        public void Clear()
        {
            throw new InvalidOperationException();
        }

        public bool Contains(IDiagnostic item)
        {
            if (item == null) return false;

            foreach (var otherDiagnostic in _Bag)
            {
                // A match uses the stored diagnostic's Equals, so two distinct instances can still
                // count as the same.
                if (otherDiagnostic.Equals(item)) return true;
            }

            return false;
        }

        public void CopyTo(IDiagnostic[] array, int arrayIndex)
        {
            _Bag.CopyTo(array, arrayIndex);
        }

        public int Count => _Bag.Count;

        public bool IsReadOnly { get; set; }

        public bool Remove(IDiagnostic item)
        {
            throw new InvalidOperationException();
        }

        public IEnumerator<IDiagnostic> GetEnumerator()
        {
            return _Bag.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay => $"Count: {_Bag.Count}";

        public void AddRange(IEnumerable<IDiagnostic> diagnostics)
        {
            if (diagnostics == null) return;

            // The snapshot lets this bag's own enumeration be passed in without a
            // collection-modified error.
            foreach (var diag in diagnostics.ToList())
            {
                Add(diag);
            }
        }

        public static void Append(IDiagnosticBag from, IDiagnosticBag to)
        {
            if (from == null || to == null) return;

            // The source is copied first, so from and to can be the same bag.
            foreach (var diag in from.ToList())
            {
                to.Add(diag);
            }
        }
    }
}
