/*
 * String value item with a regex, a mask and optional minimum and maximum lengths.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueString : IValueItem
    {
        string Value { get; }
        string Regex { get; }
        string Mask { get; }
        int? MinLength { get; }
        int? MaxLength { get; }
    }
}
