/*
 * A string-keyed ConcurrentDictionary serving as a conversion context. Add keeps a value that is
 * already non-null, AddOrUpdate never overwrites with null, and reading a key that does not exist
 * stores a null entry for it.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace Modules.T1.Conversions.AFR
{
	public class ModuleContext : IConversionContext
	{
		public void Add(string key, object value) 
		{
			// On an existing key the current value survives unless it is null: Add("k", 2) after
			// Add("k", 1) leaves 1.
			Items.AddOrUpdate(key, value,
						(k, current) => current ?? value);
		}

		public void AddOrUpdate(string key, object value)
		{
			// A null value leaves the current one in place, so setting the indexer to null cannot
			// clear an entry.
			Items.AddOrUpdate(key, value,
						(k, current) => value ?? current);
		}

		public dynamic Get(string key)
		{
			// GetOrAdd inserts null for a missing key, so a plain read adds that key to what the
			// enumerator returns.
			return Items.GetOrAdd(key, (object)null);
		}

		public dynamic this[string key] { get => Get(key); set => AddOrUpdate(key, value); }

		private readonly ConcurrentDictionary<string, object> Items = new ConcurrentDictionary<string, object>();

		public IEnumerator<KeyValuePair<string, dynamic>> GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}
}
