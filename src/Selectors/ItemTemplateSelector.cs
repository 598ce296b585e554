/*
 * Chooses the WPF data template for a tree item by testing its view model type in a fixed order.
 * Null items and types that match no test both get EmptyTemplate. The template properties are
 * assigned by whoever creates the selector, and any left unassigned makes this return null for its
 * items.
 */
using System.Windows;
using System.Windows.Controls;
using AzureStorageManager.ViewModels;
using AzureStorageManager.ViewModels.Files;

namespace AzureStorageManager.Selectors
{
    internal class ItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TableTemplate { get; set; }
        public DataTemplate BlobsTemplate { get; set; }
        public DataTemplate EmptyTemplate { get; set; }
        public DataTemplate QueueTemplate { get; set; }
        public DataTemplate FilesTemplate { get; set; }

        public DataTemplate StorageTemplate { get; set; }
        public DataTemplate StorageTypeTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            if (item == null)
                return EmptyTemplate;

            if (item is TableViewModel)
                return TableTemplate;

            // Blob containers and folders inside a container are shown with the same blob listing
            // template.
            if (item is ContainerViewModel || item is DirectoryViewModel)
                return BlobsTemplate;

            if (item is QueueViewModel)
                return QueueTemplate;

            if (item is FileDirectoryViewModel)
                return FilesTemplate;

            if (item is StorageViewModel)
                return StorageTemplate;
            

            // These are the per-service group nodes under an account (blobs, queues, tables,
            // files), which share one template.
            if (item is BlobsViewModel || item is QueuesViewModel || item is TablesViewModel || item is FilesViewModel)
                return StorageTypeTemplate;

            // Any other item type falls back to the empty template.
            return EmptyTemplate;
        }
    }
}
