/*
 * Copies a blob container into a file share directory. EnumerateItems walks the container
 * hierarchically one segment at a time, creating each matching share directory as soon as a blob
 * directory is met and queuing a CopyCToSModel for each blob. CopyBlobDirectory repeats that walk
 * for nested levels. ProcessItem then starts a server-side copy of each queued blob into a file in
 * the directory recorded on its model.
 */
namespace AzureStorageManager.ViewModels.Jobs
{
    using AzureStorageManager.ViewModels.Blobs;
    using AzureStorageManager.ViewModels.Files;
    using Microsoft.WindowsAzure.Storage.Blob;
    using Microsoft.WindowsAzure.Storage.File;

    internal class JobCopyContainerToFileDirectoryViewModel : MultiplyThreadJobViewModel<CopyCToSModel>
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameCopyContainerToShare,
                                     Source.Name,
                                     Destination.Name);
            }
        }

        public ContainerViewModel Source { get; set; }

        public FileDirectoryViewModel Destination { get; set; }

        protected override void EnumerateItems()
        {
            var container = this.Source.Container;
            var fileDirectory = this.Destination.Directory;
            var sabp = new SharedAccessBlobPolicy
            {
                Permissions = SharedAccessBlobPermissions.Read,
                SharedAccessExpiryTime = System.DateTimeOffset.UtcNow.AddDays(7)
            };


            BlobContinuationToken token = null;

            do
            {
                // ListBlobsSegmented with only a token uses a hierarchical listing, so results mix
                // blobs and CloudBlobDirectory entries, and each level is paged separately.
                BlobResultSegment resultSegment = container.ListBlobsSegmented(token);
                foreach (var item in resultSegment.Results)
                {
                    if (item is ICloudBlob)
                    {
                        var blob = item as ICloudBlob;
                        // The target directory is stored on the model, so the worker needs no path
                        // arithmetic; all blobs at one level share the same CloudFileDirectory
                        // instance.
                        var copyCSModel = new CopyCToSModel
                        {
                            BlobUri = blob.GetUriWithSAS(sabp),
                            FileDirectory = fileDirectory,
                            FileName = blob.GetActualName()
                        };

                        this.EnqueueItem(copyCSModel);
                    }
                    else if (item is CloudBlobDirectory)
                    {
                        var blobDir = item as CloudBlobDirectory;
                        var dirName = blobDir.GetBlobDirectoryName();
                        var fileDir = fileDirectory.GetDirectoryReference(dirName);
                        // The share directory is created synchronously during enumeration, before
                        // any of its files are queued, because Azure Files needs a file's parent
                        // directory to exist when the file is created.
                        fileDir.CreateIfNotExists();
                        
                        // Recursion happens in the middle of paging, so a whole subtree is
                        // enumerated before the next item of the current segment.
                        this.CopyBlobDirectory(blobDir, fileDir, sabp);
                    }
                }

                token = resultSegment.ContinuationToken;
            } while (token != null);
        }

        /// <summary>
        /// Mirrors the container-level loop one level down: fileDirectory is the share directory
        /// matching cloudDir, and the same read policy is reused for every blob.
        /// </summary>
        private void CopyBlobDirectory(CloudBlobDirectory cloudDir, CloudFileDirectory fileDirectory, SharedAccessBlobPolicy sabp)
        {
            BlobContinuationToken token = null;

            do
            {
                BlobResultSegment resultSegment = cloudDir.ListBlobsSegmented(token);
                foreach (var item in resultSegment.Results)
                {
                    if (item is ICloudBlob)
                    {
                        var blob = item as ICloudBlob;
                        var copyCSModel = new CopyCToSModel
                        {
                            BlobUri = blob.GetUriWithSAS(sabp),
                            FileDirectory = fileDirectory,
                            FileName = blob.GetActualName()
                        };

                        this.EnqueueItem(copyCSModel);
                    }
                    else if (item is CloudBlobDirectory)
                    {
                        var blobDir = item as CloudBlobDirectory;
                        var dirName = blobDir.GetBlobDirectoryName();
                        var fileDir = fileDirectory.GetDirectoryReference(dirName);
                        fileDir.CreateIfNotExists();

                        this.CopyBlobDirectory(blobDir, fileDir, sabp);
                    }
                }

                token = resultSegment.ContinuationToken;
            } while (token != null);
        }

        /// <summary>
        /// StartCopy only starts the copy on the service side; the file is created under the name
        /// GetActualName gave, inside the recorded directory.
        /// </summary>
        protected override void ProcessItem(CopyCToSModel item)
        {
            var fileRef = item.FileDirectory.GetFileReference(item.FileName);
            fileRef.StartCopy(item.BlobUri);
        }
    }

    internal class CopyCToSModel
    {
        public System.Uri BlobUri { get; set; }

        public CloudFileDirectory FileDirectory { get; set; }

        public string FileName { get; set; }
    }
}
