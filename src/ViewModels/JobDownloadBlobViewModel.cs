/*
 * Downloads a single page or block blob of the storage account into a local folder as a background
 * job. When both blob properties are set, the block blob is the one downloaded, while the display
 * name prefers the page blob.
 */
using Microsoft.WindowsAzure.Storage;
using System.IO;
using System;

namespace AzureStorageManager.ViewModels
{
    class JobDownloadBlobViewModel : JobViewModel
    {
        public PageBlobViewModel PageBlob { set; get; }
        public BlockBlobViewModel BlockBlob { set; get; }

        /// <summary>
        /// Uses the page blob's name when that property is set, otherwise the block blob's.
        /// </summary>
        public override string Name { get {
                if (PageBlob != null)
                {
                    return string.Format("Download blob '{0}'", PageBlob.Name);
                }
                return string.Format("Download blob '{0}'", BlockBlob.Name);
            } }

        public string LocalFolder { set; get; }

        protected override void RunJob()
        {
            if (BlockBlob != null)
            {
                // Slashes in virtual directory paths become underscores, so "logs/a.txt" is saved
                // as the flat file "logs_a.txt".
                var name = BlockBlob.Name.Replace('/', '_');
                // When the folder does not exist, nothing is downloaded and the job returns
                // without error.
                if (Directory.Exists(LocalFolder))
                {
                    var filePath = BlobExtensions.GetPathInFolder(LocalFolder, Path.Combine(LocalFolder, name));
                    // FileMode.CreateNew makes the download fail rather than overwrite when a file
                    // with that path already exists.
                    BlockBlob.BlockBlob.DownloadToFile(filePath, FileMode.CreateNew);
                }
                return;
            }
            else
            {
                var name = PageBlob.Name.Replace('/', '_');
                if (Directory.Exists(LocalFolder))
                {
                    var filePath = BlobExtensions.GetPathInFolder(LocalFolder, Path.Combine(LocalFolder, name));
                    PageBlob.PageBlob.DownloadToFile(filePath, FileMode.CreateNew);
                }
                return;
            }
        }
    }
}
