/*
 * Live string value that makes the value, regex, mask and both length limits of IValueString
 * settable.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueLiveString : IValueString
    {
        new string Value { get; set; } //dynamic
        new string Regex { get; set; } //dynamic
        new string Mask { get; set; } //dynamic
        new int? MinLength { get; set; } //dynamic
        new int? MaxLength { get; set; } //dynamic
    }
}
