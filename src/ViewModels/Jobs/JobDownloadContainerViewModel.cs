/*
 * Downloads a whole container into LocalPath on the calling thread, one blob after another. RunJob
 * lists the container root, and DownloadBlobList walks that listing. It writes page, block and
 * append blobs as files and recurses into each virtual directory with a matching local subfolder.
 * A blank LocalPath ends the job without doing anything.
 */
using AzureStorageManager.Resources;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobDownloadContainerViewModel : JobViewModel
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

        protected override void RunJob()
        {
            if (string.IsNullOrWhiteSpace(LocalPath))
                return;

            var cloudContainer = Container.Container;

            // ListBlobs without a flat listing returns virtual directories as CloudBlobDirectory
            // items, and DownloadBlobList recurses into those.
            var lstBlobs = cloudContainer.ListBlobs();

            DownloadBlobList(lstBlobs, LocalPath);

        }

        void DownloadBlobList(IEnumerable<IListBlobItem> lstBlobs, string localPath)
        {
            BlobExtensions.GetPathInFolder(LocalPath, localPath);
            // Only an empty folder is deleted and made again; a folder that holds files keeps
            // them, and blobs of the same name overwrite them.
            if (Directory.Exists(localPath) && !Directory.EnumerateFileSystemEntries(localPath).Any())
                Directory.Delete(localPath);

            if (!Directory.Exists(localPath))
                Directory.CreateDirectory(localPath);

            // Items of any other type fall through every branch and are skipped.
            foreach (var blobItem in lstBlobs)
            {
                if (blobItem is CloudBlockBlob)
                {
                    var blob = (blobItem as CloudBlockBlob);
                    var filePath = BlobExtensions.GetPathInFolder(LocalPath, Path.Combine(localPath, GetActualName( blob.Name )));
                    // FileMode.Create overwrites a local file that has the same name.
                    blob.DownloadToFile(filePath, FileMode.Create);
                }
                else if (blobItem is CloudPageBlob)
                {
                    var blob = (blobItem as CloudPageBlob);
                    var filePath = BlobExtensions.GetPathInFolder(LocalPath, Path.Combine(localPath, GetActualName(blob.Name)));
                    blob.DownloadToFile(filePath, FileMode.Create);
                }
                else if (blobItem is CloudAppendBlob)
                {
                    var blob = (blobItem as CloudAppendBlob);
                    var filePath = BlobExtensions.GetPathInFolder(LocalPath, Path.Combine(localPath, GetActualName(blob.Name)));
                    blob.DownloadToFile(filePath, FileMode.Create);
                }
                else if (blobItem is CloudBlobDirectory)
                {
                    var virtDir = (blobItem as CloudBlobDirectory);
                    // Reassigning lstBlobs does not disturb the running foreach, which keeps the
                    // enumerator it already took; the new listing only feeds the recursive call.
                    lstBlobs = virtDir.ListBlobs();
                    var strSubDirName = virtDir.Prefix.Trim('/');
                    int idx = strSubDirName.LastIndexOf('/');
                    // "photos/trips/" trims to "photos/trips" and yields "trips" as the subfolder
                    // name.
                    var subDirName = strSubDirName.Substring(idx + 1);
                    var newLocalPath = Path.Combine(localPath, subDirName);
                    DownloadBlobList(lstBlobs, newLocalPath);
                }
            }

        }

        /// <summary>
        /// "logs/app/a.txt" gives "a.txt"; a name without a slash is returned whole, because
        /// LastIndexOf gives -1.
        /// </summary>
        string GetActualName(string blobName)
        {
            int lastIdx = blobName.LastIndexOf('/');
            return blobName.Substring(lastIdx + 1);
            
        }
    }
}
