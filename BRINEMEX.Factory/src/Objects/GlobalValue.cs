/*
 * Holds a keyed value of any object type tagged with a ValType; the key and type are fixed while
 * the value can be replaced.
 */
using System;
using System.Diagnostics;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects 
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    internal class GlobalValue : IGlobalValue
    {
        private readonly ValType type;
        private readonly string key;
        private object val;

        public GlobalValue(string key, object value, ValType type)
        {
            this.type = type;
            this.key = key;
            val = value;
        }

        public ValType Type => type;

        public string Key => key;

        public object Value
        {
            get { return val; }
            set { val = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay => String.Format("{0} - {1} : {2}", Key, Conversion.ConvertToString(Value), Type.ToString());

    }
}
