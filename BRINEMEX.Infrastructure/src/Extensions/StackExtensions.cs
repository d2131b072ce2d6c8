/*
 * Adds stack copying, a nullable push that skips null, and a pop that reports an empty stack
 * instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Extensions
{
    public static class StackExtensions
    {
        public static Stack<T> Clone<T>(this Stack<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            // The Stack constructor pushes items in enumeration order, which reverses them, so
            // doing it twice restores the order. Example: top-first 3,2,1 becomes 1,2,3 and then
            // 3,2,1.
            return new Stack<T>(new Stack<T>(source));
        }

        public static void Push<T>(this Stack<T> stack, T? item) where T : struct
        {
            if (stack == null)
            {
                throw new ArgumentNullException();
            }

            if (item != null)
            {
                stack.Push(item.Value);
            }
        }

        public static Boolean TryPop<T>(this Stack<T> stack, out T item)
        {
            // A null stack throws NullReferenceException here.
            if (stack.Count > 0)
            {
                item = stack.Pop();

                return true;
            }
            else
            {
                item = default(T);

                return false;
            }
        }
    }
}
