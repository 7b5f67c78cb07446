/*
 * Adds overloads of Except, Contains and Intersect that match elements of two different types with
 * a two-argument predicate. Unlike the set-based System.Linq versions, they keep duplicates of
 * first and scan the whole second sequence for each element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalviDor
{
   public static class LinqExtensions
   {
      public static IEnumerable<TSource> Except<TSource, VSource>(this IEnumerable<TSource> first, IEnumerable<VSource> second, Func<TSource, VSource, bool> comparer)
      {
         return first.Where(x => second.Count<VSource>
            (y => comparer(x, y)) == 0 
         );
      }

      public static IEnumerable<TSource> Contains<TSource, VSource>(this IEnumerable<TSource> first, IEnumerable<VSource> second, Func<TSource, VSource, bool> comparer)
      {
         return first.Where(x => second.Any(y => comparer(x, y)));
      }

      /// <summary>
      /// Keeps an element only when exactly one element of second matches it.
      /// </summary>
      public static IEnumerable<TSource> Intersect<TSource, VSource>(this IEnumerable<TSource> first, IEnumerable<VSource> second, Func<TSource, VSource, bool> comparer)
      {
         return first.Where(x => second.Count<VSource>
            (y => comparer(x, y)) == 1
         );
      }
   }
}
