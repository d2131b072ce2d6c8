using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BRINEMEX.Infrastructure.Extensions
{
    /// <summary>
    /// LINQ-style helpers that validate arguments and keep single values out of wrapper arrays.
    /// </summary>
    public static class IEnumerableExtensions
    {
        /// <summary>Returns a collection holding the single specified value.  Throws if
        /// the specified value is null.  Useful when using projections from something
        /// like the XPathNodeIterator.</summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="item"><see cref="TSource"/> value to add to the returned result set.</param>
        /// <returns><see cref="IEnumerable{TSource}"/> for the given source.</returns>
        [DebuggerStepThrough]
        public static IEnumerable<TSource> AsEnumerable<TSource>(this TSource item) where TSource : class
        {
            // This is an iterator, so the null check runs on first enumeration, not when the
            // method is called.
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            yield return item;
        }

        /// <summary>Concatenates a sequence of values with the given value.  Throws if the sequence
        /// or the value is null.  Useful when using projections from something like
        /// the XPathNodeIterator.</summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An <see cref="IEnumerable{TSource}"/> whose elements to concatenate.</param>
        /// <param name="item"><see cref="TSource"/> value to concatenate with <see cref="IEnumerable{TSource}"/>.</param>
        /// <returns><see cref="IEnumerable{TSource}"/> the concatenated result.</returns>
        public static IEnumerable<TSource> Concat<TSource>(this IEnumerable<TSource> source, TSource item)
        {
            // Deferred like the LINQ originals: null arguments throw on first MoveNext, not at the
            // call.
            if ((source == null) || (item == null))
            {
                throw new ArgumentNullException();
            }

            foreach (var element in source)
            {
                yield return element;
            }

            yield return item;
        }

        /// <summary>Produces the set difference of two sequences.  Throws if the sequence or the
        /// value is null.  Useful when using projections from something like
        /// the XPathNodeIterator.</summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An <see cref="IEnumerable{TSource}"/> whose elements that are not also in second will be returned.</param>
        /// <param name="item"><see cref="TSource"/> value to be removed from the result set.</param>
        /// <returns><see cref="IEnumerable{TSource}"/> the set difference result.</returns>
        public static IEnumerable<TSource> Except<TSource>(this IEnumerable<TSource> source, TSource item)
        {
            // Removes every element equal to item, keeping duplicates of other values and the
            // source order. Unlike Enumerable.Except, it does not de-duplicate.
            return Except(source, item, null);
        }

        /// <summary>Produces the set difference of two sequences using the given equality comparer, or the
        /// default one, to compare values.  Throws if the sequence or the value is null.  Useful when using
        /// projections from something like the XPathNodeIterator.</summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An <see cref="IEnumerable{TSource}"/> whose elements that are not also in second will be returned.</param>
        /// <param name="item"><see cref="TSource"/> value to be removed from the result set.</param>
        /// <param name="comparer">An <see cref="IEqualityComparer{TSource}"/> to compare values.</param>
        /// <returns><see cref="IEnumerable{TSource}"/> the set difference result.</returns>
        public static IEnumerable<TSource> Except<TSource>(this IEnumerable<TSource> source, TSource item, IEqualityComparer<TSource> comparer)
        {
            // Throws lazily on first enumeration because this is an iterator.
            if ((source == null) || (item == null))
            {
                throw new ArgumentNullException();
            }

            comparer = (comparer ?? EqualityComparer<TSource>.Default);

            foreach (var element in source)
            {
                if (!comparer.Equals(element, item))
                {
                    yield return element;
                }
            }
        }

        /// <summary>Produces the forced immediate execution of a sequence.  Note that runtime
        /// performance may negatively impacted depending of the size of the sequence.</summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An <see cref="IEnumerable{TSource}"/> to return.</param>
        /// <returns><see cref="IEnumerable{TSource}"/> the immediate execution result.</returns>
        [DebuggerStepThrough]
        public static IEnumerable<TSource> ForceImmediateExecution<TSource>(this IEnumerable<TSource> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            // Always copies into a new List, even if source is already materialized.
            return source.ToList();
        }

        /// <summary>Performs the specified action on each element of the specified collection.
        /// Useful when using projections from something like the XPathNodeIterator.</summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An <see cref="IEnumerable{TSource}"/> to perform the action on.</param>
        /// <param name="func">A <see cref="Func{TSource, Boolean}"/> to perform on each element.</param>
        /// <returns><see cref="Boolean"/> if the complete sequence was enumerated.</returns>
        public static Boolean ForEach<TSource>(this IEnumerable<TSource> source, Func<TSource, Boolean> func)
        {
            // Unlike the iterator helpers, this throws right away since it is not deferred.
            if ((source == null) || (func == null))
            {
                throw new ArgumentNullException();
            }

            foreach (var element in source)
            {
                // Returning false from func stops enumeration early; the method then returns
                // false.
                if (!func(element))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>Determines whether the number of elements in a sequence is more than a specified value.  Useful when using projections from something like the XPathNodeIterator.</summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An <see cref="IEnumerable{TSource}"/> to count.</param>
        /// <param name="count">An <see cref="Int32"/> value to compare with the number of elements in the sequence.</param>
        /// <returns><see cref="Boolean"/> indicating whether the number of elements is greater than the given value.</returns>
        public static Boolean MoreThan<TSource>(this IEnumerable<TSource> source, Int32 count)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            if (count < 0)
            {
                throw new ArgumentException(count.ToString());
            }

            // Enumerates at most count+1 elements, e.g. MoreThan(2) reads three elements.
            return source.Skip(count).Any();
        }

        /// <summary>Returns distinct elements from a sequence by using the default equality comparer to compare values.</summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">The sequence to remove duplicate elements from.</param>
        /// <returns><see cref="IEnumerable{TSource}"/> containing distinct elements from the source sequence.</returns>
        public static IEnumerable<TSource> OrderedDistinct<TSource>(this IEnumerable<TSource> source)
        {
            // Throws lazily because this is an iterator.
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            // Keeps the first occurrence of each value in source order. Equality uses the default
            // comparer, with no overload to pass another.
            var kept = new HashSet<TSource>();

            foreach (var element in source)
            {
                if (kept.Add(element))
                {
                    yield return element;
                }
            }
        }

        /// <summary>Determines whether a sequence contains any elements with more than one instance.</summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{TSource}"/> to check for duplicate elements.</param>
        /// <param name="comparer">An <see cref="IEqualityComparer{TSource}"/> to compare values.</param>
        /// <returns>true if the source sequence contains any duplicate elements; otherwise, false.</returns>
        public static Boolean ContainsDuplicates<TSource>(this IEnumerable<TSource> source, IEqualityComparer<TSource> comparer = null)
        {
            // Stops at the first duplicate found. A null source gives false rather than throwing.
            return source.GetDuplicates<TSource>(comparer).Any();
        }

        /// <summary>Determines each duplicate element within a sequence that contains any elements with more than one instance.</summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">The <see cref="IEnumerable{TSource}"/> to check for duplicate elements.</param>
        /// <param name="comparer">An <see cref="IEqualityComparer{TSource}"/> to compare values.</param>
        /// <returns><see cref="IEnumerable{TSource}"/> of the determined duplicate elements within a source sequence.</returns>
        public static IEnumerable<TSource> GetDuplicates<TSource>(this IEnumerable<TSource> source, IEqualityComparer<TSource> comparer = null)
        {
            // A null source yields nothing.
            if (source != null)
            {
                var comparison = comparer ?? EqualityComparer<TSource>.Default;
                var singles = new HashSet<TSource>(comparison);

                foreach (var element in source)
                {
                    if (!singles.Add(element))
                    {
                        // Yields each repeat beyond the first, so a value seen three times is
                        // returned twice.
                        yield return element;
                    }
                }
            }
        }
    }
}
