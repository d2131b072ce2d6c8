namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// Defines a single option of an enum set
    /// </summary>
    public interface IEnumOptionDefinition
    {
        /// <summary>
        /// A ushort, so option values range from 0 to 65535.
        /// </summary>
        ushort Value { get; }
        string Text { get; }
    }
}
