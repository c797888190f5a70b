using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace AlreVan.GameCommon
{
    public static class ListExtensions
    {
        #region Stable Sorting

        /// <summary>
        /// Sorts a list, keeping equal items in the same order in which they
        /// appeared in the original list. This is a slow, allocation heavy
        /// operation, so you probably only want to to do this as part of an
        /// initialization or loading process, not during gameplay.
        /// </summary>
        public static void StableSort<T>(this List<T> values, Comparison<T> comparison)
        {
            // The pooled list is sized to the input and is disposed at the end of the method.
            var itemsWithOriginalIndex = Factory<BList<KeyValuePair<int, T>>>.Create(values.Count);
            
            // Decorate each value with it's index in the original list.
            // We will use this index to break ties when the two entries
            // are otherwise equal.
            for (int i = 0; i < values.Count; i++)
            {
                // The original index is stored as the key, so equal items can later be ordered by
                // where they started. For example, [b(0), a(1), b'(2)] sorted by letter gives a,
                // b, b'.
                itemsWithOriginalIndex.Add(new KeyValuePair<int, T>(i, values[i]));
            }

            // Sort them, breaking ties using the original index.
            object genericComparer;
            // A delegate is used as the table key, so comparers are cached per comparison
            // delegate. The table holds its keys weakly, so a cached comparer goes with its
            // delegate.
            if (!stabilizingComparerLookup.TryGetValue(comparison, out genericComparer))
            {
                genericComparer = new StabilizingComparer<T>(comparison);
                stabilizingComparerLookup.AddOrUpdate(comparison, genericComparer);
            }
            itemsWithOriginalIndex.Sort((StabilizingComparer<T>)genericComparer);

            // Now we have sorted the data, push the values back into the original list.
            values.Clear();
            for (int i = 0; i < itemsWithOriginalIndex.Count; i++)
            {
                values.Add(itemsWithOriginalIndex[i].Value);
            }

            // Clean up.
            itemsWithOriginalIndex.Dispose();
        }


        // We can have many different comparers of different types all sorting
        // using the same underlying comparison delegate. To allow these multiple
        // comparers to each stabilize different types of lists, we place one
        // instance of StabilizingComparer per comparison delegate, and need a
        // lookup structure to figure out when we can reuse existing ones.
        static ConditionalWeakTable<object, object> stabilizingComparerLookup = new ConditionalWeakTable<object, object>();


        // This comparer applies the target comparison delegate, but if that returns
        // equal, uses the original list order as a tie breaker.
        sealed class StabilizingComparer<T> : IComparer<KeyValuePair<int, T>>
        {
            readonly Comparison<T> _comparison;


            public StabilizingComparer(Comparison<T> comparison)
            {
                _comparison = comparison;
            }


            public int Compare(KeyValuePair<int, T> x, KeyValuePair<int, T> y)
            {
                int result = _comparison(x.Value, y.Value);

                // A comparison result of 0 falls back to the original index, which never ties, so
                // the order is fully determined.
                if (result == 0)
                    return x.Key.CompareTo(y.Key);  // Break ties using indices.
                else
                    return result;
            }
        }

        #endregion
    }
}
