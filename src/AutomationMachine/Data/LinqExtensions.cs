using System;
using System.Collections.Generic;
using System.Linq;

namespace AutomationMachine.Data
{
    public static class LinqExtensions
    {
        /// <summary>
        /// Distinct by given key selector
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="source"></param>
        /// <param name="keySelector"></param>
        /// <returns></returns>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // A null comparer makes the set use the default equality comparer for the key.
            return source.DistinctBy(keySelector, null);
        }

        /// <summary>
        /// Distinct by given key selector
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="source"></param>
        /// <param name="keySelector"></param>
        /// <param name="comparer"></param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        /// <example>
        /// var oIList = new List<S> { new S {Key = 1, Value = "a"}, new S {Key = 1, Value = "a"} };
        /// var oMyCompararer = new StringComparer();
        ///
        /// var oDistList = oIList.DistinctBy(x => x.Key).ToList();
        /// var oCustomDistList = oIList.DistinctBy(x => x.Key, oMyCompararer).ToList();
        /// </example>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            // The checks run at call time because the iterator is built in a separate method, so
            // bad arguments throw before enumeration starts.
            if (source == null)
                throw new ArgumentNullException("Source was not provided");

            if (keySelector == null)
                throw new ArgumentNullException("Key Selector was not provided");

            return DistinctByImplementation(source, keySelector, comparer);
        }

        /// <summary>
        /// Distinct by implementation
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="source"></param>
        /// <param name="keySelector"></param>
        /// <param name="comparer"></param>
        /// <returns></returns>
        private static IEnumerable<TSource> DistinctByImplementation<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            var knownKeys = new HashSet<TKey>(comparer);
            // Keeps the first element for each key in source order. The key set is made anew on
            // each enumeration, so every enumeration yields the distinct items.
            foreach (var element in source.Where(element => knownKeys.Add(keySelector(element))))
                yield return element;
        }
    }
}
