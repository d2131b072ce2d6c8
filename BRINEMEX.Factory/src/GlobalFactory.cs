/*
 * Builds the global-value objects behind IGlobalLive, IGlobalValue and IGlobalItem, either copying
 * fields from an existing item or taking them as explicit arguments, and maps CLR types to
 * ValType. The methods share no state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Factory.Objects;

namespace BRINEMEX.Factory
{
    public static class GlobalFactory
    {
        public static IGlobalLive Create(IGlobalItem source, string value = null)
        {
            // A non-null value overrides source.Val, while passing null keeps the item's own
            // value.
            return new GlobalLive(
                source.Key, 
                value ?? source.Val, 
                source.Shared,
                source.Type,
                source.Expression
                );
        }

        public static IGlobalValue Value(string key, object value, ValType type)
        {
            return new GlobalValue(key, value, type);
        }

        public static IEnumerable<IGlobalItem> ReadOnlyGlobals(IEnumerable<IGlobalItem> source)
        {
            // Each source item is copied field by field into a new GlobalItem in a fresh list,
            // enumerating source once.
            var result = new List<IGlobalItem>();
            foreach (var item in source)
                result.Add(new GlobalItem(
                    item.Key, 
                    item.Val, 
                    item.Shared,
                    item.Type,
                    item.Expression
                    ));
            return result;
        }

        public static IGlobalLive CreateCustom(string key, string value, bool shared, ValType type, IExpression exp)
        {
            return new GlobalLive(key, value, shared, type, exp);
        }

        /// <summary>
        /// Nullable and plain forms map to the same ValType, e.g. typeof(int?) reaches the Int
        /// check and returns ValType.Int.
        /// </summary>
        public static ValType GetType(Type type)
        {
            if (type == typeof(bool) || type == typeof(bool?))
                return ValType.Bool;
            if (type == typeof(decimal) || type == typeof(decimal?))
                return ValType.Decimal;
            if (type == typeof(DateTime) || type == typeof(DateTime?))
                return ValType.Date;
            if (type == typeof(ushort) || type == typeof(ushort?))
                return ValType.KeyRef;
            if (type == typeof(double) || type == typeof(double?))
                return ValType.Float;
            // short and int both give Int, whereas ushort was already mapped to KeyRef above.
            if (type == typeof(int) || type == typeof(int?) || type == typeof(short) || type == typeof(short?))
                return ValType.Int;
            if (type == typeof(string))
                return ValType.Text;
            // Any other type, such as long, float or object, gives ValType.None.
            return ValType.None;
        }
    }
}
