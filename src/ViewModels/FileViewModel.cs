/*
 * A file entry that records its parent tree item and blob type, and counts as equal to another
 * entry when their names match.
 */
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    internal class FileViewModel : BlobItemViewModel
    {
        public TreeItemViewModel Parent { get; set; }

        public BlobType Type { get; set; }

        public override bool Equals(object obj)
        {
            return (obj is FileViewModel) && ((obj as FileViewModel).Name == Name);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
