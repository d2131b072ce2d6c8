/*
 * Provides one shared ITaxDataItem with no content: an undefined type, null identifier and flags,
 * and no children, so callers can enumerate Children without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRINEMEX.Infrastructure.Keywords
{
    public sealed class EmptyTaxDataItem : ITaxDataItem
    {
        private EmptyTaxDataItem()
        { }

        private static readonly ITaxDataItem _Empty = new EmptyTaxDataItem();
        public static ITaxDataItem Empty => _Empty;
        
        public Char Type => TaxItemType.Undefined;
        public Int32? Instance => null;

        public IEnumerable<ITaxDataItem> Children => Enumerable.Empty<ITaxDataItem>();

        public Int64? pkID => null;
        public Boolean? IsRemoved => null;
    }
}
