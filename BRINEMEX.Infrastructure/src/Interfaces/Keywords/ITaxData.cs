/*
 * Flat record whose members, including the removal marker, are all exposed as strings.
 */
namespace BRINEMEX.Infrastructure.Interfaces.Keywords
{
    public interface ITaxData
    {
        string Type { get; }
        string K { get; }
        string G { get; }
        string E { get; }
        string I { get; }
        string Field1 { get; }
        string Field2 { get; }
        string OtherText { get; }
        string IsRemoved { get; }
    }
}
