/*
 * Identifies a field by its form, table and cell IDs.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    public interface IFieldTarget {
        string FormId { get; }
        string TableId { get; }
        string CellId { get; }
    }
}
