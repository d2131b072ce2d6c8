/*
 * Adds an item only when both the list and the item are non-null; otherwise nothing happens.
 */
using System.Collections.Generic;

namespace Modules.T2.Conversions.AFR.Extensions
{
    public static class ListExtensions
    {
        public static void CheckedAdd<TValue>(this List<TValue> list, TValue item) where TValue : class
        {
            if (list == null || item == null)
                return;
            list.Add(item);
        }
    }
}
