/*
 * Immutable keyed resource value whose ValType tag travels with an untyped object value; the
 * constructor does not compare value with type, so readers rely on Type to interpret Value.
 */
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
    public class ResourceItem : IResourceItem
    {
        private readonly string key;
        private readonly ValType type;
        private readonly object value;

        public ResourceItem(string key, ValType type, object value)
        {
            this.key = key;
            this.type = type;
            this.value = value;
        }

        public string Key => this.key;

        public ValType Type => this.type;

        public object Value => this.value;
    }
}
