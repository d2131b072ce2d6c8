namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// An extension to the ITaxDataItem interface to define the current
    /// instance of a given data item.
    /// </summary>
    public interface IInstantiableTaxDataItem : ITaxDataItem
    {
        /// <summary>
        /// Defines the instance of a given keyword or group.
        /// 
        /// If null, refers to the first available instance of a data item
        /// (as defined by ITaxDataItem.Instance)
        /// </summary>
        int? Instance { get; set; }
    }
}
