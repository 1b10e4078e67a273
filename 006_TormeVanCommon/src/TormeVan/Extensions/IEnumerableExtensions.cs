/*
 * Adds two LINQ helpers. One picks OrderBy or OrderByDescending from a ListSortDirection; the
 * other builds a Dictionary that keeps the first element for each key instead of throwing on
 * duplicates.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TormeVan.Extensions
{
    public static class IEnumerableExtensions
    {
        public static IOrderedEnumerable<TSource> OrderBySortDirection<TSource, TKey>(
            this IEnumerable<TSource> observableCollection,
            System.Func<TSource, TKey> keySelector,
            ListSortDirection sortDirection)
        {
            // Stays null, and is returned as null, for any ListSortDirection value other than the
            // two handled below, such as a cast integer.
            IOrderedEnumerable<TSource> orderedEnumerableItems = null;

            switch (sortDirection)
            {
                case ListSortDirection.Ascending:
                    orderedEnumerableItems = observableCollection.OrderBy(keySelector);
                    break;
                case ListSortDirection.Descending:
                    orderedEnumerableItems = observableCollection.OrderByDescending(keySelector);
                    break;
            }

            return orderedEnumerableItems;
        }

        public static Dictionary<TKey, TElement> ToSafeDictionary<TSource, TKey, TElement>
            (this IEnumerable<TSource> source, System.Func<TSource, TKey> keySelector,
                System.Func<TSource, TElement> elementSelector, IEqualityComparer<TKey> comparer = null)
        {
            if (source == null)
            {
                throw new System.ArgumentException("source");
            }

            if (keySelector == null)
            {
                throw new System.ArgumentException("keySelector");
            }

            if (elementSelector == null)
            {
                throw new System.ArgumentException("elementSelector");
            }

            // A null comparer gives the key type's default equality.
            Dictionary<TKey, TElement> dictionary = new Dictionary<TKey, TElement>(comparer);

            foreach (TSource element in source)
            {
                // keySelector runs twice for each new key and once for a repeated one; for "a1",
                // "a2", "b1" keyed by first letter, the result is {a: "a1", b: "b1"}. A null key
                // makes ContainsKey throw.
                if (!dictionary.ContainsKey(keySelector(element)))
                {
                    dictionary.Add(keySelector(element), elementSelector(element));
                }
            }

            return dictionary;
        }
    }
}
