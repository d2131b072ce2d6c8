using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BRINEMEXWrapperLibrary
{
    /// <summary>
    /// A mutable <see cref="ILookup{TKey,TElement}"/>
    /// </summary>
    public class SimpleLookup<TKey, TElement> : ILookup<TKey, TElement>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly IDictionary<TKey, LookupEntry> _Lookup;

		/// <summary>
		/// Initializes a new instance of the <see cref="SimpleLookup{TKey, TElement}"/> class.
		/// </summary>
		public SimpleLookup() 
		    : this(comparer: null)
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleLookup{TKey, TElement}"/> class with the specified key comparer.
        /// </summary>
        /// <param name="comparer">An <see cref="IEqualityComparer{T}"/> to compare keys.</param>
        public SimpleLookup(IEqualityComparer<TKey> comparer)
        {
            // A null comparer makes the dictionary use the default equality comparer for TKey, so
            // the parameterless constructor gets default key equality. A null key still throws on
            // Add.
            _Lookup = new Dictionary<TKey, LookupEntry>(comparer);
        }

        /// <summary>
        /// Add elements to a key's association
        /// </summary>
        /// <param name="key">The value's key</param>
        /// <param name="element">The value being associated with <paramref name="key"/></param>
        public void Add(TKey key, TElement element)
        {
            // Add and AddRange share this find-or-create step, so a key appears in the table once
            // and later calls append to the same entry.
            LookupEntry entry = null;

			// Lookup a LookupEntry by the key, or create a new one
			if (!_Lookup.TryGetValue(key, out entry))
			{
				entry = new LookupEntry(key);
				_Lookup.Add(key, entry);
			}

			// Add the element we are given
			entry.Add(element);
        }

        /// <summary>
        /// Add a collection of elements to a key's association
        /// </summary>
        /// <param name="key">The value's key</param>
        /// <param name="collection">The values being associated with <paramref name="key"/></param>
        public void AddRange(TKey key, IEnumerable<TElement> collection)
        {
            LookupEntry entry = null;

			// Lookup a LookupEntry by the key, or create a new one
			if (!_Lookup.TryGetValue(key, out entry))
			{
				entry = new LookupEntry(key);
				_Lookup.Add(key, entry);
			}

			// Add the element we are given
			entry.AddRange(collection);
        }

        /// <summary>
        /// Removes the value under a speciic key from the lookup table
        /// </summary>
        /// <param name="key">The value's key to remove</param>
        /// <returns>True if the value was removed, false otherwise</returns>
        public bool Remove(TKey key)
        {
            // Removing a key drops every element under it at once; there is no way to remove a
            // single element.
            return _Lookup.Remove(key);
        }

        #region ILookup<TKey, TElement> Members

        /// <summary>
        /// Gets the collection of <typeparamref name="TElement"/> for 
        /// a given <paramref name="key"/>.
        /// </summary>
        /// <param name="key">A key associated with some values.</param>
        /// <returns>A possibly empty collection of <typeparamref name="TElement"/>.</returns>
        /// <remarks>
        /// Because Lookup<TKey, TElement> is immutable, an
        /// empty collection of TElements will be returned when <paramref name="key"/>
        /// is not found. As such, you should check that at least one item exists in the
        /// IEnumerable<TElement> that is returned.
        /// </remarks>
        public IEnumerable<TElement> this[TKey key]
        {
            // The entry itself is returned, not a copy. Enumerating it while Add is called for the
            // same key will throw, because the underlying List is modified.
            get 
			{
				LookupEntry entry;

				if (_Lookup.TryGetValue(key, out entry))
				{
					return entry;
				}

                // A missing key yields an empty sequence rather than throwing, so an empty result
                // cannot tell "absent" from "present with no elements". Contains makes that
                // distinction.
                return Enumerable.Empty<TElement>();
			}
        }

        /// <summary>
        /// Gets a count of the number of <typeparamref name="TKey"/>/<typeparamref name="TElement"/> 
        /// associations are stored in this lookup table
        /// </summary>
        public int Count
        {
            get 
			{
				// This counts keys, not elements: two elements under one key give a Count of 1.
				return _Lookup.Count;
			}
        }

        /// <summary>
        /// Returns true if the given key has associated values
        /// </summary>
        /// <param name="key">Key to check.</param>
        /// <returns></returns>
        public bool Contains(TKey key)
        {
            // This is true for a key created through AddRange with an empty collection, even
            // though that key has no elements.
            return _Lookup.ContainsKey(key);
        }

        #endregion

        #region IEnumerable<IGrouping<TKey,TElement>> Members

        /// <summary>
        /// Enumerates over the keys and value collections associated with this lookup 
        /// table
        /// </summary>
        /// <returns></returns>
        public IEnumerator<IGrouping<TKey, TElement>> GetEnumerator()
        {
            // Entries are yielded in dictionary order, which is not guaranteed to be insertion
            // order.
            return _Lookup.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// A collection of a keys association values
        /// </summary>
        public class LookupEntry : IGrouping<TKey, TElement>
        {
            private readonly List<TElement> _Elements = new List<TElement>();

            /// <summary>
            /// Initializes this instance with a given key
            /// </summary>
            /// <param name="key"></param>
            public LookupEntry(TKey key)
            {
                this.Key = key;
            }

            /// <summary>
            /// Gets the key associated with this entry
            /// </summary>
            public TKey Key { get; private set; }

            /// <summary>
            /// Add a value to the internal values collection
            /// </summary>
            /// <param name="element">The element to add to the collection</param>
            public void Add(TElement element)
            {
                _Elements.Add(element);
            }

            public void AddRange(IEnumerable<TElement> collection)
            {
                _Elements.AddRange(collection);
            }

            #region IEnumerable<TElement> Members

            public IEnumerator<TElement> GetEnumerator()
            {
                return _Elements.GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _Elements.GetEnumerator();
            }

            #endregion

            #region Object Members

            // The behavior of these two methods are primarily geared towards
            // using the LookupEntry class in a Dictionary<TKey, TVal>

            public override int GetHashCode()
            {
                // A null Key throws here; the lookup never creates a null key, because Dictionary
                // rejects it first.
                return this.Key.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                LookupEntry entry = obj as LookupEntry;
                if (entry == null)
                {
                    return false;
                }

                // Equality compares hash codes only, so two entries whose distinct keys happen to
                // share a hash code compare equal.
                return entry.GetHashCode() == this.GetHashCode();
            }

            #endregion
        }
    }
}
