namespace BRINEMEX.IO.DataIntegration {
    using System;
    using System.Collections.Generic;
    using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>
    /// Orders by ID. IDs listed as starters come first, in the order given, and the rest follow by
    /// numeric value.
    /// </summary>
    public sealed class SpecificOrderValueItemComparer : Comparer<IValueItem>, IComparer<byte>, IComparer<IValueData> {
        private readonly byte[] _Starters;

        /// <summary>
        /// Null starters means plain numeric order.
        /// </summary>
        public SpecificOrderValueItemComparer(params byte[] starters) {
            _Starters = starters ?? Array.Empty<byte>();
        }

        public override int Compare(IValueItem x, IValueItem y) {
            int comparison = 0;
            if (x != null) {
                if (y != null) {
                    comparison = Compare(x.ID, y.ID);
                } else {
                    comparison = 1; // null/Nothing is considered to be less than any instance, so anything is greater than null.
                }
            } else if (y != null) {
                comparison = -1;
            }
            return comparison;
        }

        public int Compare(IValueData x, IValueData y) {
            int comparison = 0;
            if (x != null) {
                if (y != null) {
                    comparison = Compare(x.ID, y.ID);
                } else {
                    comparison = 1; // null/Nothing is considered to be less than any instance, so anything is greater than null.
                }
            } else if (y != null) {
                comparison = -1;
            }
            return comparison;
        }

        public int Compare(byte x, byte y) {
            int comparison = 0;
            // IndexOf finds the first occurrence, so a repeated starter keeps its earliest
            // position.
            int idxX = Array.IndexOf(_Starters, x);
            int idxY = Array.IndexOf(_Starters, y);
            if (idxX >= 0) { // x is a specific starter
                if (idxY >= 0) { // y is also a specific starter
                    // With starters {5, 2}, the order is 5, 2, then 0, 1, 3 and so on.
                    comparison = idxX - idxY;
                } else {
                    comparison = -1;
                }
            } else if (idxY >= 0) { // only y is a specific starter
                comparison = 1;
            } else {
                // A byte difference always fits in an int, so this cannot overflow.
                comparison = x - y;
            }
            return comparison;
        }
    }
}
