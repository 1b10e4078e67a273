using System;
using System.Collections.Generic;
using System.Linq;

namespace TormeVan.Common.Extensions
{
    public static class ListExtension
    {
        /// <summary>
        /// Inserts into a list already sorted ascending; the list stays sorted only if it was
        /// sorted before. The ends are checked first so appending or prepending skips the search.
        /// </summary>
        public static void AddSorted<T>(this List<T> list, T item) where T : IComparable<T>
        {
            if (list.Count == 0)
            {
                list.Add(item);
            }
            else if(list[list.Count-1].CompareTo(item) <= 0)  // The item is the largest or equal to the largest in the list so add to the end
            {
                list.Add(item);
            }
            else if (list[0].CompareTo(item) >= 0) // The item is the smallest or equal to the smallest in the list so put at first
            {
                list.Insert(0, item);
            }
            else
            {
                // The search runs on a copy; when the item equals an existing element it lands at
                // that element's index, so before some equal run members.
                int index = list.ToList().BinarySearch(item);
                if (index < 0)
                {
                    index = ~index; // BinarySearch returns the bitwise complement of the insertion position if the item is not found.
                }
                list.Insert(index, item);
            }
        }

        /// <summary>
        /// Adds only when no element matches the predicate; an empty list always gets the item.
        /// </summary>
        public static void AddIfNotExists<T>(this List<T> list, T item, Func<T, bool> predicate)
        {
            if (!list.Any(predicate))
            {
                list.Add(item);
            }
        }
    }
}
