/*
 * Holds one file extension together with its associated blob type and MIME type.
 */
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels.Options
{
    class FileTypeViewModel : ViewModelBase
    {
        public string Extension { get; set; }

        public BlobType BlobType { get; set; }

        public string MIMEType { get; set; }
    }
}
