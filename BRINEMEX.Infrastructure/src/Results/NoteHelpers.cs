/*
 * Plain settable data holders for note size and note settings, with no checks on their values;
 * width and height are short while the maximums are int.
 */
namespace BRINEMEX.Infrastructure.Results
{
    public class NoteDimensions
    {
        public short Width { get; set; }
        public short Height { get; set; }
    }

    public class NoteProperties
    {
        public int NoteId { get; set; }
        public string Notes { get; set; }
        
        public int TypeId { get; set; }
        public int MaxWidth { get; set; }
        public int MaxHeight { get; set; }
    }
}
