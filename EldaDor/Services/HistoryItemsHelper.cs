/*
 * Sorts an ObservableCollection in place by sorting a copy and then moving each item into its
 * sorted position with Move.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EldaDor.Services
{
    static class HistoryItemsHelper
    {
        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sortableList = new List<T>(collection);
            sortableList.Sort(comparison);

            for (int i = 0; i < sortableList.Count; i++)
            {
                // Moving into i shifts only the items between i and the old index, so positions
                // before i stay as placed.
                var index = collection.IndexOf(sortableList[i]);
                if (index != i)
                {
                    collection.Move(index, i);
                }
            }
        }
    }
}
