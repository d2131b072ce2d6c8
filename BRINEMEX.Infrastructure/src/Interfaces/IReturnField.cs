/*
 * One field placed on a return page: its field, table, line and section numbers and instances, its
 * bounding rectangle, its text and an optional note.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IReturnField
    {
        int FieldNumber { get; }
        int TableNumber { get; }
        int TableInstance { get; }
        int LineNumber { get; }
        int SectionType { get; }
        int SectionInstance { get; }
        IReturnRect Rect { get; }
        string Data { get; }
        IReturnNote Note { get; }
    }
}
