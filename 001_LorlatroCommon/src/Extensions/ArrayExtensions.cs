/*
 * Thin extension helpers: an object-based index lookup on any array, and two ForEach overloads
 * that run an action on each element in enumeration order.
 */
using System;
using System.Collections.Generic;

namespace Lorlatro.Common.Extensions
{
    public static class ArrayExtensions
    {
        public static int IndexOf(this Array array, object item)
        {
            // Delegates to Array.IndexOf, so for a zero-based array a missing item gives -1.
            return Array.IndexOf(array, item);
        }

        public static void ForEach<T>(this T[] array, Action<T> action)
        {
            foreach (var element in array)
            {
                action(element);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T element in enumeration)
            {
                action(element);
            }
        }
    }
}
