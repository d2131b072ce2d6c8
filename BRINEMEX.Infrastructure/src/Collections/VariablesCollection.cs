/*
 * Stores string variables by name in a concurrent dictionary and exposes them through the full
 * IDictionary<String, String> interface, with every member passing straight through to that one
 * private field. Copies and bulk loads go through AddRange, which adds one pair at a time. ToXML
 * can rewrite each key and value through caller selectors into a new dictionary. FormatToXML then
 * turns the resulting dictionary into a variables element with one variable element per entry.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BRINEMEX.Infrastructure.Collections
{
    public class VariablesCollection : IDictionary<String, String>
    {
        private const String _TagVariables = "variables";
        private const String _TagVariable = "variable";
        private const String _TagName = "name";
        private const String _TagValue = "value";

        
        /// <summary>
        /// Typed as IDictionary, so Add goes through the interface form, which throws
        /// ArgumentException on an existing key, while the indexer setter overwrites it; a null key
        /// throws ArgumentNullException either way.
        /// </summary>
        private readonly IDictionary<String, String> _Variables = new ConcurrentDictionary<String, String>();


        public VariablesCollection()
        {
        }

        /// <summary>
        /// A null source gives an empty collection instead of an exception.
        /// </summary>
        public VariablesCollection(VariablesCollection other)
        {
            if (other != null)
            {
                this.AddRange(other);
            }
        }

        /// <summary>
        /// Pairs are added one at a time, so a duplicate key throws part way through and the pairs
        /// added before it stay in place.
        /// </summary>
        public void AddRange(IEnumerable<KeyValuePair<String, String>> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException();
            }

            foreach (KeyValuePair<String, String> pair in collection)
            {
                this.Add(pair);
            }
        }


        #region - IDictionary<String, String> -

        public void Add(String key, String value)
        {
            _Variables.Add(key, value);
        }

        public Boolean ContainsKey(String key)
        {
            return _Variables.ContainsKey(key);
        }

        public ICollection<String> Keys
        {
            get { return _Variables.Keys; }
        }

        public Boolean Remove(String key)
        {
            return _Variables.Remove(key);
        }

        public Boolean TryGetValue(String key, out String value)
        {
            return _Variables.TryGetValue(key, out value);
        }

        public ICollection<String> Values
        {
            get { return _Variables.Values; }
        }

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException; use TryGetValue when the key may be
        /// absent.
        /// </summary>
        public String this[String key]
        {
            get
            {
                return _Variables[key];
            }
            set
            {
                _Variables[key] = value;
            }
        }

        #endregion


        #region - ICollection<KeyValuePair<String, String>> -

        public void Add(KeyValuePair<String, String> item)
        {
            _Variables.Add(item);
        }

        public void Clear()
        {
            _Variables.Clear();
        }

        public Boolean Contains(KeyValuePair<String, String> item)
        {
            return _Variables.Contains(item);
        }

        public void CopyTo(KeyValuePair<String, String>[] array, Int32 arrayIndex)
        {
            _Variables.CopyTo(array, arrayIndex);
        }

        public Int32 Count
        {
            get { return _Variables.Count; }
        }

        public Boolean IsReadOnly
        {
            get { return _Variables.IsReadOnly; }
        }

        public Boolean Remove(KeyValuePair<String, String> item)
        {
            return _Variables.Remove(item);
        }

        #endregion

        #region - IEnumerable<KeyValuePair<String, String>> -

        public IEnumerator<KeyValuePair<String, String>> GetEnumerator()
        {
            return _Variables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Variables.GetEnumerator();
        }

        #endregion


        /// <summary>
        /// Both selectors are null, so entries are written with their stored keys and values.
        /// </summary>
        public virtual XElement ToXML()
        {
            return this.ToXML(null, null);
        }

        /// <summary>
        /// Example: with keySelector k =&gt; k.ToUpper(), keys "a" and "A" project to the same key
        /// and ToDictionary throws ArgumentException before any XML is built.
        /// </summary>
        public XElement ToXML(Func<String, String> keySelector, Func<String, String> valueSelector = null)
        {
            var dict = _Variables;

            // Without selectors the live dictionary is formatted directly and no copy is made.
            if (keySelector != null || valueSelector != null)
            {
                dict = _Variables.ToDictionary(
                    pair => (keySelector != null) ? keySelector(pair.Key) : pair.Key,
                    pair => (valueSelector != null) ? valueSelector(pair.Value) : pair.Value
                );
            }

            return this.FormatToXML(dict);
        }
        
        /// <summary>Formats the variable collection into the XML representation
        /// that is used by calc.dll to read the variables into memory.</summary>
        protected virtual XElement FormatToXML(IDictionary<String, String> variables)
        {
            // A null value in any entry, including one produced by valueSelector, makes the
            // XAttribute constructor throw ArgumentNullException.
            if (variables == null)
            {
                throw new ArgumentNullException();
            }

            //<variables>
            //  <variable name="VESTB" value="0"/>
            //  <variable name="Queb" value="0"/>
            //</variables>

            return new XElement(_TagVariables,
                variables.Select(x => new XElement(_TagVariable,
                    new XAttribute(_TagName, x.Key),
                    new XAttribute(_TagValue, x.Value)
                ))
            );
        }
    }
}
