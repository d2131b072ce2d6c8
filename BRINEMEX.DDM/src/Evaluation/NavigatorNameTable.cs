/*
 * Forwards atomization to an inner NameTable, so equal names resolve to one shared string instance
 * that can be compared by reference. GetOrAdd returns an existing atom or adds a new one, and
 * Empty atomizes the empty string on first use and then caches it.
 */
using System.Xml;

namespace BRINEMEX.DDM.Evaluation
{
    internal class NavigatorNameTable : XmlNameTable
    {
        protected readonly NameTable _NameTable = new NameTable();

        public override string Add(string array)
        {
            return _NameTable.Add(array);
        }

        public override string Add(char[] array, int offset, int length)
        {
            return _NameTable.Add(array, offset, length);
        }

        public override string Get(string array)
        {
            return _NameTable.Get(array);
        }

        public override string Get(char[] array, int offset, int length)
        {
            return _NameTable.Get(array, offset, length);
        }

        private string _Empty;
        internal string Empty { get {
                if (_Empty == null)
                {
                    _Empty = GetOrAdd(string.Empty);
                }

                return _Empty;
            } }

        /// <summary>
        /// The lookup runs first, so an existing atom is returned rather than added again.
        /// </summary>
        internal string GetOrAdd(string array)
        {
            return Get(array) ?? Add(array);
        }
    }
}
