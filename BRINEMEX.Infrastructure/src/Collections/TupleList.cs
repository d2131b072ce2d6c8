using System;
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Collections
{
    /// <summary>  Represents a strongly typed list of <see cref="Tuple{T1}"/> that can be
    ///            accessed by index.  Provides methods to search, sort, and manipulate lists.
    /// </summary>
    public class TupleList<T1> : List<Tuple<T1>>
    {
        /// <summary>
        /// List of Tuple rows with Add overloads taking the items directly, which also allows
        /// collection-initializer syntax such as { a, b }.
        /// </summary>
        public void Add(T1 item)
        {
            base.Add(new Tuple<T1>(item));
        }
    }

    /// <summary>  Represents a strongly typed list of <see cref="Tuple{T1, T2}"/> that can be
    ///            accessed by index.  Provides methods to search, sort, and manipulate lists.
    /// </summary>
    public class TupleList<T1, T2> : List<Tuple<T1, T2>>
    {
        /// <summary>
        /// Each call creates a new Tuple and appends it; order of Add calls is preserved.
        /// </summary>
        public void Add(T1 item1, T2 item2)
        {
            base.Add(new Tuple<T1, T2>(item1, item2));
        }
    }

    /// <summary>  Represents a strongly typed list of <see cref="Tuple{T1, T2, T3}"/> that can be
    ///            accessed by index.  Provides methods to search, sort, and manipulate lists.
    /// </summary>
    public class TupleList<T1, T2, T3> : List<Tuple<T1, T2, T3>>
    {
        public void Add(T1 item1, T2 item2, T3 item3)
        {
            base.Add(new Tuple<T1, T2, T3>(item1, item2, item3));
        }
    }

    /// <summary>  Represents a strongly typed list of <see cref="Tuple{T1, T2, T3, T4}"/> that can be
    ///            accessed by index.  Provides methods to search, sort, and manipulate lists.
    /// </summary>
    public class TupleList<T1, T2, T3, T4> : List<Tuple<T1, T2, T3, T4>>
    {
        public void Add(T1 item1, T2 item2, T3 item3, T4 item4)
        {
            base.Add(new Tuple<T1, T2, T3, T4>(item1, item2, item3, item4));
        }
    }
}
