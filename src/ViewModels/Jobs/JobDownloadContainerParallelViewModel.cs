/*
 * Downloads a blob container into a local folder and mirrors its virtual directories as
 * subfolders. EnumerateItems pages through the container root and recurses into each virtual
 * directory with EnumerateDirectory, which creates the matching local folder and queues one
 * ItemDownloadViewModel per blob through EnqueueItem. ProcessItem later takes one queued item and
 * writes its blob to a file. Each file path is built from the item's folder and the last segment
 * of the blob name, then passed with the root LocalPath to GetPathInFolder.
 */
using System.IO;
using Microsoft.WindowsAzure.Storage.Blob;
using AzureStorageManager.Resources;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobDownloadContainerParallelViewModel : MultiplyThreadJobViewModel<ItemDownloadViewModel>
    {
        public override string Name
        {
            get { return string.Format("Download Container '{0}'", Container.Name); }
        }

        public ContainerViewModel Container { get; set; }

        public string LocalPath
        {
            get;
            set;
        }

        protected override void EnumerateItems()
        {
            var cloudContainer = Container.Container;

            BlobContinuationToken continuationToken = null;
            do
            {
                // Because the listing is not flat, each segment returns the blobs at this level
                // plus virtual directories as CloudBlobDirectory items, and those need the
                // recursion below.
                BlobResultSegment resultSegment = cloudContainer.ListBlobsSegmented(continuationToken);
                foreach (IListBlobItem blobItem in resultSegment.Results)
                {
                    if (blobItem is CloudBlobDirectory)
                    {
                        var virtDir = (blobItem as CloudBlobDirectory);
                        // Takes the last segment of the prefix: "photos/trips/" trims to
                        // "photos/trips", the last slash is at index 6, and Substring(7) gives
                        // "trips".
                        var strSubDirName = virtDir.Prefix.Trim('/');
                        int idx = strSubDirName.LastIndexOf('/');
                        var subDirName = strSubDirName.Substring(idx + 1);
                        var newLocalPath = Path.Combine(LocalPath, subDirName);
                        EnumerateDirectory(virtDir, newLocalPath);
                    }
                    else
                    {
                        var downloadItemModel = new ItemDownloadViewModel()
                        {
                            BlobItem = blobItem,
                            LocalPath = LocalPath
                        };

                        // Blobs at the top level are queued with LocalPath itself as their folder.
                        EnqueueItem(downloadItemModel); 
                    }
                }
                continuationToken = resultSegment.ContinuationToken;

            } while (continuationToken != null);

        }

        /// <summary>
        /// Recurses once per level of virtual directory nesting, so the depth follows the slashes
        /// in the blob names.
        /// </summary>
        void EnumerateDirectory(CloudBlobDirectory cloudDir, string localPath)
        {
            BlobExtensions.GetPathInFolder(LocalPath, localPath);
            // A folder that already exists is kept, together with any files in it.
            if (!Directory.Exists(localPath))
                Directory.CreateDirectory(localPath);

            BlobContinuationToken continuationToken = null;
            do
            {
                BlobResultSegment resultSegment = cloudDir.ListBlobsSegmented(continuationToken);
                foreach (IListBlobItem blobItem in resultSegment.Results)
                {
                    if (blobItem is CloudBlobDirectory)
                    {
                        var virtDir = (blobItem as CloudBlobDirectory);
                        var strSubDirName = virtDir.Prefix.Trim('/');
                        int idx = strSubDirName.LastIndexOf('/');
                        var subDirName = strSubDirName.Substring(idx + 1);
                        var newLocalPath = Path.Combine(localPath, subDirName);
                        EnumerateDirectory(virtDir, newLocalPath);
                    }
                    else
                    {
                        var downloadItemModel = new ItemDownloadViewModel()
                        {
                            BlobItem = blobItem,
                            LocalPath = localPath
                        };

                        EnqueueItem(downloadItemModel);
                    }
                }
                continuationToken = resultSegment.ContinuationToken;

            } while (continuationToken != null);
        }

        /// <summary>
        /// Only page, block and append blobs are downloaded; any other item type is passed over
        /// without error. FileMode.Create overwrites a local file of the same name.
        /// </summary>
        protected override void ProcessItem(ItemDownloadViewModel item)
        {
            if (item.BlobItem is CloudPageBlob)
            {
                var blob = (item.BlobItem as CloudPageBlob);
                var filePath = BlobExtensions.GetPathInFolder(LocalPath, Path.Combine(item.LocalPath, GetActualName(blob.Name)));
                blob.DownloadToFile(filePath, FileMode.Create);
            }
            else if(item.BlobItem is CloudBlockBlob)
            {
                var blob = (item.BlobItem as CloudBlockBlob);
                var filePath = BlobExtensions.GetPathInFolder(LocalPath, Path.Combine(item.LocalPath, GetActualName(blob.Name)));
                blob.DownloadToFile(filePath, FileMode.Create);
            }
            else if (item.BlobItem is CloudAppendBlob)
            {
                var blob = (item.BlobItem as CloudAppendBlob);
                var filePath = BlobExtensions.GetPathInFolder(LocalPath, Path.Combine(item.LocalPath, GetActualName(blob.Name)));
                blob.DownloadToFile(filePath, FileMode.Create);
            }
        }

        /// <summary>
        /// Returns the text after the last slash: "logs/app/a.txt" gives "a.txt". With no slash,
        /// LastIndexOf returns -1 and Substring(0) returns the whole name.
        /// </summary>
        string GetActualName(string blobName)
        {
            int lastIdx = blobName.LastIndexOf('/');
            return blobName.Substring(lastIdx + 1);
        }
    }

    /// <summary>
    /// Pairs a listed blob with the local folder it belongs in, worked out at enumeration time.
    /// </summary>
    class ItemDownloadViewModel
    {
        public IListBlobItem BlobItem { get; set; }
        public string LocalPath { get; set; }
    }
}
