/*
 * Static helpers for table rows of float parameter pairs: clearing them, sorting a view of them by
 * input value, and copying the sorted view's display texts back into a list position by position.
 * ReverseComparer inverts the default ordering of any type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Solmera.Dalnoren.UI.Pages
{
    public class StrappingTableHelper
    {
        /// <summary>
        /// Each pair is disposed on the calling thread, while Clear itself is passed to the UI
        /// dispatcher; an empty collection is left untouched.
        /// </summary>
        public static void ClearPoints(ICollection<FloatParameterPair> points)
        {
            if (points.Count > 0)
            {
                foreach (var fpPair in points)
                {
                    fpPair.Dispose();
                }

                UserInterfaceDispatcher.DispatchAction(() => points.Clear());
            }
        }

        /// <summary>
        /// Sorts by validated display text first, and by device value for rows whose texts are
        /// equal.
        /// </summary>
        public static void AddSortDescriptionTo(ICollectionView collection)
        {
            collection.SortDescriptions.Add(
                new SortDescription("InputValue.ValidatedDisplayValue", ListSortDirection.Ascending));
            collection.SortDescriptions.Add(new SortDescription("InputValue.DeviceValue", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Copies the texts of the i-th pair in the sorted view into the i-th destination item,
        /// skipping items whose input and output texts already match. The destination must hold at
        /// least as many items as the view, otherwise indexing throws.
        /// </summary>
        public static void SyncCollections(ICollectionView sourceCollection, IList<FloatParameterPair> destCollection)
        {
            var sourceValues = from FloatParameterPair src in sourceCollection
                               select Tuple.Create(src.InputValue.DisplayValue, src.OutputValue.DisplayValue);

            // All source texts are captured before any destination item is written.
            var sourceList = sourceValues.ToList();

            for (var i = 0; i < sourceList.Count; i++)
            {
                var src = sourceList[i];
                var item = destCollection[i];

                if (src.Item1 == item.InputValue.DisplayValue && src.Item2 == item.OutputValue.DisplayValue)
                    continue;
                ReplaceItem(item, src);
            }
        }

        private static void ReplaceItem(FloatParameterPair item, Tuple<string, string> newValues)
        {
            item.InputValue.DisplayValue = newValues.Item1;
            item.OutputValue.DisplayValue = newValues.Item2;
        }
    }

    public class ReverseComparer<T> : IComparer<T>
    {
        private readonly Comparer<T> comparer = Comparer<T>.Default;

        public int Compare(T x, T y)
        {
            // The arguments are swapped, so Compare(1, 2) returns a positive value and sorting
            // becomes descending.
            return comparer.Compare(y, x);
        }
    }
}
