/*
 * Holds a fixed row of text slots, each tied to a name through a FieldMapping, that are filled one
 * slot per line of a text and written back out as lines. The constructor builds the name-to-index
 * and index-to-name maps and sizes the slot array once. The name indexer looks the name up and
 * then goes through the integer indexer, which is the only place that checks bounds. Parse is the
 * constructor followed by AddRaw, and Serialize reads the slots in order through GetFields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BRINEMEX.IO.Tools
{
    /// <summary>
    /// Maps numbered text lines to named fields; the slot count is one more than the highest index
    /// given to a non-blank name.
    /// </summary>
    public class FlatFields
    {
        public class FieldMapping
        {
            public string Name { get; set; }
            public Int32 Index { get; set; }

            /// <summary>
            /// Mappings hash and compare by Index alone, so two mappings with the same index and
            /// different names count as equal.
            /// </summary>
            public override int GetHashCode()
            {
                return this.Index;
            }

            public override bool Equals(object obj)
            {
                return GetHashCode().Equals(obj?.GetHashCode());
            }
        }

        private FlatFields() { }

        public FlatFields(IEnumerable<String> fields) : this(fields?.Select((f, index) => new FieldMapping { Name = f, Index = index })) { }

        public FlatFields(IEnumerable<FieldMapping> map)
        {
            foreach (FieldMapping m in map)
            {
                // Blank names are skipped, yet later names keep their original
                // positions as indexes.
                if (!String.IsNullOrWhiteSpace(m.Name))
                {
                    // A repeated name keeps its last index and a repeated index keeps its last
                    // name; the array size comes from the names' final indexes only.
                    this.NameToIndexMap[m.Name] = m.Index;
                    this.IndexToNameMap[m.Index] = m.Name;
                }
            }
            // Sized by the highest index: with names at indexes 0 and 5 only, Data has length 6.
            this.Data = new String[this.NameToIndexMap.Count == 0 ? 0 : Math.Max(0, this.NameToIndexMap.Values.Max() + 1)];
        }

        private readonly String[] Data;

        private readonly IDictionary<String, Int32> NameToIndexMap = new Dictionary<String, Int32>();
        private readonly IDictionary<Int32, String> IndexToNameMap = new Dictionary<Int32, String>();

        public String this[String key]
        {
            get
            {
                // An unknown name reads as null, and writing to it changes nothing.
                return NameToIndexMap.TryGetValue(key, out Int32 index) ? this[index] : null;
            }
            set
            {
                if (NameToIndexMap.TryGetValue(key, out Int32 index)) { this[index] = value; }
            }
        }

        public String this[Int32 index]
        {
            get
            {
                // Indexes out of range, negative ones included, read as null and silently ignore
                // writes.
                return index >= 0 && index < this.Data.Length ? this.Data[index] : null;
            }
            set
            {
                if (index >= 0 && index < this.Data.Length) { this.Data[index] = value; }
            }
        }

        public void AddRaw(String source)
        {
            // Line i of the source goes into slot i. Lines past the last slot are dropped, and
            // slots past the last line keep their earlier values.
            using (StringReader reader = new StringReader(source))
            {
                String line;
                Int32 index = 0;
                while ((line = reader.ReadLine()) != null)
                {
                    this[index] = line;
                    ++index;
                }
            }
        }

        public static FlatFields Parse(IEnumerable<String> fields, String source)
        {
            FlatFields result = new FlatFields(fields);
            result.AddRaw(source);
            return result;
        }

        public static FlatFields Parse(IEnumerable<FieldMapping> map, String source)
        {
            FlatFields result = new FlatFields(map);
            result.AddRaw(source);
            return result;
        }

        public String Serialize()
        {
            StringBuilder result = new StringBuilder();
            using (StringWriter writer = new StringWriter(result))
            {
                // Every slot, named or not, becomes one line ended by WriteLine's newline. A null
                // slot gives an empty line, and other values lose surrounding whitespace.
                foreach (String field in GetFields()) { writer.WriteLine(field); }
            }
            return result.ToString();
        }

        protected IEnumerable<String> GetFields()
        {
            foreach (String field in this.Data)
            {
                yield return field?.Trim() ?? String.Empty;
            }
            yield break;
        }
    }
}
