using System.Collections.Generic;


namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines a top level maintainable element within a BRINEMEX file
    /// </summary>
    public interface ITaxDataItem
    {
        /// <summary>
        /// A one-character code telling keyword items apart from group items.
        /// </summary>
        char Type { get; }
        /// <summary>
        /// A null Instance means the first available instance, as IInstantiableTaxDataItem
        /// describes.
        /// </summary>
        int? Instance { get; }
        IEnumerable<ITaxDataItem> Children { get; }
    }
}
