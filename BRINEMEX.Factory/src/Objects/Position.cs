/*
 * Describes a layout position either by size alone or by edges with an optional size, depending on
 * which constructor is called. The na flag, set only by the size-only constructor, makes all four
 * edge getters return null.
 */
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
    internal class Position : IPosition
    {
        private readonly bool na;

        private readonly double? width;
        private readonly double? height;

        private readonly double? left;
        private readonly double? top;
        private readonly double? right;
        private readonly double? bottom;

        /// <summary>
        /// Size-only form: e.g. Position(100, 50) gives Width 100 and Height 50, while Left, Top,
        /// Right and Bottom read null.
        /// </summary>
        internal Position(double? width, double? height)
        {
            this.width = width;
            this.height = height;

            this.na = true;
        }

        /// <summary>
        /// Edge-only form: width and height are null, and the edges are returned as given, null
        /// included.
        /// </summary>
        internal Position(double? left, double? top, double? right, double? bottom)
        {
            this.width = null;
            this.height = null;

            this.na = false;

            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        /// <summary>
        /// Full form: edges and size are all stored and returned as given.
        /// </summary>
        internal Position(double? left, double? top, double? right, double? bottom, double? width, double? height)
        {
            this.width = width;
            this.height = height;

            this.na = false;

            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public double? Width => this.width;

        public double? Height => this.height;

        public double? Left => this.na ? null : this.left;

        public double? Top => this.na ? null : this.top;

        public double? Right => this.na ? null : this.right;

        public double? Bottom => this.na ? null : this.bottom;
    }
}
