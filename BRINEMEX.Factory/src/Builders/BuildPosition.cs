/*
 * Holds an area's optional size and edge offsets; the builder turns it into no position, size
 * only, edges only, or edges plus size, depending on which values are set.
 */
namespace BRINEMEX.Factory.Builders
{
    public class BuildPosition
    {
        public BuildPosition()
        {
            // Required because there are 3 different constructors.
            Width = null;
            Height = null;
            Left = null;
            Top = null;
            Right = null;
            Bottom = null;
        }

        public double? Width { get; set; }
        public double? Height { get; set; }

        public double? Left { get; set; }
        public double? Top { get; set; }
        public double? Right { get; set; }
        public double? Bottom { get; set; }
    }
}
