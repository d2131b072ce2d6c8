/*
 * Two holders for a named global value. GlobalItem fixes its key, text value, shared flag, value
 * type and optional expression at construction. GlobalLive exposes the same members but has a
 * settable value and a Link to an IGlobalHelper. Its CleanUp clears both, so the object can be
 * reused with its key, type and expression unchanged.
 */
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
    internal class GlobalItem : IGlobalItem
    {
        private readonly string key;
        private readonly string val;
        private readonly bool shared;
        private readonly ValType type;
        private readonly IExpression expression;

        public GlobalItem(string key, string value, bool shared, ValType type, IExpression expression)
        {
            this.key = key;
            val = value;
            this.shared = shared;
            this.type = type;
            this.expression = expression;
        }

        public string Key => key;

        public string Val => val;

        public bool Shared => shared;

        public ValType Type => type;

        public IExpression Expression => expression;
    }

    internal class GlobalLive : IGlobalLive, IGlobalItem
    {
        private readonly string key;
        private readonly bool shared;
        private readonly ValType type;
        private readonly IExpression expression;
        private string val;

        /// <summary>
        /// Only the key is required. By default the value and expression are null, the item is not
        /// shared and its type is String.
        /// </summary>
        public GlobalLive(string key, string value = null, bool shared = false, ValType type = ValType.String, IExpression expression = null)
        {
            this.key = key;
            val = value;
            this.shared = shared;
            this.type = type;
            this.expression = expression;
            Link = null;
        }

        public string Key => key;

        public string Val
        {
            get { return val; }
            set { val = value; }
        }

        public bool Shared => shared;

        public ValType Type => type;

        public IExpression Expression => expression;

        public IGlobalHelper Link { get; set; }

        /// <summary>
        /// Clears Link, then Val. The key, shared flag, type and expression are readonly and are
        /// kept.
        /// </summary>
        public void CleanUp()
        {
            Link = null;
            Val = null;
        }
    }
}
