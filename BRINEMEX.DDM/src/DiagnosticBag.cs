/*
 * Add-only diagnostic collection over a ConcurrentQueue, so concurrent Add calls are allowed and
 * enumeration yields items in insertion order. Null items are dropped on Add, and Clear and Remove
 * always throw InvalidOperationException, so nothing added can be taken out. AddRange and the
 * static Append first copy their source into a list, then add each item through the target's Add.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.DDM
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class DiagnosticBag : IDiagnosticBag
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ConcurrentQueue<IDiagnostic> _Bag = new ConcurrentQueue<IDiagnostic>();

        public void Add(IDiagnostic item)
        {
            if (item != null)
            {
                this._Bag.Enqueue(item);
            }
        }

        public void Clear()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Uses each stored diagnostic's own Equals rather than DiagnosticEqualityComparer; a null
        /// item is never found.
        /// </summary>
        public bool Contains(IDiagnostic item)
        {
            if (item != null)
            {
                foreach (IDiagnostic diag in this._Bag)
                {
                    if (diag.Equals(item))
                    {
                        // once found, stop searching
                        return true;
                    }
                }
            }
            return false;
        }

        public void CopyTo(IDiagnostic[] array, int arrayIndex)
        {
            this._Bag.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return this._Bag.Count;
            }
        }

        public bool IsReadOnly { get; set; }

        public bool Remove(IDiagnostic item)
        {
            throw new InvalidOperationException();
        }

        public IEnumerator<IDiagnostic> GetEnumerator()
        {
            // ConcurrentQueue enumerates a moment-in-time snapshot, so items added during
            // iteration are not seen and no exception is raised.
            return _Bag.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void AddRange(IEnumerable<IDiagnostic> diagnostics)
        {
            if (diagnostics != null)
            {
                // Materializing first means a lazy source is evaluated once, before any item is
                // added.
                foreach (IDiagnostic diag in diagnostics.ToList())
                {
                    this.Add(diag);
                }
            }
        }

        public static void Append(IDiagnosticBag from, IDiagnosticBag to)
        {
            if (from != null && to != null)
            {
                foreach (IDiagnostic diag in from.ToList())
                {
                    to.Add(diag);
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay
        {
            get
            {
                return String.Format(@"Count: {0}", this._Bag.Count);
            }
        }
    }
}
