using System.Collections.ObjectModel;

namespace TormeVan.Common.Extensions
{
    public static class ObservableCollectionExtenstion
    {
        public static void RemoveAll<T>(this ObservableCollection<T> collection, Func<T, bool> condition)
        {
            // Walks backwards so removing an item does not shift the indices still to be visited;
            // each removal raises its own collection change event.
            for (int i = collection.Count - 1; i >= 0; i--)
            {
                if (condition(collection[i]))
                {
                    collection.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Same rule as the list version: the collection must already be sorted ascending, and ends
        /// are tried before searching.
        /// </summary>
        public static void AddSorted<T>(this ObservableCollection<T> list, T item) where T : IComparable<T>
        {
            if (list.Count == 0)
            {
                list.Add(item);
            }
            else if (list[list.Count - 1].CompareTo(item) <= 0)  // The item is the largest or equal to the largest in the list so add to the end
            {
                list.Add(item);
            }
            else if (list[0].CompareTo(item) >= 0) // The item is the smallest or equal to the smallest in the list so put at first
            {
                list.Insert(0, item);
            }
            else
            {
                // BinarySearch is not available on ObservableCollection, so it runs on a List
                // copy, costing a full copy per insertion.
                int index = list.ToList().BinarySearch(item);
                if (index < 0)
                {
                    index = ~index; // BinarySearch returns the bitwise complement of the insertion position if the item is not found.
                }
                list.Insert(index, item);
            }
        }
    }
}
