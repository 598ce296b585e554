/*
 * Mirrors a folder's storage metadata dictionary into an observable list of key/value view models
 * for binding.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AzureStorageManager.ViewModels
{
    internal abstract class FolderWithMetadataViewModel :FolderViewModel
    {
        ObservableCollection<MetadataViewModel> collectionMetadata = new ObservableCollection<MetadataViewModel>();

        public ObservableCollection<MetadataViewModel> Metadata
        {
            get { return this.collectionMetadata; }
        }

        protected abstract IDictionary<string, string> AzureMetadata { get; }

        /// <summary>
        /// Clears and rebuilds the list, so it matches AzureMetadata exactly and drops keys that no
        /// longer exist; the same collection instance is kept, so bindings to Metadata stay
        /// attached.
        /// </summary>
        protected void RefreshMetadata()
        {
            this.collectionMetadata.Clear();
            foreach (var data in this.AzureMetadata)
            {
                this.Metadata.Add(new MetadataViewModel() { Key = data.Key, Value = data.Value });
            }
        }
    }
}
