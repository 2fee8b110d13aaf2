/*
 * Adds an IndexOf to any sequence, returning the zero-based position of the first element equal to
 * a value, or -1 when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
namespace ApprovalCenter
{
    public static class EnumerableExtensions
    {
        public static int IndexOf<T>(this IEnumerable<T> obj, T value)
        {
            return IndexOf(obj, value, null);
        }
        public static int IndexOf<T>(this IEnumerable<T> obj, T value, IEqualityComparer<T> comparer)
        {
            // A null comparer falls back to default equality; e.g. ["a","b","b"] searched for "b"
            // gives 1.
            comparer = comparer ?? EqualityComparer<T>.Default;
            var match = obj.Select((a, i) => new { a, i }).FirstOrDefault(x => comparer.Equals(x.a, value));
            return match != null ? match.i : -1;
        }
    }
}
