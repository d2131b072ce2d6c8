namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Provides stream-like read access to a sequence of tax data items.
    /// </summary>
    public interface ITaxDataReader
    {
        /// <summary>
        /// Reads the next data item from the underlying stream.
        /// Returns null once end of file is reached.
        /// </summary>
        ITaxDataItem Read();
    }
}
