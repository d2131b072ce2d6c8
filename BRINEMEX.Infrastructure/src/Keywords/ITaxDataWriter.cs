namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Provides stream-like write access to a sequence of tax data items.
    /// </summary>
    public interface ITaxDataWriter
    {
        /// <summary>
        /// Writes a data item to the underlying stream
        /// </summary>
        bool Write(ITaxDataItem data);
    }
}
