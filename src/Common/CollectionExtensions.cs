/*
 * Two collection helpers: an emptiness test for any non-generic sequence, and a linear key search
 * over metadata view models.
 */
using System.Collections;
using System.Collections.Generic;
using AzureStorageManager.ViewModels;
using System.Collections.ObjectModel;

namespace AzureStorageManager.Common
{
    static class CollectionExtensions
    {
        /// <summary>
        /// Pulls at most one element, so a lazy sequence costs a single MoveNext; null counts as
        /// empty.
        /// </summary>
        public static bool IsNullOrEmpty(IEnumerable enumerable)
        {
            return enumerable == null || !enumerable.GetEnumerator().MoveNext();
        }

        /// <summary>
        /// Compares keys with the == operator, which is ordinal and case-sensitive, and stops at
        /// the first match; an empty collection gives false.
        /// </summary>
        public static bool ContainsKey(this ObservableCollection<MetadataViewModel> collectionMetadata, string key)
        {
            foreach (var metadataViewModel in collectionMetadata)
            {
                if (metadataViewModel.Key == key)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
