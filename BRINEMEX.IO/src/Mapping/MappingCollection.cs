/*
 * Stores compiled mappings. Named ones are kept in a dictionary keyed by name without regard to
 * case, and unnamed ones in a list. Enumeration yields the unnamed mappings first, then the named
 * ones.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace BRINEMEX.IO.Mapping {
	public class MappingCollection : IEnumerable<CompiledMapping> {
		/// <summary>
		/// Returns a Clone of the stored mapping rather than the instance itself. An unknown key
		/// throws KeyNotFoundException.
		/// </summary>
		public CompiledMapping this[string key] => _NamedMappings[key]?.Clone();

		public MappingCollection AddMapping(CompiledMapping mapping) {

			if (null != mapping) {
				if (null != mapping.Name) {
					// The update callback keeps any existing non-null entry, so the first mapping
					// added under a name, in any letter case, wins.
					_NamedMappings.AddOrUpdate(mapping.Name, mapping, (name, current) => current ?? mapping);
				} else {
					_AnonymousMappings.Add(mapping);
				}
			}
			return this;
		}

		public CompiledMapping GetOrAddMapping(string key, Func<string, CompiledMapping> valueFactory) => _NamedMappings.GetOrAdd(key, valueFactory);

		public IEnumerator<CompiledMapping> GetEnumerator() {
			IEnumerable<CompiledMapping> mappings = _AnonymousMappings.Concat(_NamedMappings.Values);

			return mappings.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		#region Fields...

		private readonly IList<CompiledMapping> _AnonymousMappings = new List<CompiledMapping>();
		private readonly ConcurrentDictionary<string, CompiledMapping> _NamedMappings = new ConcurrentDictionary<string, CompiledMapping>(StringComparer.OrdinalIgnoreCase);

		#endregion Fields...
	}
}
