/*
 * Downloads one blob virtual directory, including all nested ones, into LocalPath. EnumerateItems
 * starts EnumerateBlobDirectory at the directory's root. That method creates each local folder,
 * works out every blob's full file path and queues one DownloadBlobDirectoryModel per blob, so
 * ProcessItem only has to download to the given path. Subdirectories are walked depth-first as
 * they turn up in each listing segment.
 */
using AzureStorageManager.Resources;
using Microsoft.WindowsAzure.Storage.Blob;
using System.IO;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobDownloadDirectoryViewModel : MultiplyThreadJobViewModel<DownloadBlobDirectoryModel>
    {
        public override string Name
        {
            get { return string.Format(JobMessages.JobNameDownloadBlobDirectory, Directory.Name); }
        }

        /// <summary>
        /// This property hides the System.IO.Directory type inside the class, which is why the file
        /// system calls below spell out System.IO.
        /// </summary>
        public DirectoryViewModel Directory { get; set; }

        public string LocalPath
        {
            get;
            set;
        }

        string GetActualName(string blobName)
        {
            int lastIdx = blobName.LastIndexOf('/');
            return blobName.Substring(lastIdx + 1);
        }

        protected override void ProcessItem(DownloadBlobDirectoryModel item)
        {
            // FileMode.Create overwrites an existing local file.
            item.CloudBlob.DownloadToFile(item.FileName, FileMode.Create);
        }

        protected override void EnumerateItems()
        {
            EnumerateBlobDirectory(Directory.Directory, LocalPath);
        }

        void EnumerateBlobDirectory(CloudBlobDirectory cloudDir, string localPath)
        {
            if (!System.IO.Directory.Exists(localPath))
                System.IO.Directory.CreateDirectory(localPath);

            BlobContinuationToken continuationToken = null;
            do
            {
                BlobResultSegment resultSegment = cloudDir.ListBlobsSegmented(continuationToken);
                foreach (IListBlobItem blobItem in resultSegment.Results)
                {
                    // The else branch treats anything that is not a blob as a virtual directory.
                    if (blobItem is ICloudBlob)
                    {
                        var blobSrc = (blobItem as ICloudBlob);
                        var filePath = BlobExtensions.GetPathInFolder(LocalPath, Path.Combine(localPath, GetActualName(blobSrc.Name)));

                        var downloadItem = new DownloadBlobDirectoryModel()
                        {
                             CloudBlob = blobSrc,
                             FileName = filePath
                        };

                        EnqueueItem(downloadItem);
                    }
                    else 
                    {
                        var virtDir = (blobItem as CloudBlobDirectory);
                        var strSubDirName = virtDir.Prefix.Trim('/');
                        int idx = strSubDirName.LastIndexOf('/');
                        // "a/b/c/" trims to "a/b/c" and gives "c" as the name of the local
                        // subfolder.
                        var subDirName = strSubDirName.Substring(idx + 1);

                        var newLocalPath = BlobExtensions.GetPathInFolder(LocalPath, Path.Combine(localPath, subDirName));
                        EnumerateBlobDirectory(virtDir, newLocalPath);
                    }
                }
                continuationToken = resultSegment.ContinuationToken;

            } while (continuationToken != null);
        }
    }

    /// <summary>
    /// Carries a blob and its resolved local file path from enumeration to ProcessItem.
    /// </summary>
    class DownloadBlobDirectoryModel
    {
        public string FileName { get; set; }
        public ICloudBlob CloudBlob { get; set; }
    }
}
